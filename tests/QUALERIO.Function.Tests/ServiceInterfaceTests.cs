/*
 * Covers two static helpers without the engine fixture: logging writes to QUALERIO.log in the
 * given folder only between SetLogging(true) and SetLogging(false), and the two initialisers
 * create their own log files; GetDirectorySize sums file lengths in a folder, with or without its
 * subfolders.
 */
using FunctionCore;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class ServiceInterfaceTests
    {
        [Fact]
        public void LogLinesAreWrittenOnlyWhileLoggingIsOn()
        {
            using var logs = new TempFolder();
            string log = Path.Combine(logs.Path, "QUALERIO.log");

            // As SettingsPage turns it on: SetLogging with the log directory, then the initialisers.
            ServiceInterface.SetLogging(true, logs.Path, "QUALERIO");
            ServiceInterface.InitDiskImageBaseLog();
            ServiceInterface.InitQUALERIOEngineLog();
            ServiceInterface.WriteToLog("while on");
            Assert.Contains("while on", File.ReadAllText(log));
            Assert.True(File.Exists(Path.Combine(logs.Path, "QUALERIOEngine.log")));
            Assert.True(File.Exists(Path.Combine(logs.Path, "DiskImageBase.log")));

            ServiceInterface.SetLogging(false, logs.Path, "QUALERIO");
            string before = File.ReadAllText(log);
            ServiceInterface.WriteToLog("while off");
            Assert.Equal(before, File.ReadAllText(log));
        }
    }

    public class HelperTests
    {
        [Fact]
        public void DirectorySizeCountsEveryFileBelowTheFolder()
        {
            using var folder = new TempFolder();
            folder.File("a.txt", "12345");
            folder.File("sub/b.txt", "123");
            folder.File("sub/deeper/c.txt", "1234567");

            // 5 + 3 + 7 bytes, from all three levels.
            Assert.Equal(15, Helper.GetDirectorySize(folder.Path, false));
            // With true only a.txt, directly in the folder, is counted.
            Assert.Equal(5, Helper.GetDirectorySize(folder.Path, true));
        }
    }
}
