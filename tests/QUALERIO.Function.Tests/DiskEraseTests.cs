using FunctionCore;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class DiskEraseTests : EngineFixture
    {
        private const int ImageSize = 1 << 20;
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

        [Theory]
        [InlineData(NativeMethods.ESafeEraseMethode.Pseudorandom)]
        [InlineData(NativeMethods.ESafeEraseMethode.Dod522022M)]
        [InlineData(NativeMethods.ESafeEraseMethode.GermanBSI)]
        public void EveryByteOfAWholeDiskHoldsTheLastPass(NativeMethods.ESafeEraseMethode method)
        {
            string image = Image();
            ApplyChanges(new XmlFileSystemObject(image, XmlFileSystemObjectType.Disk) { DiskId = 1, DriveNumber = 1, Size = ImageSize });

            var report = Read<XmlReport>(Controller.ExecuteTasks(method, false));

            byte[] disk = File.ReadAllBytes(image);
            Assert.Equal(ImageSize, disk.Length);
            byte[] last = ErasePasses.For(method)[^1];
            if (last != null)
            {
                Assert.All(disk, b => Assert.Equal(last[0], b));
            }
            else
            {
                Assert.True(disk.Count(b => b == Old) < ImageSize / 100);
                Assert.DoesNotContain(Enumerable.Range(0, ImageSize - 8), i => disk.Skip(i).Take(8).All(b => b == Old));
            }
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            Assert.Equal(Strings.SecurelyDeleted, Entries(report)[image]);
            Assert.Equal(ErasePasses.For(method).Count, Rows.Count(row => row.Task == DiskEraseTask.Instance && !row.DataGridNextRowIsNewRow && row.DataGridLogMessage.Length > 0));
            Assert.Contains(Rows, row => row.ProgressInPercent > 0 && row.ProgressInPercent < 100);
        }

        [Fact]
        public void APartitionIsErasedInItsRangeOnly()
        {
            string image = Image();
            const int offset = 256 * 1024, size = 512 * 1024;
            ApplyChanges(new XmlFileSystemObject(image, XmlFileSystemObjectType.Partition) { DiskId = 1, Offset = offset, Size = size });

            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false);

            byte[] disk = File.ReadAllBytes(image);
            Assert.All(disk.Take(offset), b => Assert.Equal(Old, b));
            Assert.All(disk.Skip(offset).Take(size), b => Assert.Equal(0xAA, b));
            Assert.All(disk.Skip(offset + size), b => Assert.Equal(Old, b));
        }
    }
}
