/*
 * Checks two settings as the rest of the program reads them: the standard erase method chosen on
 * the settings page must preselect the method chooser's entry at the same place, with the same
 * text, and AnonymizeReports decides whether a report names the user, the computer and the home
 * folder or writes the path with %USERPROFILE% in their place.
 */
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class SettingsTests : EngineFixture
    {
        [Fact]
        public void EachStandardMethodOfTheSettingsPageIsTheChoosersMethodAtItsPlace()
        {
            // The lists of the settings page and of the method chooser, in their order.
            var settingsPage = new[]
            {
                NativeMethods.ESafeEraseMethode.Dod522022M, NativeMethods.ESafeEraseMethode.Gutmann, NativeMethods.ESafeEraseMethode.SchneierRandomPattern,
                NativeMethods.ESafeEraseMethode.MediumSecRandomPattern, NativeMethods.ESafeEraseMethode.HighSecRandomPattern, NativeMethods.ESafeEraseMethode.StandardRandomPattern
            };
            var chooser = new[]
            {
                NativeMethods.ESafeEraseMethode.DoD251Ext, NativeMethods.ESafeEraseMethode.Gutmann, NativeMethods.ESafeEraseMethode.GermanBSI,
                NativeMethods.ESafeEraseMethode.DoDShort, NativeMethods.ESafeEraseMethode.HMGST4, NativeMethods.ESafeEraseMethode.Pseudorandom
            };
            var names = new[] { Strings.MethodDoD251Ext, Strings.MethodGutmann, Strings.MethodGermanBSI, Strings.MethodDoDShort, Strings.MethodHMGST4, Strings.MethodPseudorandom };
            for (int i = 0; i < settingsPage.Length; i++)
            {
                // The value is stored here and read back through StdMethod below, so the checks
                // pass only if that round trip yields the chooser's member.
                SettingsClass.StdMethod = settingsPage[i];

                // As the chooser preselects the standard method among its six.
                Constants.TMethod preselected = chooser.Select(method => new Constants.TMethod(method)).Single(item => item.Method == SettingsClass.StdMethod);
                // Single already required exactly one of the six chooser entries to equal the
                // stored method; this pins it to index i.
                Assert.Equal(chooser[i], preselected.Method);
                Assert.StartsWith(names[i] + " (", preselected.ToString());
                Assert.Equal(new Constants.TMethod(settingsPage[i]).ToString(), preselected.ToString());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnonymousReportsNameNeitherTheUserNorTheComputer(bool anonymous)
        {
            // The home folder is set before the file is made and the run starts, so the file lies
            // in the user's profile during the run.
            using var home = new HomeFolder();
            string file = home.Home.File("Documents/letter.txt", "x");
            Settings.Default.AnonymizeReports = anonymous;
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(file, XmlFileSystemObjectType.File));
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));

            string text = File.ReadAllText(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false));
            // Reports.Path must hold this run's report and nothing else for Single to pass.
            var report = Read<XmlReport>(Directory.GetFiles(Reports.Path).Single());

            Assert.False(File.Exists(file));
            // Without anonymising, the text must contain at least one of the three names for the
            // left side to be false.
            Assert.Equal(anonymous, !text.Contains(Environment.UserName) && !text.Contains(Environment.MachineName) && !text.Contains(home.Home.Path));
            Assert.Equal(anonymous ? null : Environment.UserName, report.Username);
            Assert.Equal(anonymous ? Path.Combine("%USERPROFILE%", "Documents", "letter.txt") : file, Entries(report).Keys.Single());
        }
    }
}
