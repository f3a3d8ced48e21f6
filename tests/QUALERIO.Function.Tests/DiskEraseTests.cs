/*
 * Tests disk and partition erase against a 1 MiB image file filled with 0x5A. ApplyChanges puts
 * one disk object into the DiskEraseTask singleton and queues it, and the controller writes each
 * pass of the method over the chosen range. In the first test a progress handler reads the image
 * through libc open and pread after each pass, so every pattern is checked, not just the last. The
 * other tests cover total erase and the bounds of a partition.
 */
using System.Runtime.InteropServices;
using FunctionCore;
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class DiskEraseTests : EngineFixture
    {
        /// <summary>
        /// 1 &lt;&lt; 20 = 1,048,576 bytes.
        /// </summary>
        private const int ImageSize = 1 << 20;
        /// <summary>
        /// Any byte the erase never writes keeps this value.
        /// </summary>
        private const byte Old = 0x5A;

        private string Image()
        {
            string image = Path.Combine(Work.Path, "disk.img");
            File.WriteAllBytes(image, Enumerable.Repeat(Old, ImageSize).ToArray());
            return image;
        }

        /// <summary>
        /// Queues the objects as DelDrivesPage.ApplyChanges does.
        /// </summary>
        private static void ApplyChanges(XmlFileSystemObject target)
        {
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Add(target);
            Assert.True(TasksToExecute.Add(DiskEraseTask.Instance));
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern nint pread(int file, byte[] buffer, nint count, long offset);

        [DllImport("libc")]
        private static extern int close(int file);

        /// <summary>
        /// Reads the image while the erase holds it locked, as another program reads the disk.
        /// </summary>
        private static byte[] ReadWhileLocked(string image)
        {
            var bytes = new byte[ImageSize];
            // Opens read-only (flags 0). The single pread must return all ImageSize bytes, or the
            // assertion fails.
            int file = open(image, 0);
            Assert.Equal(ImageSize, pread(file, bytes, ImageSize, 0));
            close(file);
            return bytes;
        }

        [Fact]
        public void EachPassOfTheMethodReachesEveryByteOfAWholeDiskInItsOrder()
        {
            // BSI VSITR as the standard writes it: 0x00 and 0xFF three times, then 0xAA.
            byte[] patterns = { 0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0xAA };
            string image = Image();
            ApplyChanges(new XmlFileSystemObject(image, XmlFileSystemObjectType.Disk)
            {
                DiskId = 1,
                DriveNumber = 1,
                Size = ImageSize
            });
            // One snapshot of the whole image is taken per pass.
            var afterEachPass = new List<byte[]>();
            EventHandler<EngineProgressEventArgs> passDone = (sender, e) =>
            {
                // A snapshot is taken only for events that carry a log message and update the
                // current row rather than open a new one. Seven of these must arrive, one per
                // pass.
                if (e.Progress.DataGridLogMessage.Length > 0 && !e.Progress.DataGridNextRowIsNewRow)
                {
                    afterEachPass.Add(ReadWhileLocked(image));
                }
            };
            Controller.EngineProgressChanged += passDone;

            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false));
            // The handler is removed right after the run, so the fixture's later events do not
            // read the image.
            Controller.EngineProgressChanged -= passDone;

            Assert.Equal(patterns.Length, afterEachPass.Count);
            for (int pass = 0; pass < patterns.Length; pass++)
            {
                // Pass i must have set every byte to patterns[i]. For example, after the third
                // pass every byte is 0x00 and no 0x5A is left.
                Assert.True(afterEachPass[pass].All(b => b == patterns[pass]), "pass " + (pass + 1));
            }
            Assert.True(File.ReadAllBytes(image).All(b => b == 0xAA));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            Assert.Equal(Strings.SecurelyDeleted, Entries(report)[image]);
            // At least one progress value must fall strictly between 0 and 100.
            Assert.Contains(Rows, row => row.ProgressInPercent > 0 && row.ProgressInPercent < 100);
        }

        [Fact]
        public void ATotalEraseErasesEveryInternalDiskAndLeavesNoReportOnThem()
        {
            string first = Image(), second = Path.Combine(Work.Path, "second.img");
            File.Copy(first, second);
            // As the drive page in total-erase mode: every internal disk selected, the security
            // form confirmed without the external disks.
            Settings.Default.TotalErase = true;
            DiskEraseTask.Instance.SaveTotalEraseReport = true;
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(first, XmlFileSystemObjectType.Disk)
            {
                DiskId = 1,
                DriveNumber = 1,
                Size = ImageSize
            });
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(second, XmlFileSystemObjectType.Disk)
            {
                DiskId = 2,
                DriveNumber = 2,
                Size = ImageSize
            });
            // Both disks go into one task instance.
            Assert.True(TasksToExecute.Add(DiskEraseTask.Instance));

            string reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false);

            Assert.True(File.ReadAllBytes(first).All(b => b == 0xAA));
            Assert.True(File.ReadAllBytes(second).All(b => b == 0xAA));
            // The reports folder may lie on an erased disk: the report goes only to a volume of a
            // disk that is not erased, and this computer lists none.
            Assert.Null(reportFile);
            Assert.Empty(Directory.GetFiles(Reports.Path));
            // One SecurelyDeleted row is written per disk.
            Assert.Equal(2, Rows.Count(row => row.DataGridLogMessage.EndsWith(Strings.SecurelyDeleted)));
        }

        [Fact]
        public void APartitionIsErasedInItsRangeOnly()
        {
            string image = Image();
            // The partition covers 256 KiB to 768 KiB of the 1024 KiB image.
            const int offset = 256 * 1024, size = 512 * 1024;
            ApplyChanges(new XmlFileSystemObject(image, XmlFileSystemObjectType.Partition)
            {
                DiskId = 1,
                Offset = offset,
                Size = size
            });

            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false);

            byte[] disk = File.ReadAllBytes(image);
            // Bytes before the offset keep 0x5A. The 512 KiB range ends at 0xAA, the last BSI
            // pass, and the bytes after it keep 0x5A.
            Assert.All(disk.Take(offset), b => Assert.Equal(Old, b));
            Assert.All(disk.Skip(offset).Take(size), b => Assert.Equal(0xAA, b));
            Assert.All(disk.Skip(offset + size), b => Assert.Equal(Old, b));
        }
    }
}
