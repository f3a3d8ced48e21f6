/*
 * Tests the path from a shell hand-over to a finished run. ShellHandsOver writes a command code
 * and a list of paths into a memory-mapped file under /dev/shm. SharedMemory.ReadFromSharedMemory
 * turns that into the matching task singleton, and the tests queue it in TasksToExecute and run
 * Controller.ExecuteTasks. The mapped file outlives each write, so Dispose deletes it before the
 * base fixture cleans up.
 */
using System.IO.MemoryMappedFiles;
using System.Text;
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Services;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class CommandLineTests : EngineFixture
    {
        /// <summary>
        /// The name comes from ManagedMethods, so the writer here and the reader meet on the same
        /// file in the tmpfs /dev/shm.
        /// </summary>
        private static readonly string SharedFile = Path.Combine("/dev/shm", ManagedMethods.SharedMemoryName);

        /// <summary>
        /// Hands a command over as the shell extension does (README: the layout).
        /// </summary>
        private static void ShellHandsOver(int command, string moveTarget, params string[] paths)
        {
            // The move target is always the first line, empty for commands without one, followed
            // by one line per path, each ending in "\n". For example, target "" with "/w/a.txt"
            // and "/w/folder" gives "\n/w/a.txt\n/w/folder\n", which is 20 chars.
            string text = string.Concat(new[] { moveTarget }.Concat(paths).Select(line => line + "\n"));
            // Layout: the command as 4 bytes at offset 0, the char count as 4 bytes at offset 4,
            // then UTF-16 chars from offset 8. That makes 8 plus 2 bytes per char, so 48 bytes for
            // the 20-char example. FileMode.Create truncates a file left by an earlier test.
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
            // Command 1 with an empty target. The second path is b's folder, so the task gets one
            // file and one directory.
            ShellHandsOver(1, string.Empty, a, Path.GetDirectoryName(b));

            BaseTask task = SharedMemory.ReadFromSharedMemory();
            Assert.Same(DeleteFilesFoldersTask.Instance, task);
            Assert.Equal(new[] { XmlFileSystemObjectType.File, XmlFileSystemObjectType.Directory }, task.UserSelectedFileSystemObjects.Select(o => o.ObjectType));
            Assert.True(TasksToExecute.Add(new[] { task }));
            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);

            // Erasing the folder takes b with it, so nothing is left in the work folder.
            Assert.Empty(Directory.GetFileSystemEntries(Work.Path));
        }

        [Fact]
        public void ASecureMoveLeavesTheFilesAtTheTargetAndErasesTheOriginals()
        {
            string a = Work.File("from/a.txt", "first"), b = Work.File("from/docs/b.txt", "second");
            Work.File("from/docs/deeper/c.txt", "third");
            using var target = new TempFolder();
            // Command 5 with the target on the first line. The docs folder holds a nested folder
            // that must arrive at the target with its structure intact.
            ShellHandsOver(5, target.Path, a, Path.GetDirectoryName(b));

            BaseTask task = SharedMemory.ReadFromSharedMemory();
            Assert.Same(SecureMoveTask.Instance, task);
            // Reading the shared memory also stores the target on the move task's singleton.
            Assert.Equal(target.Path, SecureMoveTask.Instance.TargetForFileMove);
            Assert.True(TasksToExecute.Add(task));
            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false);

            Assert.Equal("first", File.ReadAllText(Path.Combine(target.Path, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target.Path, "docs", "b.txt")));
            Assert.Equal("third", File.ReadAllText(Path.Combine(target.Path, "docs", "deeper", "c.txt")));
            // The from folder itself remains, but everything inside it has gone.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Work.Path, "from")));
        }

        [Fact]
        public void ASecureMoveWithoutATargetIsRefusedAndKeepsTheFiles()
        {
            string a = Work.File("from/a.txt", "first");
            ShellHandsOver(5, string.Empty, a);

            // As ProgramInitAndShutdown checks the task before it queues it.
            BaseTask task = SharedMemory.ReadFromSharedMemory();
            // Reading still returns the task, but CanBeSecurelyDeleted carries the refusal. Add
            // then returns false, so the run has nothing to do and the file survives.
            Assert.Equal(Strings.NoMoveTarget, task.CanBeSecurelyDeleted.Message);
            Assert.False(TasksToExecute.Add(task));
            Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);

            Assert.Equal("first", File.ReadAllText(a));
        }

        [Fact]
        public void WithoutACommandTheShellMemoryIsRefused()
        {
            File.Delete(SharedFile);
            // With no shared file at all, the command reads as 0 and reading throws.
            Assert.Equal(0, ManagedMethods.GetSharedMemoryCommand());
            Assert.Throws<ArgumentNullException>(() => SharedMemory.ReadFromSharedMemory());
            // A present file whose command is 0 is refused in the same way.
            ShellHandsOver(0, string.Empty, "x");
            Assert.Throws<ArgumentNullException>(() => SharedMemory.ReadFromSharedMemory());
        }
    }
}
