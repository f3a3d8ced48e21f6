/*
 * Drives the engine as the last page does: a delete run with AnalyseOnly set must write an
 * analysis report listing every file it would erase and leave them on disk, and the next run must
 * erase them; a second test checks the write-speed estimate, that its probe file is removed, and
 * the -1 for a folder that does not exist.
 */
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class LastPageTests : EngineFixture
    {
        [Fact]
        public void AnAnalyseOnlyRunListsWhatItWouldEraseAndErasesNothing()
        {
            string a = Work.File("a.txt", "a"), b = Work.File("folder/sub/b.txt", "b");
            // The task is a shared singleton, so selections from earlier tests are cleared first.
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(a, XmlFileSystemObjectType.File));
            // Selecting the folder brings in b.txt two levels below it, which is why the report
            // and the log row count two files.
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(Path.Combine(Work.Path, "folder"), XmlFileSystemObjectType.Folder));
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));

            // As LastPage starts the run with "analyse only" checked on the method chooser.
            TasksToExecute.AnalyseOnly = true;
            string reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Gutmann, TasksToExecute.AnalyseOnly);

            Assert.True(File.Exists(a) && File.Exists(b));
            Assert.True(XmlReportLite.Read(reportFile).IsAnalyse);
            var report = Read<XmlAnalyserReport>(reportFile);
            // Sorting keeps the check independent of the report's order; Single also requires
            // exactly one task entry.
            Assert.Equal(new[] { a, b }, Assert.Single(report.XmlAnalyserReportTask).XMLAnalyserReportObject.OrderBy(o => o));
            Assert.Contains(Rows, row => row.DataGridLogMessage == string.Format(Strings.WouldBeDeleted, DeleteFilesFoldersTask.Instance.Name, 2));

            // LastPage ends the run; the next one, with the box left unchecked, erases.
            TasksToExecute.Clear();
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));
            // This passes TasksToExecute.AnalyseOnly again, so the files are erased only if Clear
            // has set the flag back to false.
            Assert.False(XmlReportLite.Read(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Gutmann, TasksToExecute.AnalyseOnly)).IsAnalyse);
            Assert.False(File.Exists(a) || File.Exists(b));
        }

        [Fact]
        public void TheWriteSpeedIsMeasuredWhereAFileCanBeWritten()
        {
            string file = Path.Combine(Work.Path, "temp.dat");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            long perGigabyte = ServiceInterface.GetMillisecondsForGigabyteDeletion(file);
            // It writes 64 MB: a gigabyte takes 16 times as long.
            Assert.InRange(perGigabyte, 1, (watch.ElapsedMilliseconds + 1) * 16);
            Assert.False(File.Exists(file));
            Assert.Equal(-1, ServiceInterface.GetMillisecondsForGigabyteDeletion(Path.Combine(Work.Path, "missing", "temp.dat")));
        }
    }
}
