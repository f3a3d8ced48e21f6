using System.IO.MemoryMappedFiles;
using System.Text;
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Services;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class CommandLineTests : EngineFixture
    {
        private static readonly string SharedFile = Path.Combine("/dev/shm", ManagedMethods.SharedMemoryName);

        /// <summary>
        /// Hands a command over as the shell extension does (README: the layout).
        /// </summary>
        private static void ShellHandsOver(int command, string moveTarget, params string[] paths)
        {
            string text = string.Concat(new[] { moveTarget }.Concat(paths).Select(line => line + "\n"));
            using var map = MemoryMappedFile.CreateFromFile(SharedFile, FileMode.Create, null, 8 + text.Length * 2);
            using var view = map.CreateViewAccessor();
            view.Write(0, command);
            view.Write(4, text.Length);
            view.WriteArray(8, text.ToCharArray(), 0, text.Length);
        }

        public override void Dispose()
        {
            File.Delete(SharedFile);
            base.Dispose();
        }

        [Fact]
        public void FilesHandedOverByTheShellAreErased()
        {
            string a = Work.File("a.txt", "a"), b = Work.File("folder/b.txt", "b");
            ShellHandsOver(1, string.Empty, a, Path.GetDirectoryName(b));

            BaseTask task = SharedMemory.ReadFromSharedMemory();
            Assert.Same(DeleteFilesFoldersTask.Instance, task);
            Assert.Equal(new[] { XmlFileSystemObjectType.File, XmlFileSystemObjectType.Directory }, task.UserSelectedFileSystemObjects.Select(o => o.ObjectType));
            Assert.True(TasksToExecute.Add(new[] { task }));
            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);

            Assert.Empty(Directory.GetFileSystemEntries(Work.Path));
        }

        [Fact]
        public void ASecureMoveLeavesTheFilesAtTheTargetAndErasesTheOriginals()
        {
            string a = Work.File("from/a.txt", "first"), b = Work.File("from/docs/b.txt", "second");
            using var target = new TempFolder();
            ShellHandsOver(5, target.Path, a, Path.GetDirectoryName(b));

            BaseTask task = SharedMemory.ReadFromSharedMemory();
            Assert.Same(SecureMoveTask.Instance, task);
            Assert.Equal(target.Path, SecureMoveTask.Instance.TargetForFileMove);
            Assert.True(TasksToExecute.Add(task));
            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false);

            Assert.Equal("first", File.ReadAllText(Path.Combine(target.Path, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target.Path, "docs", "b.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Work.Path, "from")));
        }

        [Fact]
        public void WithoutACommandTheShellMemoryIsRefused()
        {
            File.Delete(SharedFile);
            Assert.Equal(0, ManagedMethods.GetSharedMemoryCommand());
            Assert.Throws<ArgumentNullException>(() => SharedMemory.ReadFromSharedMemory());
            ShellHandsOver(0, string.Empty, "x");
            Assert.Throws<ArgumentNullException>(() => SharedMemory.ReadFromSharedMemory());
        }

        [Fact]
        public void ADeletionListLoadsAsItWasWritten()
        {
            var file = new XmlFileSystemObject(Work.File("a.txt", "a"), XmlFileSystemObjectType.File);
            var partition = new XmlFileSystemObject(@"\\.\PhysicalDrive0", XmlFileSystemObjectType.Partition)
            {
                Offset = 1 << 20, Size = 1 << 30, DiskId = 0, ObjectName = "C:", ObjectMnemonicName = @"C:\", BusType = XmlBusType.Sata, DiskType = XmlDiskType.Ssd, IsSystemDrive = true, IsOnlyDestructableOffline = true
            };
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(file);
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Add(partition);
            TasksToExecute.Add(new BaseTask[] { DeleteFilesFoldersTask.Instance, DiskEraseTask.Instance });
            Settings.Default.MethodForPE = nameof(NativeMethods.ESafeEraseMethode.HMGST4);
            string list = Path.Combine(Work.Path, "PEDeleteList" + Constants.DeleteListExtention());

            ActionSerializable.SaveDeleteListToFile(list, true);
            TasksToExecute.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            Settings.Default.MethodForPE = nameof(NativeMethods.ESafeEraseMethode.Gutmann);

            Assert.True(ActionSerializable.LoadDeleteListFromFile(list));
            Assert.True(ActionSerializable.SaveReport);
            Assert.Equal(nameof(NativeMethods.ESafeEraseMethode.HMGST4), Settings.Default.MethodForPE);
            Assert.Equal(new BaseTask[] { DeleteFilesFoldersTask.Instance, DiskEraseTask.Instance }, TasksToExecute.MarkedForExecution);
            Assert.Equal(file, Assert.Single(DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects));
            XmlFileSystemObject loaded = Assert.Single(DiskEraseTask.Instance.UserSelectedFileSystemObjects);
            Assert.Equal((partition.ObjectPath, partition.Offset, partition.Size, partition.ObjectMnemonicName, partition.BusType, partition.DiskType, partition.IsOnlyDestructableOffline),
                (loaded.ObjectPath, loaded.Offset, loaded.Size, loaded.ObjectMnemonicName, loaded.BusType, loaded.DiskType, loaded.IsOnlyDestructableOffline));
        }
    }
}
