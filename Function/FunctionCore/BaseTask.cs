using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using QUALERIO.Function.Engine;

namespace FunctionCore
{
    /// <summary>
    /// A job the engine can run: its own (predefined) targets plus those the user chose, erased with
    /// the chosen method. Tasks that only group others hold them in ChildTasks.
    /// </summary>
    public abstract class BaseTask
    {
        protected BaseTask(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Description { get; }

        private readonly List<BaseTask> _childTasks = new List<BaseTask>();

        public virtual List<BaseTask> ChildTasks => _childTasks;

        public BaseTask Parent { get; private set; }

        public Collection<XmlFileSystemObject> UserSelectedFileSystemObjects { get; } = new Collection<XmlFileSystemObject>();

        /// <summary>
        /// The targets the task brings itself, e.g. the temp folders.
        /// </summary>
        protected virtual IEnumerable<XmlFileSystemObject> PredefinedTargetObjects => Enumerable.Empty<XmlFileSystemObject>();

        public Collection<XmlFileSystemObject> PredefinedAndUserTargetObjects => new Collection<XmlFileSystemObject>(PredefinedTargetObjects.Concat(UserSelectedFileSystemObjects).ToList());

        /// <summary>
        /// The programs whose data the task deletes; they should not run meanwhile.
        /// </summary>
        public virtual string[] ProcessNames => null;

        public virtual string ProgramName => string.Empty;

        public virtual bool ProgramIsInstalled => false;

        public virtual string DisplayProgramVersion => string.Empty;

        public virtual bool InstalledProgramMajorVersionIsSupported => false;

        /// <summary>
        /// Whether the report of a total erase is written (on a drive that is not erased).
        /// </summary>
        public bool SaveTotalEraseReport { get; set; } = true;

        /// <summary>
        /// True when every target lies on one drive.
        /// </summary>
        public bool AllDeletableObjectsContainedOnSameDisk => PredefinedAndUserTargetObjects.Where(o => !o.IsDevice)
            .Select(o => Path.GetPathRoot(o.LocalPath) ?? string.Empty).Distinct(StringComparer.OrdinalIgnoreCase).Count() <= 1;

        /// <summary>
        /// Whether every target the user chose may be erased; the first refusal gives the reason.
        /// The task's own targets are known to be erasable.
        /// </summary>
        public virtual Result CanBeSecurelyDeleted
        {
            get
            {
                foreach (XmlFileSystemObject target in UserSelectedFileSystemObjects)
                {
                    Result result = target.CanBeSafelyDeleted();
                    if (!result.CheckResult)
                    {
                        return result;
                    }
                }
                return new Result(true);
            }
        }

        protected void AddChildTask(BaseTask child)
        {
            child.Parent = this;
            _childTasks.Add(child);
        }

        /// <summary>
        /// True for a task that erases whole volumes: the paths the shell hands over name them by
        /// their root folders.
        /// </summary>
        protected virtual bool ErasesVolumes => false;

        /// <summary>
        /// Adds files and folders by their paths, or the volumes they name.
        /// </summary>
        public void AddObjectNamesToSelectedObjects(string[] objectNames)
        {
            foreach (string name in objectNames.Where(name => !string.IsNullOrEmpty(name)))
            {
                if (ErasesVolumes)
                {
                    UserSelectedFileSystemObjects.Add(ManagedMethods.VolumeOf(name));
                    continue;
                }
                var target = new XmlFileSystemObject(name, XmlFileSystemObjectType.File);
                if (Directory.Exists(target.LocalPath))
                {
                    target.ObjectType = XmlFileSystemObjectType.Directory;
                }
                UserSelectedFileSystemObjects.Add(target);
            }
        }

        /// <summary>
        /// Erases the targets, one log row and report entry for each.
        /// </summary>
        internal virtual void Execute(EngineRun run)
        {
            foreach (XmlFileSystemObject target in PredefinedAndUserTargetObjects)
            {
                if (run.Cancelled)
                {
                    return;
                }
                run.EraseObject(this, target);
            }
        }

        public override string ToString() => Name;
    }
}
