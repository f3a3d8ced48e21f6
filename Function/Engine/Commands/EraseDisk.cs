using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionCore;
using Microsoft.Win32.SafeHandles;

namespace QUALERIO.Function.Engine.Commands
{
    /// <summary>
    /// Overwrites disks, partitions and volumes through their device paths, from the first to the
    /// last byte.
    /// </summary>
    public static class EraseDisk
    {
        /// <summary>
        /// Remembers the answer to the question whether a volume is unlocked.
        /// </summary>
        public static void SetCbLockVolume(bool value) => VolumeAccess.RememberDecision = value;

        /// <summary>
        /// Erases every target of a disk-erase task, one report entry for each.
        /// </summary>
        internal static void EraseAll(EngineRun run, BaseTask task)
        {
            foreach (XmlFileSystemObject target in task.PredefinedAndUserTargetObjects.TakeWhile(_ => !run.Cancelled))
            {
                try
                {
                    if (target.IsOnlyDestructableOffline && !Helper.AmIPE())
                    {
                        // What Windows runs from is erased from Windows PE, after a restart.
                        run.Report(task, Name(target), true, Strings.ErasedAfterRestart);
                        continue;
                    }
                    Erase(run, task, target);
                }
                catch (IOException ex)
                {
                    run.Report(task, Name(target), false, ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    run.Report(task, Name(target), false, ex.Message);
                }
                finally
                {
                    run.TargetDone();
                }
            }
        }

        /// <summary>
        /// A target's name in the log and the report: its own, else its device and offset.
        /// </summary>
        private static string Name(XmlFileSystemObject target) =>
            target.ObjectName.Length > 0 ? target.ObjectName : target.ObjectPath + (target.Offset > 0 ? " +" + target.Offset : string.Empty);

        /// <summary>
        /// Overwrites the target's range of its device with every pass, its volumes locked; a
        /// target without a size reaches to the device's end.
        /// </summary>
        private static void Erase(EngineRun run, BaseTask task, XmlFileSystemObject target)
        {
            string name = Name(target);
            List<SafeFileHandle> locks = LockVolumes(target);
            try
            {
                using (Stream device = Open(target.LocalPath))
                {
                    long length = target.Size > 0 ? target.Size : device.Length - target.Offset;
                    if (EraseFile.Overwrite(device, target.Offset, length, run.Passes, () => run.Cancelled,
                        pass => run.Progress(task, string.Format(Strings.DiskPassDone, name, pass, run.Passes.Count), true, false),
                        run.ProgressByBytes(task, (double)length * run.Passes.Count)))
                    {
                        run.Report(task, name, true, Strings.SecurelyDeleted);
                    }
                }
            }
            finally
            {
                locks.ForEach(handle => handle.Dispose());
            }
        }

        /// <summary>
        /// A Windows device is opened through its handle, an image file as a file.
        /// </summary>
        private static Stream Open(string path) => OperatingSystem.IsWindows() && path.StartsWith(@"\\.\", StringComparison.Ordinal)
            ? new FileStream(VolumeAccess.OpenDevice(path), FileAccess.ReadWrite, 0)
            : new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.WriteThrough);

        /// <summary>
        /// Windows writes no sector of a mounted volume: every volume on the target is locked for
        /// the erase, and unlocked from the programs that hold it if the user wants that.
        /// </summary>
        private static List<SafeFileHandle> LockVolumes(XmlFileSystemObject target)
        {
            var handles = new List<SafeFileHandle>();
            if (!OperatingSystem.IsWindows() || !target.ObjectPath.StartsWith(@"\\.\", StringComparison.Ordinal))
            {
                return handles;
            }
            // The volumes of a disk or partition are looked up when the erase runs: in Windows PE
            // they have other letters than the saved ones.
            IEnumerable<string> roots = target.ObjectType == XmlFileSystemObjectType.Volume
                ? new[] { target.ObjectMnemonicName }
                : ManagedMethods.GetDrivesAndRegions(false, true, false, false)
                    .Where(o => o.DiskId == target.DiskId && (target.ObjectType == XmlFileSystemObjectType.Drive || o.Offset == target.Offset))
                    .Select(o => o.ObjectMnemonicName);
            foreach (string root in roots.Where(root => root.Length > 0))
            {
                SafeFileHandle volume = VolumeAccess.OpenDevice(@"\\.\" + root.TrimEnd('\\'));
                // A volume that programs hold can't be locked: it is taken from them if the user wants.
                if (!VolumeAccess.Control(volume, VolumeAccess.FsctlLockVolume) && VolumeAccess.UnlockWanted(root))
                {
                    VolumeAccess.Control(volume, VolumeAccess.FsctlDismountVolume);
                    VolumeAccess.Control(volume, VolumeAccess.FsctlLockVolume);
                }
                handles.Add(volume);
            }
            return handles;
        }

        /// <summary>
        /// For the report of a total erase: a folder on a volume of a disk that is not erased, a
        /// removable one first; null where there is none.
        /// </summary>
        internal static string FolderOutside(IEnumerable<BaseTask> tasks)
        {
            string root = RootsOutside(tasks).OrderBy(o => o.BusType == XmlBusType.USB ? 0 : 1).Select(o => o.ObjectMnemonicName).FirstOrDefault();
            return root == null ? null : Path.Combine(root, "QUALERIO Reports");
        }

        /// <summary>
        /// The volumes on the disks the tasks do not erase.
        /// </summary>
        internal static IEnumerable<XmlFileSystemObject> RootsOutside(IEnumerable<BaseTask> tasks)
        {
            var erased = tasks.SelectMany(task => task.PredefinedAndUserTargetObjects).Where(o => o.IsDevice).Select(o => o.DiskId).ToHashSet();
            return ManagedMethods.GetDrivesAndRegions(false, true, false, false)
                .Where(o => o.ObjectType == XmlFileSystemObjectType.Partition && o.ObjectMnemonicName.Length > 0 && !erased.Contains(o.DiskId));
        }
    }
}
