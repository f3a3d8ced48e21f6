/*
 * Tests free-space and cluster-tip wiping on a real filesystem. SmallVolume builds a 2 MiB ext2
 * image with 1 KiB blocks, mounts it through a loop device, and returns the raw image on unmount
 * so tests can search it for leftover bytes. FreeSpaceWipingTests saves the static
 * FreeSpaceWipingTask.Parameter flags at construction and restores them in Dispose; each test sets
 * all three flags to pick one kind of wipe. The volume must be unmounted before its image is read
 * or edited, and mounted again before the engine runs.
 */
using System.Diagnostics;
using System.Text;
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// A volume of two megabytes of its own: an ext2 image of 1 KB clusters, mounted through a
    /// loop device (the tests run as root).
    /// </summary>
    public sealed class SmallVolume : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();
        /// <summary>
        /// This flag tells Dispose whether an unmount is still needed. Unmount clears it.
        /// </summary>
        private bool _mounted;

        public SmallVolume()
        {
            // 2 << 20 = 2,097,152 zero bytes.
            File.WriteAllBytes(ImageFile, new byte[2 << 20]);
            // -F forces mkfs on a plain file, -b 1024 sets the block size, and -m 0 reserves no
            // blocks. With no reserve, AvailableFreeSpace covers every free block, so a wipe can
            // bring it to 0.
            Run("mkfs.ext2", "-q", "-F", "-m", "0", "-b", "1024", ImageFile);
            Directory.CreateDirectory(Root);
            Mount();
        }

        public string Root => Path.Combine(_folder.Path, "volume");

        public string ImageFile => Path.Combine(_folder.Path, "volume.img");

        public long Free => new DriveInfo(Root).AvailableFreeSpace;

        /// <summary>
        /// The volume as the drive list hands it to DelFreeSpacePage.
        /// </summary>
        public XmlFileSystemObject AsPartition => new XmlFileSystemObject
        {
            ObjectType = XmlFileSystemObjectType.Partition,
            ObjectName = "ext2",
            ObjectMnemonicName = Root,
            Size = 2 << 20
        };

        public void Mount()
        {
            Run("mount", "-o", "loop", ImageFile, Root);
            _mounted = true;
        }

        /// <summary>
        /// Unmounts the volume and returns every byte of it.
        /// </summary>
        public byte[] Unmount()
        {
            Run("umount", Root);
            _mounted = false;
            // umount writes any pending data back first, so the bytes read here are the volume's
            // final state.
            return File.ReadAllBytes(ImageFile);
        }

        /// <summary>
        /// Writes a file through to the disk.
        /// </summary>
        public static void Write(string file, byte[] content)
        {
            using var stream = new FileStream(file, FileMode.Create);
            stream.Write(content);
            // Flush(true) pushes the data through to the image. After the file is deleted, its
            // blocks still hold the content.
            stream.Flush(true);
        }

        private static void Run(string program, params string[] arguments)
        {
            using Process process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardError = true });
            process.WaitForExit();
            // A failure message includes the tool's standard error.
            Assert.True(process.ExitCode == 0, program + ": " + process.StandardError.ReadToEnd());
        }

        public void Dispose()
        {
            // A test may end unmounted, so umount runs only while the volume is mounted.
            if (_mounted)
            {
                Run("umount", Root);
            }
            _folder.Dispose();
        }
    }

    public class FreeSpaceWipingTests : EngineFixture
    {
        private readonly SmallVolume _volume = new SmallVolume();
        /// <summary>
        /// Field initializers run before any test changes the flags, so this holds the values from
        /// before the test.
        /// </summary>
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
        public void TheFreeSpaceIsOverwrittenToItsLastClusterAndGivenBack()
        {
            string kept = Path.Combine(_volume.Root, "kept.txt");
            File.WriteAllText(kept, "kept");
            byte[] secret = Encoding.ASCII.GetBytes("DELETED!");
            // 8 bytes × 150,000 = 1,200,000 bytes, more than half the volume. Deleting the file
            // leaves that data in free blocks.
            SmallVolume.Write(Path.Combine(_volume.Root, "deleted.bin"), Enumerable.Repeat(secret, 150_000).SelectMany(b => b).ToArray());
            File.Delete(Path.Combine(_volume.Root, "deleted.bin"));
            long free = _volume.Free;
            FreeSpaceWipingTask.Parameter.EraseFreeSpace = true;
            FreeSpaceWipingTask.Parameter.EraseClusterTips = false;
            FreeSpaceWipingTask.Parameter.EraseMFTRecords = false;
            var freeWhileWiping = new List<long>();
            // Free space is sampled at every progress event of the run.
            EventHandler<Engine.Controller.EngineProgressEventArgs> measure = (sender, e) => freeWhileWiping.Add(_volume.Free);
            Controller.EngineProgressChanged += measure;

            ApplyChanges();
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false));
            Controller.EngineProgressChanged -= measure;

            // At some point the wipe filled every free block.
            Assert.Equal(0, freeWhileWiping.Min());
            Assert.Contains(Rows, row => row.ProgressInPercent > 0 && row.ProgressInPercent < 100);
            // Afterwards the space is given back, equal to what it was before the run.
            Assert.Equal(free, _volume.Free);
            // Besides lost+found, which mkfs creates, only kept.txt remains.
            Assert.Equal(new[] { kept }, Directory.GetFileSystemEntries(_volume.Root).Where(entry => Path.GetFileName(entry) != "lost+found"));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            Assert.Equal(Strings.FreeSpaceErased, Entries(report)[_volume.Root]);
            // The raw image must not contain "DELETED!" twice in a row, 16 bytes.
            Assert.True(_volume.Unmount().AsSpan().IndexOf(secret.Concat(secret).ToArray()) < 0);
        }

        [Fact]
        public void AClusterTipWipeOverwritesWhatLiesBehindTheEndOfAFile()
        {
            string file = Path.Combine(_volume.Root, "letter.txt");
            // 13 bytes × 77 = 1,001 bytes, so the letter leaves 23 bytes of its 1 KiB block
            // unused.
            byte[] content = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("Dear reader, ", 77)));
            SmallVolume.Write(file, content);
            // The time is moved back three days, so any change to it by the wipe would show.
            DateTime written = File.GetLastWriteTimeUtc(file).AddDays(-3);
            File.SetLastWriteTimeUtc(file, written);
            // What a longer file left in the last cluster behind the letter's end.
            byte[] image = _volume.Unmount();
            // end is the offset just past the letter's last byte in the image.
            int end = image.AsSpan().IndexOf(content) + content.Length;
            byte[] secret = Encoding.ASCII.GetBytes("SECRET");
            // Fills from end up to the next 1024-byte boundary. If the letter starts at a block
            // boundary, end % 1024 = 1001 and 23 bytes are filled, with byte i taking secret[i %
            // 6].
            for (int i = end; i % 1024 != 0; i++)
            {
                image[i] = secret[i % secret.Length];
            }
            // The edited image is written while unmounted and then remounted, so the filesystem
            // sees it.
            File.WriteAllBytes(_volume.ImageFile, image);
            _volume.Mount();
            FreeSpaceWipingTask.Parameter.EraseFreeSpace = false;
            FreeSpaceWipingTask.Parameter.EraseClusterTips = true;
            FreeSpaceWipingTask.Parameter.EraseMFTRecords = false;

            ApplyChanges();
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false));

            // The wipe leaves both the content and the last write time of the file unchanged.
            Assert.Equal(content, File.ReadAllBytes(file));
            Assert.Equal(written, File.GetLastWriteTimeUtc(file));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            image = _volume.Unmount();
            // The letter still sits at the same place in the image.
            Assert.Equal(end, image.AsSpan().IndexOf(content) + content.Length);
            // The 1024 - end % 1024 bytes after the letter, the rest of its block, hold none of
            // the letters of "SECRET".
            Assert.DoesNotContain(image.Skip(end).Take(1024 - end % 1024), b => secret.Contains(b));
        }
    }
}
