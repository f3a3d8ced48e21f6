/*
 * Tests the analyser end to end: each test writes trace files, starts an analysis, and waits for
 * its finished event. The test class subscribes to the analyser's static events and points TMPDIR
 * at the work folder; Dispose undoes all of this, since the analyser and the task queue are shared
 * statics. NoAdministrator drops the effective user to nobody so that settings read in its scope
 * see no administrator.
 */
using System.Runtime.InteropServices;
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// While it lives, the process acts as the user nobody, who is no administrator (the tests
    /// run as root).
    /// </summary>
    public sealed class NoAdministrator : IDisposable
    {
        public NoAdministrator()
        {
            // Fails at once when the effective user can't be changed, e.g. when not started as
            // root.
            Assert.Equal(0, seteuid(65534));
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int seteuid(uint user);

        /// <summary>
        /// Only the effective user was changed and the real user stays root, so switching back to 0
        /// works.
        /// </summary>
        public void Dispose() => seteuid(0);
    }

    public class AnalyserTests : EngineFixture
    {
        private readonly HomeFolder _home = new HomeFolder();
        private readonly string _savedTemp = Environment.GetEnvironmentVariable("TMPDIR");
        private readonly SynchronizationContext _savedContext = SynchronizationContext.Current;
        private readonly List<Analyser.AnalyserProgressEventArgs> _progress = new List<Analyser.AnalyserProgressEventArgs>();
        private readonly List<Analyser.AnalyserFinishedEventArgs> _finished = new List<Analyser.AnalyserFinishedEventArgs>();
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();

        /// <summary>
        /// Free-space scanning is off so that a wipe task is not queued in tests that don't ask for
        /// one.
        /// </summary>
        public AnalyserTests()
        {
            // Without a context of the starting thread the events come on the analyser's thread, in order.
            SynchronizationContext.SetSynchronizationContext(null);
            // Files made with Work.File then lie in the temporary folder the analyser scans.
            Environment.SetEnvironmentVariable("TMPDIR", Work.Path);
            Settings.Default.ScanFreeSpace = false;
            Analyser.AnalyserReportingProgress += OnProgress;
            Analyser.AnalyserFinishedWorking += OnFinished;
        }

        private bool _cancelOnProgress;

        /// <summary>
        /// When asked to cancel, the request is made from inside the first progress event, while
        /// scanning is still under way.
        /// </summary>
        private void OnProgress(object sender, Analyser.AnalyserProgressEventArgs e)
        {
            _progress.Add(e);
            if (_cancelOnProgress)
            {
                Analyser.CancelAnalyzeProcess();
            }
        }

        private void OnFinished(object sender, Analyser.AnalyserFinishedEventArgs e)
        {
            _finished.Add(e);
            _done.Set();
        }

        public override void Dispose()
        {
            // The events are static, so a handler left attached would feed a later test's lists.
            Analyser.AnalyserReportingProgress -= OnProgress;
            Analyser.AnalyserFinishedWorking -= OnFinished;
            Environment.SetEnvironmentVariable("TMPDIR", _savedTemp);
            SynchronizationContext.SetSynchronizationContext(_savedContext);
            _home.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// As NavigationAction.AnalyserScan.Start builds the parameter and starts the analysis.
        /// </summary>
        private void Start() => Start(Parameter());

        private void Start(Analyser.AnalyserParameter parameter)
        {
            Analyser.StartAnalysis(parameter);
            // Thirty seconds bound the wait, so a stuck analysis fails the test instead of hanging
            // it.
            Assert.True(_done.Wait(TimeSpan.FromSeconds(30)));
        }

        private static Analyser.AnalyserParameter Parameter()
        {
            return new Analyser.AnalyserParameter
            {
                AnalyseForUndeletedInternetFiles = !Helper.AmIBlueCon() && Settings.Default.AnalyseBrowserData,
                AnalyseForUndeletedWindowsAndAppFiles = !Helper.AmIBlueCon() && Settings.Default.AnalyseTempWinData,
                AnalyseSettingForUnsafeDeletedFiles = SettingsClass.GetAnalyseSettingForUnsafeDeletedFiles(),
                AutomaticSaveReport = Settings.Default.AutomaticSaveReports,
                SaveReportFolder = string.Empty,
                DoCleanAfterAnalyse = false
            };
        }

        /// <summary>
        /// Four traces: Chrome history and cookies under the local profile, plus two files in the
        /// temporary folder.
        /// </summary>
        private string[] Traces()
        {
            string profile = Path.Combine(_home.Local, "Google", "Chrome", "User Data", "Default");
            return new[] { Write(Path.Combine(profile, "History")), Write(Path.Combine(profile, "Network", "Cookies")), Work.File("setup.log", "x"), Work.File("old/unpacked.tmp", "y") };
        }

        private static string Write(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "data");
            return path;
        }

        [Fact]
        public void TheTracesFoundAreReportedAndQueued()
        {
            string[] traces = Traces();

            Start();

            Assert.NotEmpty(_progress);
            Assert.Contains(_progress, p => p.ScanProgress.CurrentObjectGUID == DeleteTempWindowsFilesTask.Instance.Id);
            var finished = Assert.Single(_finished);
            Assert.Equal(AnalyserState.ScanCompleted, finished.Result.State);
            // Four found files in three tasks: browser history, cookies, and temporary Windows
            // files.
            Assert.Equal(string.Format(Strings.AnalysisFound, 4, 3), finished.Result.ResultDisplayString);
            string[] chrome = DeleteInternetFilesTask.Instance.ChildTasks.Where(t => t.Name == Strings.BrowserHistory || t.Name == Strings.BrowserCookies).Select(t => t.Id.ToString()).ToArray();
            // Ids are compared as sorted strings, so queue order doesn't matter.
            Assert.Equal(chrome.Append(DeleteTempWindowsFilesTask.Instance.Id.ToString()).OrderBy(id => id), TasksToExecute.MarkedForExecution.Select(t => t.Id.ToString()).OrderBy(id => id));
            Assert.True(TasksToExecute.IsAutomaticCreatedCollection);

            var report = Read<XmlAnalyserReport>(Path.Combine(Reports.Path, Analyser.cachedReport.FileNameOfReport));
            Assert.Equal(traces.OrderBy(t => t), report.XmlAnalyserReportTask.SelectMany(task => task.XMLAnalyserReportObject).OrderBy(t => t));
            Assert.Contains(report.XmlAnalyserReportTask, task => task.Name == "Google Chrome: " + Strings.BrowserCookies);
        }

        [Fact]
        public void ForAUserWhoIsNoAdministratorTheAnalysisQueuesNoFreeSpace()
        {
            // The settings as they are by default.
            Settings.Default.ScanFreeSpace = true;
            Analyser.AnalyserParameter parameter;
            // The parameter is built as nobody, so the admin-dependent setting comes out false;
            // the analysis itself then runs as root again.
            using (new NoAdministrator())
            {
                parameter = Parameter();
            }

            Start(parameter);

            Assert.Equal(AnalyserState.ScanCompleted, Assert.Single(_finished).Result.State);
            Assert.DoesNotContain(FreeSpaceWipingTask.Instance, TasksToExecute.MarkedForExecution);
        }

        [Fact]
        public void ACancelledAnalysisQueuesNothing()
        {
            Traces();
            _cancelOnProgress = true;

            Start();

            Assert.Equal(AnalyserState.ScanCancelled, Assert.Single(_finished).Result.State);
            // The cancelled state must hold both in the event and in the analyser's current
            // result.
            Assert.Equal(AnalyserState.ScanCancelled, Analyser._currentAnalyserResult.State);
            Assert.Equal(0, TasksToExecute.Count);
            // A cancelled analysis must leave no saved report behind.
            Assert.False(File.Exists(Path.Combine(Reports.Path, Analyser.cachedReport.FileNameOfReport)));
        }
    }
}
