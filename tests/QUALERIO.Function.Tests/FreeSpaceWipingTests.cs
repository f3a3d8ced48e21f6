using System.Diagnostics;
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// A volume of one megabyte of its own (a tmpfs; the tests run as root).
    /// </summary>
    public sealed class SmallVolume : IDisposable
    {
        private readonly TempFolder _mountPoint = new TempFolder();

        public SmallVolume()
        {
            Run("mount", "-t", "tmpfs", "-o", "size=1m", "tmpfs", Root);
        }

        public string Root => _mountPoint.Path;

        public long Free => new DriveInfo(Root).AvailableFreeSpace;

        /// <summary>
        /// The volume as the drive list hands it to DelFreeSpacePage.
        /// </summary>
        public XmlFileSystemObject AsPartition => new XmlFileSystemObject { ObjectType = XmlFileSystemObjectType.Partition, ObjectName = "tmpfs", ObjectMnemonicName = Root, Size = 1 << 20 };

        private static void Run(string program, params string[] arguments)
        {
            using Process process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardError = true });
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, program + ": " + process.StandardError.ReadToEnd());
        }

        public void Dispose()
        {
            Run("umount", Root);
            _mountPoint.Dispose();
        }
    }

    public class FreeSpaceWipingTests : EngineFixture
    {
        private readonly SmallVolume _volume = new SmallVolume();
        private readonly FreeSpaceWipingParameter _saved = new FreeSpaceWipingParameter
        {
            EraseFreeSpace = FreeSpaceWipingTask.Parameter.EraseFreeSpace,
            EraseClusterTips = FreeSpaceWipingTask.Parameter.EraseClusterTips,
            EraseMFTRecords = FreeSpaceWipingTask.Parameter.EraseMFTRecords
        };

        public override void Dispose()
        {
            FreeSpaceWipingTask.Parameter.EraseFreeSpace = _saved.EraseFreeSpace;
            FreeSpaceWipingTask.Parameter.EraseClusterTips = _saved.EraseClusterTips;
            FreeSpaceWipingTask.Parameter.EraseMFTRecords = _saved.EraseMFTRecords;
            _volume.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// As DelFreeSpacePage.ApplyChanges does with the chosen volume.
        /// </summary>
        private void ApplyChanges()
        {
            FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Clear();
            FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Add(_volume.AsPartition);
            Assert.True(TasksToExecute.Add(FreeSpaceWipingTask.Instance));
        }

        [Fact]
        public void TheWholeFreeSpaceIsOverwrittenAndGivenBack()
        {
            string kept = Path.Combine(_volume.Root, "kept.txt");
            File.WriteAllText(kept, "kept");
            File.WriteAllBytes(Path.Combine(_volume.Root, "deleted.bin"), new byte[200_000]);
            File.Delete(Path.Combine(_volume.Root, "deleted.bin"));
            long free = _volume.Free;
            FreeSpaceWipingTask.Parameter.EraseFreeSpace = true;
            FreeSpaceWipingTask.Parameter.EraseClusterTips = false;
            FreeSpaceWipingTask.Parameter.EraseMFTRecords = false;
            var freeWhileWiping = new List<long>();
            EventHandler<Engine.Controller.EngineProgressEventArgs> measure = (sender, e) => freeWhileWiping.Add(_volume.Free);
            Controller.EngineProgressChanged += measure;

            ApplyChanges();
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false));
            Controller.EngineProgressChanged -= measure;

            Assert.Contains(Rows, row => row.DataGridLogMessage == string.Format(Strings.FreeSpaceFilled, _volume.Root, free, 3));
            Assert.Equal(0, freeWhileWiping.Min());
            Assert.Equal(free, _volume.Free);
            Assert.Equal(new[] { kept }, Directory.GetFileSystemEntries(_volume.Root));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            Assert.Equal(Strings.FreeSpaceErased, Entries(report)[_volume.Root]);
        }

        [Fact]
        public void AClusterTipWipeLeavesTheFileAsItWas()
        {
            string file = Path.Combine(_volume.Root, "letter.txt");
            string content = string.Concat(Enumerable.Repeat("Dear reader, ", 77));
            File.WriteAllText(file, content);
            DateTime written = File.GetLastWriteTimeUtc(file).AddDays(-3);
            File.SetLastWriteTimeUtc(file, written);
            FreeSpaceWipingTask.Parameter.EraseFreeSpace = false;
            FreeSpaceWipingTask.Parameter.EraseClusterTips = true;
            FreeSpaceWipingTask.Parameter.EraseMFTRecords = false;

            ApplyChanges();
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false));

            Assert.Equal(content, File.ReadAllText(file));
            Assert.Equal(written, File.GetLastWriteTimeUtc(file));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
        }
    }
}
