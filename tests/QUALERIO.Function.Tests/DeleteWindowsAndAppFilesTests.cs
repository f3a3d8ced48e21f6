/*
 * Tests children of DeleteWindowsAndAppFilesTask that find their targets through environment
 * variables. Each test points a variable at the work folder with WithVariable, then queues one
 * child and runs the controller inside that scope, so the targets are resolved while the variable
 * is set. The dump test also writes a value into a private static dictionary of SettingsClass,
 * reached by reflection, and removes it in finally.
 */
using System.Reflection;
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class DeleteWindowsAndAppFilesTests : EngineFixture
    {
        /// <summary>
        /// Queues the children whose boxes are checked, as DelWinProgDataPage.ApplyChanges does.
        /// </summary>
        private static void ApplyChanges(params Guid[] selectedActions)
        {
            // Children whose Id is not selected are skipped, and an Id that matches no child is
            // ignored without error.
            foreach (BaseTask baseTask in DeleteWindowsAndAppFilesTask.Instance.ChildTasks)
            {
                if (selectedActions.Contains(baseTask.Id))
                {
                    Assert.True(TasksToExecute.Add(baseTask));
                }
            }
        }

        private static void WithVariable(string name, string value, Action action)
        {
            // The previous value may be null. Restoring null removes the variable again.
            string saved = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(name, saved);
            }
        }

        [Fact]
        public void TheTempFolderIsEmptiedAndReported()
        {
            string[] files = { Work.File("a.tmp", "a"), Work.File("sub/b.tmp", "b"), Work.File("sub/deeper/c.log", "c") };
            string reportFile = null;

            // The run happens inside the scope, so the temp task sees TMPDIR pointing at the work
            // folder.
            WithVariable("TMPDIR", Work.Path, () =>
            {
                Assert.Equal(DeleteWindowsAndAppFilesTask.Instance, DeleteTempWindowsFilesTask.Instance.Parent);
                ApplyChanges(DeleteTempWindowsFilesTask.Instance.Id);
                reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);
            });

            // The temp folder itself stays; only its content, subfolders included, is erased.
            Assert.True(Directory.Exists(Work.Path));
            Assert.Empty(Directory.GetFileSystemEntries(Work.Path));
            var report = Read<XmlReport>(reportFile);
            Assert.Equal(DeleteTempWindowsFilesTask.Instance.Name, Assert.Single(report.XmlReportTask).Name);
            Assert.All(files.Append(Path.Combine(Work.Path, "sub")), erased => Assert.Equal(Strings.SecurelyDeleted, Entries(report)[erased]));
        }

        [Fact]
        public void TheFullMemoryDumpThatWindowsNamesIsErased()
        {
            string dump = Work.File("MEMORY.DMP", "dump");
            // Windows' crash settings name the file; off Windows they stand in the settings' own store.
            var registry = (Dictionary<string, string>)typeof(SettingsClass).GetField("_withoutRegistry", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string dumpFile = @"HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Control\CrashControl\DumpFile";
            // %SystemRoot% is expanded while the variable names the work folder, which points at
            // the MEMORY.DMP created above.
            registry[dumpFile] = @"%SystemRoot%\MEMORY.DMP";
            try
            {
                WithVariable("SystemRoot", Work.Path, () =>
                {
                    ApplyChanges(DeleteDumpsTask.Instance.Id);
                    // The expanded value resolves to exactly one file target.
                    Assert.Equal(XmlFileSystemObjectType.File, Assert.Single(DeleteDumpsTask.Instance.PredefinedAndUserTargetObjects).ObjectType);
                    Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);
                });
            }
            finally
            {
                // The key is removed in finally, so later tests never see it, even if the run
                // throws.
                registry.Remove(dumpFile);
            }

            Assert.False(File.Exists(dump));
        }

        [Fact]
        public void OnlyTheCheckDiskFilesGo()
        {
            string[] chk = { Work.File("FOUND.000/FILE0000.CHK", "x"), Work.File("FOUND.001/file0001.chk", "y") };
            // Kept here: a non-.chk file inside FOUND.000, a .chk at the root, a .chk in a folder
            // not named FOUND, and a .CHK one level deeper. So only .chk files sitting directly in
            // a FOUND folder are erased, in either letter case.
            string[] kept = { Work.File("FOUND.000/notes.txt", "z"), Work.File("top.chk", "t"), Work.File("MyApp/data.chk", "m"), Work.File("FOUND.001/deeper/FILE0002.CHK", "d") };

            WithVariable("SystemDrive", Work.Path, () =>
            {
                ApplyChanges(DeleteCheckDiskFilesTask.Instance.Id);
                Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.DoDShort, false);
            });

            Assert.All(chk, erased => Assert.False(File.Exists(erased)));
            Assert.All(kept, file => Assert.True(File.Exists(file)));
        }
    }
}
