/*
 * Provides the one total-erase navigation action, created lazily on first access and filled from
 * the TotalEraseTask singleton; unlike the other actions, it sets no NavigationControlType.
 */
using QUALERIO.Function.Task;
using QUALERIO.Pages;

namespace QUALERIO.NavigationAction
{
    internal class TotalErase : NavigationBase
    {
        private static TotalErase _instance;
        internal static TotalErase Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TotalErase();
                    _instance.Name = QUALERIO.Function.Task.TotalEraseTask.Instance.Name;
                    _instance.Description = QUALERIO.Function.Task.TotalEraseTask.Instance.Description;                    
                    _instance.EngineTask = QUALERIO.Function.Task.TotalEraseTask.Instance;
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads and writes the flag on the TotalEraseTask held by the static _instance, so
        /// Instance must have been read once first; otherwise _instance is null and access throws.
        /// </summary>
        public bool AlsoDeleteExternalDrives
        {
            get
            {
            return ((TotalEraseTask)_instance.EngineTask).AlsoDeleteExternalDrives;
            }
            set
            {
                ((TotalEraseTask)_instance.EngineTask).AlsoDeleteExternalDrives = value;
            }
        }
    }
}
