/*
 * Two singleton tasks erase whole disks by handing themselves to EraseDisk.EraseAll. DiskEraseTask
 * declares that it erases volumes and adds no predefined targets of its own. TotalEraseTask builds
 * its targets from the drive list each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunctionCore;
using QUALERIO.Function.Engine;
using QUALERIO.Function.Engine.Commands;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Erases the chosen disks and partitions.
    /// </summary>
    public sealed class DiskEraseTask : BaseTask
    {
        private DiskEraseTask()
            : base(new Guid("3A8F6E2C-9D1B-4C7A-A5E3-8B4D2F1C0A96"), Strings.DiskEraseTaskName, Strings.DiskEraseTaskDescription)
        {
        }

        public static DiskEraseTask Instance { get; } = new DiskEraseTask();

        protected override bool ErasesVolumes => true;

        internal override void Execute(EngineRun run) => EraseDisk.EraseAll(run, this);
    }

    /// <summary>
    /// Erases every internal disk, and the external ones too if asked.
    /// </summary>
    public sealed class TotalEraseTask : BaseTask
    {
        private TotalEraseTask()
            : base(new Guid("3A8F6E2C-9D1B-4C7A-A5E3-8B4D2F1C0A97"), Strings.TotalEraseTaskName, Strings.TotalEraseTaskDescription)
        {
        }

        public static TotalEraseTask Instance { get; } = new TotalEraseTask();

        public bool AlsoDeleteExternalDrives { get; set; }

        /// <summary>
        /// Only Drive entries are kept, and virtual and VHD disks are left out. USB disks are
        /// dropped unless AlsoDeleteExternalDrives is true; the flag is read at enumeration, so it
        /// must be set before the run reads the targets.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            ManagedMethods.GetDrivesAndRegions(false, true, false, false).Where(o => o.ObjectType == XmlFileSystemObjectType.Drive
                && o.DiskType != XmlDiskType.Virtual_Disk && o.DiskType != XmlDiskType.VHD_Disk && (AlsoDeleteExternalDrives || o.BusType != XmlBusType.USB));

        internal override void Execute(EngineRun run) => EraseDisk.EraseAll(run, this);
    }
}
