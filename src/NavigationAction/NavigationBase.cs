/*
 * Holds the shared state of a navigation action: display text, image, page type, and the engine
 * task whose selected file system objects it reads and edits. Every constructed action adds itself
 * to a static registry. OnStarted and OnStopped raise static events and set a single static
 * in-progress flag shared by all actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using FunctionCore;

namespace QUALERIO.NavigationAction
{
    public abstract class NavigationBase
    {
        protected NavigationBase()
        {
            // The registry is keyed by GetHashCode, so a second instance with an equal hash code
            // makes Dictionary.Add throw ArgumentException.
            AllNavigationActions.Add(GetHashCode(), this);
        }

        internal string Name;
        internal string Description;
        
        internal BaseTask EngineTask;

        /// <summary>
        /// These members read through EngineTask, so EngineTask must be set before any of them is
        /// used, or they throw NullReferenceException.
        /// </summary>
        internal Collection<XmlFileSystemObject> UserSelectedFileSystemObjects
        {
            get { return EngineTask.UserSelectedFileSystemObjects; }
        }

        internal int UserSelectedItemCount { get { return EngineTask.UserSelectedFileSystemObjects.Count; } }

        internal Image Image;

        internal Type NavigationControlType;

        internal static bool NavigationActionInProgress { get; set; }

        internal static IDictionary<int, NavigationBase> AllNavigationActions = new Dictionary<int,NavigationBase>(); 

        internal static event EventHandler<EventArgs> NavigationActionStarted;
        internal static event EventHandler<EventArgs> NavigationActionStopped;

        internal virtual void OnStarted()
        {
            if (NavigationActionStarted != null)
            {
                NavigationActionStarted(this, new EventArgs());
            }

            NavigationActionInProgress = true;
        }

        internal virtual void OnStopped()
        {
            if (NavigationActionStopped != null)
            {
                NavigationActionStopped(this, new EventArgs());
            }
            NavigationActionInProgress = false;
        }

        internal void ClearUserSelectedItems()
        {
            EngineTask.UserSelectedFileSystemObjects.Clear();
        }

        internal void AddUserSelectedFileSystemObject(XmlFileSystemObject myObject)
        {
            EngineTask.UserSelectedFileSystemObjects.Add(myObject);
        }

        internal virtual void OnChange()
        {
        }
    }
}
