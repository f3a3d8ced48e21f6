using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class SettingsTests : EngineFixture
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnonymousReportsNameNeitherTheUserNorTheComputer(bool anonymous)
        {
            using var home = new HomeFolder();
            string file = home.Home.File("Documents/letter.txt", "x");
            Settings.Default.AnonymizeReports = anonymous;
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(file, XmlFileSystemObjectType.File));
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));

            string text = File.ReadAllText(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false));
            var report = Read<XmlReport>(Directory.GetFiles(Reports.Path).Single());

            Assert.False(File.Exists(file));
            Assert.Equal(anonymous, !text.Contains(Environment.UserName) && !text.Contains(Environment.MachineName) && !text.Contains(home.Home.Path));
            Assert.Equal(anonymous ? null : Environment.UserName, report.Username);
            Assert.Equal(anonymous ? Path.Combine("%USERPROFILE%", "Documents", "letter.txt") : file, Entries(report).Keys.Single());
        }
    }
}
