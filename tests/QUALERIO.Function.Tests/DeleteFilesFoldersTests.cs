/*
 * Tests the erase of chosen files and folders. ApplyChanges fills the DeleteFilesFoldersTask
 * singleton with rows built the way the page builds them, then queues it. Controller.ExecuteTasks
 * runs the queue and returns the report path, and the assertions check the report entries and the
 * collected progress rows. One test uses a hard link to see what the last overwrite pass left in a
 * file's data; another checks that the queue refuses protected folders.
 */
using FunctionCore;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class DeleteFilesFoldersTests : EngineFixture
    {
        /// <summary>
        /// Queues the rows of files and folders as DelFilesPage.ApplyChanges does: the row's
        /// folder and name joined with "\", its type and size.
        /// </summary>
        private static bool ApplyChanges(params string[] rows)
        {
            // The singleton keeps its list between tests, so it is cleared first.
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            foreach (string row in rows)
            {
                // The type and size are taken from disk, so every row must exist when the helper
                // runs.
                bool folder = Directory.Exists(row);
                DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject
                {
                    ObjectType = folder ? XmlFileSystemObjectType.Folder : XmlFileSystemObjectType.File,
                    ObjectPath = Path.GetDirectoryName(row) + "\\" + Path.GetFileName(row),
                    Size = folder ? Helper.GetDirectorySize(row, false) : new FileInfo(row).Length
                });
            }
            return TasksToExecute.Add(DeleteFilesFoldersTask.Instance);
        }

        [Fact]
        public void ChosenFilesAndFoldersAreErasedAndReported()
        {
            string a = Work.File("a.txt", "secret a");
            string b = Work.File("b.doc", "secret b");
            Work.File("folder/c.txt", "secret c");
            string d = Work.File("folder/sub/deeper/d.txt", "secret d");
            string folder = Path.Combine(Work.Path, "folder");

            // Only a, b and the folder are queued; c and the nested d go with the folder.
            Assert.True(ApplyChanges(a, b, folder));
            string reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false);

            Assert.Empty(Directory.GetFileSystemEntries(Work.Path));
            Assert.Equal(Reports.Path, Path.GetDirectoryName(reportFile));
            var report = Read<XmlReport>(reportFile);
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            var entries = Entries(report);
            // The report lists every object erased, including the folder's own files and
            // subfolders, each with the SecurelyDeleted message.
            foreach (string erased in new[] { a, b, folder, d, Path.Combine(folder, "c.txt"), Path.Combine(folder, "sub") })
            {
                Assert.Equal(Strings.SecurelyDeleted, entries[erased]);
            }
            Assert.All(Rows, row => Assert.True(row.Result));
            Assert.Contains(Rows, row => row.DataGridLogMessage.Contains(a));
        }

        [Theory]
        [InlineData(NativeMethods.ESafeEraseMethode.GermanBSI)]
        [InlineData(NativeMethods.ESafeEraseMethode.Pseudorandom)]
        public void TheFileHoldsTheLastPassOfTheMethodWhenItIsDeleted(NativeMethods.ESafeEraseMethode method)
        {
            // The file is filled with 'x' so that any remnant of the old content can be detected
            // afterwards.
            byte[] original = Enumerable.Repeat((byte)'x', 300_001).ToArray();
            string file = Path.Combine(Work.Path, "f.bin");
            File.WriteAllBytes(file, original);
            string link = Path.Combine(Work.Path, "link.bin");
            // The hard link shares the file's data, so after the name is erased the link still
            // shows what the last pass wrote.
            TempFolder.HardLink(file, link);

            Assert.True(ApplyChanges(file));
            Controller.ExecuteTasks(method, false);

            Assert.False(File.Exists(file));
            byte[] written = File.ReadAllBytes(link);
            Assert.Equal(original.Length, written.Length);
            // This is the method's final pattern. A null pattern takes the random-data branch
            // below.
            byte[] last = ErasePasses.For(method)[^1];
            if (last != null)
            {
                // A pattern repeats across the file: byte i is last[i % last.Length], so a 3-byte
                // pattern gives bytes 0,1,2,0,1,2 and so on.
                Assert.Equal(Enumerable.Range(0, written.Length).Select(i => last[i % last.Length]), written);
            }
            else
            {
                // Random data: no run of the old content, and not one repeated byte.
                Assert.True(written.Distinct().Count() > 200);
                // Under 1% of the bytes may be 'x': for 300,001 bytes that means fewer than 3,000.
                Assert.True(written.Count(x => x == (byte)'x') < written.Length / 100);
            }
        }

        [Fact]
        public void AMissingFileIsAnErrorRowAndTheRunCompletesWithWarnings()
        {
            string kept = Work.File("kept.txt", "data");
            string missing = Work.File("missing.txt", "data");
            // The file is queued while it exists, because ApplyChanges reads its size. It is
            // deleted only before the run.
            Assert.True(ApplyChanges(missing, kept));
            File.Delete(missing);

            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false));

            Assert.Equal(XmlReportStatus.CompletedWithWarnings, report.Status);
            Assert.Equal(Strings.ObjectNotFound, Entries(report)[missing]);
            Assert.Equal(Strings.SecurelyDeleted, Entries(report)[kept]);
            // Exactly one row fails, and it counts a single error.
            var errorRow = Assert.Single(Rows, row => !row.Result);
            Assert.Equal(1, errorRow.ErrorCount);
            // The missing file does not stop the erase of the remaining one.
            Assert.False(File.Exists(kept));
        }

        [Fact]
        public void TheQueueRefusesWhatMustNotBeErased()
        {
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The profile, its parent folder, the application folder and the root of the work
            // folder's drive are each refused.
            foreach (string refused in new[] { profile, Path.GetDirectoryName(profile), AppContext.BaseDirectory, Path.GetPathRoot(Work.Path) })
            {
                DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
                DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(refused, XmlFileSystemObjectType.Folder));
                Assert.False(TasksToExecute.Add(DeleteFilesFoldersTask.Instance), refused);
            }
            // The refused adds leave the queue empty, and an ordinary file is accepted afterwards.
            Assert.Equal(0, TasksToExecute.Count);

            Assert.True(ApplyChanges(Work.File("a.txt", "a")));
            Assert.Equal(1, TasksToExecute.Count);
        }
    }
}
