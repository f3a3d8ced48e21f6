using System;
using System.IO;
using System.Linq;
using FunctionCore;
using QUALERIO.Function.Engine;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Properties;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Wipes the free space of the chosen volumes, and as the parameter asks the cluster tips and
    /// the free records of the file table.
    /// </summary>
    public sealed class FreeSpaceWipingTask : BaseTask
    {
        private FreeSpaceWipingTask()
            : base(new Guid("7E4D2B9A-1F3C-4A6E-B8D5-3C2A1F0E9B84"), Strings.FreeSpaceWipingTaskName, Strings.FreeSpaceWipingTaskDescription)
        {
        }

        public static FreeSpaceWipingTask Instance { get; } = new FreeSpaceWipingTask();

        /// <summary>
        /// What is wiped: read from the settings at the start (the free space only for an
        /// administrator), changed by the settings page.
        /// </summary>
        public static FreeSpaceWipingParameter Parameter { get; } = new FreeSpaceWipingParameter
        {
            EraseFreeSpace = Settings.Default.EraseFreeSpace && Helper.UserIsAdministrator,
            EraseClusterTips = Settings.Default.EraseClusterTips,
            EraseMFTRecords = Settings.Default.EraseMFT
        };

        protected override bool ErasesVolumes => true;

        public bool ContainsUserSelectedObjectOfType(XmlFileSystemObjectType objectType, XmlDiskType diskType) =>
            UserSelectedFileSystemObjects.Any(target => target.ObjectType == objectType && target.DiskType == diskType);

        internal override void Execute(EngineRun run)
        {
            foreach (XmlFileSystemObject volume in PredefinedAndUserTargetObjects.TakeWhile(_ => !run.Cancelled))
            {
                string root = volume.ObjectMnemonicName;
                try
                {
                    if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                    {
                        run.Report(this, volume.ObjectName, false, Strings.VolumeNotMounted);
                        continue;
                    }
                    // With no part on (the free space itself is off for a user who is no
                    // administrator) nothing is written, and that is no success.
                    if (!Parameter.EraseFreeSpace && !Parameter.EraseClusterTips && !Parameter.EraseMFTRecords)
                    {
                        run.Report(this, root, false, Strings.NothingToWipe);
                        continue;
                    }
                    FreeSpaceWiping.Wipe(run, this, root, Parameter);
                    if (!run.Cancelled)
                    {
                        run.Report(this, root, true, Strings.FreeSpaceErased);
                    }
                }
                catch (IOException ex)
                {
                    run.Report(this, root, false, ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    run.Report(this, root, false, ex.Message);
                }
                finally
                {
                    run.TargetDone();
                }
            }
        }
    }
}
