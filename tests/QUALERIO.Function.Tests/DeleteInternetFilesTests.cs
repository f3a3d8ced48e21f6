/*
 * Tests the browser-data erase inside a home folder made for the test. Write lays out profile
 * files of two browsers, including the version files the task reads. DeleteInternetFilesTask
 * builds its child tasks from those files, and the test queues the children whose Id was selected
 * before running the controller. Only the files of the chosen kinds must go; each profile's other
 * files must remain.
 */
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class DeleteInternetFilesTests : EngineFixture
    {
        /// <summary>
        /// The browser files are written under this folder's Local and Roaming paths. Dispose
        /// releases it before the base fixture.
        /// </summary>
        private readonly HomeFolder _home = new HomeFolder();

        private static string Write(string path, string content = "data")
        {
            // Parent folders are created first, so a deep profile path can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public override void Dispose()
        {
            _home.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TheChosenDataOfTheChosenBrowsersIsErased()
        {
            string chrome = Path.Combine(_home.Local, "Google", "Chrome", "User Data");
            // This file's content becomes the version shown for the browser.
            Write(Path.Combine(chrome, "Last Version"), "120.0.6099.71");
            string chromeHistory = Write(Path.Combine(chrome, "Default", "History"));
            string chromeCookies = Write(Path.Combine(chrome, "Profile 1", "Network", "Cookies"));
            string chromeBookmarks = Write(Path.Combine(chrome, "Default", "Bookmarks"));
            string chromeCache = Write(Path.Combine(chrome, "Default", "Cache", "data_1"));
            string firefox = Path.Combine(_home.Roaming, "Mozilla", "Firefox", "Profiles", "abc.default-release");
            // Only the part before the underscore, 121.0, appears as the version, as the assertion
            // below expects.
            Write(Path.Combine(firefox, "compatibility.ini"), "[Compatibility]\nLastVersion=121.0_20231211174248/20231211174248\n");
            string firefoxHistory = Write(Path.Combine(firefox, "places.sqlite"));
            string firefoxCookies = Write(Path.Combine(firefox, "cookies.sqlite"));
            string firefoxPasswords = Write(Path.Combine(firefox, "logins.json"));
            // The cache lies under Local, apart from the profile under Roaming.
            string firefoxCache = Write(Path.Combine(_home.Local, "Mozilla", "Firefox", "Profiles", "abc.default-release", "cache2", "entries", "A1"));

            // What the page offers: the children grouped by browser and version, none of Edge.
            List<BaseTask> children = DeleteInternetFilesTask.Instance.ChildTasks;
            Assert.Equal(new[] { "Google Chrome 120.0.6099.71", "Mozilla Firefox 121.0" }, children.Select(c => c.ProgramName + " " + c.DisplayProgramVersion).Distinct());
            // This counts runs of equal ProgramName: index 0 starts a run, and each change of name
            // starts another. A count of 2 means each browser's children sit together in the list.
            Assert.Equal(2, children.Select(c => c.ProgramName).Where((name, i) => i == 0 || name != children[i - 1].ProgramName).Count());
            Assert.All(children, child => Assert.Same(DeleteInternetFilesTask.Instance, child.Parent));

            // As DelBrowserDataPage.ApplyChanges does for History and Cookies of both browsers.
            var selectedActions = new[] { "AF431905-235A-4337-9175-ED96F73A6BDB", "5114AE58-3E65-45c5-BE99-41CB93D631F8", "3FA42A6B-496E-41c9-ABF4-BA5CDCCF5093", "45232718-1422-4edf-83BC-A431C6C8AE34" }.Select(Guid.Parse).ToList();
            // Children whose Id is among the four selected are queued one at a time, and each Add
            // must succeed.
            foreach (BaseTask childTask in children.Where(child => selectedActions.Contains(child.Id)))
            {
                Assert.True(TasksToExecute.Add(childTask));
            }
            Assert.Equal(4, TasksToExecute.Count);
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false));

            Assert.All(new[] { chromeHistory, chromeCookies, firefoxHistory, firefoxCookies }, erased => Assert.False(File.Exists(erased)));
            Assert.All(new[] { chromeBookmarks, chromeCache, firefoxPasswords, firefoxCache }, kept => Assert.True(File.Exists(kept)));
            Assert.Equal(XmlReportStatus.Completed, report.Status);
            // OrderBy is stable and puts names without "Cookies" first, so the History tasks come
            // first in report order and then the Cookies tasks.
            Assert.Equal(new[] { "Google Chrome: History", "Mozilla Firefox: History", "Google Chrome: Cookies", "Mozilla Firefox: Cookies" }, report.XmlReportTask.Select(t => t.Name).OrderBy(n => n.Contains("Cookies")));
            // There is one entry per erased file, so none of the kept files is reported.
            Assert.Equal(4, Entries(report).Count);
            Assert.All(Entries(report).Values, message => Assert.Equal(Strings.SecurelyDeleted, message));
        }
    }
}
