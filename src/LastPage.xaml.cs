/*
 * Runs the queued tasks on a BackgroundWorker and shows their progress and result. Page_Loaded
 * starts a run only once per page instance. While the run goes on, the engine's progress events
 * update the log model and, through the dispatcher, the progress bar and the time left.
 * Worker_RunWorkerCompleted shows the result and the report, switches the page buttons and may
 * prepare a restart into Windows PE. It then clears the run's choices and may shut the computer
 * down or close the window. The static _running lets Stop, called from outside the page, ask the
 * user and cancel the current run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using QUALERIO.Pages;
using QUALERIO.QUALERIOReport;
using QUALERIO.Services;
using Settings = QUALERIO.Function.Properties.Settings;

namespace QUALERIO
{
    /// <summary>
    /// Runs the queued tasks with the chosen method, shows the log and, at the end, the result and
    /// the report.
    /// </summary>
    public partial class LastPage : Page
    {
        /// <summary>
        /// Set from the start of a run until it completes; Stop treats null as "nothing is
        /// running".
        /// </summary>
        private static LastPage _running;
        private readonly LogDataGridViewModel model = new LogDataGridViewModel();
        private readonly BackgroundWorker worker = new BackgroundWorker();
        private DateTime _started;
        /// <summary>
        /// Null until a run ends with a report; once set, Page_Loaded starts no further run on this
        /// page.
        /// </summary>
        private string _reportFile;
        private NativeMethods.ESafeEraseMethode _method;

        public enum TaskStatus
        {
            Idle,
            InProgress,
            Done
        }

        /// <summary>
        /// The run erases nothing and lists what it would erase; the queue holds it.
        /// </summary>
        public static bool AnalyseOnly { get => TasksToExecute.AnalyseOnly; set => TasksToExecute.AnalyseOnly = value; }

        /// <summary>
        /// The computer is shut down when the run has ended.
        /// </summary>
        public static bool _automaticlShutdownAfterExecution { get; set; }

        /// <summary>
        /// True when the user stopped the last run.
        /// </summary>
        public static bool UserCancelOperation { get; private set; }

        /// <summary>
        /// Always 6; whatever is assigned is discarded.
        /// </summary>
        public static int HelpTopicId { get => 6; set { } }

        public LastPage()
        {
            InitializeComponent();
            DataContext = model;
            // Runs on a pool thread; the argument is the erase method and the result is the report
            // path, which the completion handler reads as a string. An exception from the run
            // comes back as e.Error.
            worker.DoWork += (sender, e) => e.Result = Controller.ExecuteTasks((NativeMethods.ESafeEraseMethode)e.Argument, AnalyseOnly);
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.ProgressTitle);
                Helper.LoadPageButtons();
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // Loaded fires each time the page is shown again, so a page that is running or
            // finished starts no second run.
            if (worker.IsBusy || _reportFile != null || ResultTB.Visibility == Visibility.Visible)
            {
                return;
            }
            DescTB.Text = PageStrings.DescProgress;
            RunningTasksTB.Text = PageStrings.RunningTasks + ": " + string.Join(", ", TasksToExecute.MarkedForExecution.Select(task => task.Name).Distinct());
            // In Windows PE the method comes from the name the run before the restart stored;
            // Enum.Parse throws when that setting is not a member name.
            _method = FunctionCore.Helper.AmIPE()
                ? (NativeMethods.ESafeEraseMethode)Enum.Parse(typeof(NativeMethods.ESafeEraseMethode), Settings.Default.MethodForPE)
                : MethodChooserPage.methodchooser.SelectedTMethod.Method;
            UserCancelOperation = false;
            _running = this;
            _started = DateTime.Now;
            if (Settings.Default.MinimizedToTray)
            {
                MainWindow.main.WindowState = WindowState.Minimized;
            }
            // Subscribed before the worker starts so that no progress is lost; the completion
            // handler unsubscribes.
            Controller.EngineProgressChanged += Controller_EngineProgressChanged;
            worker.RunWorkerAsync(_method);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Comes on the thread of the run: the log takes the row at once, the bar on the UI thread.
        /// </summary>
        private void Controller_EngineProgressChanged(object sender, EngineProgressEventArgs e)
        {
            model.UpdateLogDatagridRow(e.Progress);
            // The percentage is copied into a local so the UI update uses the value of this event.
            int percent = e.Progress.ProgressInPercent;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Progress.Value = percent;
                if (percent > 0 && percent < 100)
                {
                    // Time left is elapsed × (100 − p) / p: 2 minutes at 25 % give 2 × 75 / 25 = 6
                    // minutes. The guard keeps 0 out of the division.
                    TimeSpan left = TimeSpan.FromTicks((DateTime.Now - _started).Ticks * (100 - percent) / percent);
                    TimeLeftTB.Text = PageStrings.Timeleft + " " + (left.Hours > 0 ? left.Hours + " " + PageStrings.hours + " " : string.Empty) + left.Minutes + " " + PageStrings.minutes + " " + left.Seconds + " " + PageStrings.seconds;
                }
            }));
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Controller.EngineProgressChanged -= Controller_EngineProgressChanged;
            _running = null;
            _reportFile = e.Error == null ? (string)e.Result : null;
            Progress.Value = 100;
            TimeLeftTB.Text = string.Empty;
            // The status is read back from the report file and looked up as "Status" plus the enum
            // name, for example StatusCompletedWithWarnings.
            ResultTB.Text = e.Error != null ? e.Error.Message : _reportFile != null ? Strings.ResourceManager.GetString("Status" + XmlReportLite.Read(_reportFile).ReportStatus) : PageStrings.done;
            ResultTB.Visibility = Visibility.Visible;
            ShowReportButton.Visibility = _reportFile != null ? Visibility.Visible : Visibility.Collapsed;
            try
            {
                ((Button)Helper.FindElement("AbortButton", MainWindow.main)).Visibility = Visibility.Collapsed;
                ((Button)Helper.FindElement("FinishButton", MainWindow.main)).Visibility = Visibility.Visible;
                ((Button)Helper.FindElement("SaveButton", MainWindow.main)).Visibility = ShowReportButton.Visibility;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            if (Settings.Default.MinimizedToTray)
            {
                MainWindow.main.WindowState = WindowState.Normal;
            }
            // Checked before TasksToExecute.Clear below, which empties the queue this test reads.
            // A restart into PE is needed only outside PE, without a cancel, and when the queued
            // disk erase holds an object that can be destroyed only offline.
            bool restartIntoPE = !FunctionCore.Helper.AmIPE() && !UserCancelOperation && TasksToExecute.MarkedForExecution.Contains(DiskEraseTask.Instance)
                && DiskEraseTask.Instance.UserSelectedFileSystemObjects.Any(o => o.IsOnlyDestructableOffline);
            if (restartIntoPE)
            {
                // The method name is kept for the PE run, where Page_Loaded reads it back; the
                // offline deletion list is written with the current SaveTotalEraseReport before
                // that value is reset below.
                Settings.Default.MethodForPE = _method.ToString();
                Settings.Default.Save();
                ActionSerializable.SaveOfflineDeleteList(ActionSerializable.DeleteListDrive(), DiskEraseTask.Instance.SaveTotalEraseReport);
            }
            // The run's choices end with it, as Home ends them: the next run starts from the
            // chooser's defaults.
            bool shutdown = _automaticlShutdownAfterExecution;
            // The flag is copied first so the reset cannot lose this run's shutdown request.
            _automaticlShutdownAfterExecution = false;
            Settings.Default.TotalErase = false;
            Settings.Default.Save();
            DiskEraseTask.Instance.SaveTotalEraseReport = true;
            TasksToExecute.Clear();
            MainWindow.main.IsDirty = false;
            // The PE path returns before shutdown and auto-close, so the window stays open for the
            // restart question.
            if (restartIntoPE)
            {
                PrepareRestartIntoPE();
                return;
            }
            if (shutdown)
            {
                // In Windows PE the shutdown goes through wpeutil; elsewhere shutdown.exe with /s
                // /t 0 shuts down at once.
                Process.Start(FunctionCore.Helper.AmIPE() ? "wpeutil.exe" : "shutdown.exe", FunctionCore.Helper.AmIPE() ? "shutdown" : "/s /t 0");
            }
            if (Settings.Default.AutomaticClose)
            {
                MainWindow.main.Close();
            }
        }

        /// <summary>
        /// What Windows runs from is erased from Windows PE: the boot into it is prepared in the
        /// background, then the user is asked to restart.
        /// </summary>
        private void PrepareRestartIntoPE()
        {
            var preparation = new BackgroundWorker();
            // PEBoot.Prepare runs on a pool thread and reports each step through the callback,
            // which the dispatcher passes to DescTB on the UI thread; its bool result says whether
            // the preparation worked.
            preparation.DoWork += (sender, e) => e.Result = PEBoot.Prepare(step => Dispatcher.BeginInvoke(new Action(() => DescTB.Text = step)));
            preparation.RunWorkerCompleted += (sender, e) =>
            {
                // An exception or a false result only shows the failure text; no restart is
                // offered.
                if (e.Error != null || !(bool)e.Result)
                {
                    ResultTB.Text = PageStrings.PreparingPEFailed;
                    return;
                }
                if (new Controls.CustomMessageWindow(PageStrings.RestartAndStartPEQuestion, false, true).ShowDialog() == true)
                {
                    // /r /t 0 restarts at once.
                    Process.Start("shutdown.exe", "/r /t 0");
                }
            };
            // Set before the worker starts, so the first step message replaces it.
            DescTB.Text = PageStrings.StartPrepareBoot;
            preparation.RunWorkerAsync();
        }

        /// <summary>
        /// Asks before it stops a run; false when the user keeps it running. Without a run there is
        /// nothing to ask.
        /// </summary>
        public static bool Stop()
        {
            if (_running == null)
            {
                // True tells the caller it may go on, for example leave the page or close the
                // window.
                return true;
            }
            var question = new Controls.CustomMessageWindow(PageStrings.PrepareAbortQuestion, false, true);
            // ShowDialog returns a nullable bool; only an explicit yes cancels, and closing the
            // question keeps the run going.
            if (question.ShowDialog() != true)
            {
                return false;
            }
            // Set before Controller.Stop so the completion handler sees the cancel and skips the
            // restart into PE.
            UserCancelOperation = true;
            Controller.Stop();
            return true;
        }

        /// <summary>
        /// Writes a copy of the run's report where the user chooses.
        /// </summary>
        public void SaveReport()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = Path.GetFileName(_reportFile),
                DefaultExt = ".xml",
                Filter = "XML|*.xml"
            };
            // Without a report no dialog is shown; File.Copy overwrites a file the user chose to
            // replace.
            if (_reportFile != null && dialog.ShowDialog() == true)
            {
                File.Copy(_reportFile, dialog.FileName, true);
            }
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e) => this.Refresh();

        private void ShowLogButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the log between shown and hidden and switches the button's text
            // to match.
            bool show = LogGrid.Visibility != Visibility.Visible;
            LogGrid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            ShowLogButton.Content = show ? PageStrings.HideLog : PageStrings.ShowLog;
        }

        /// <summary>
        /// Each click opens another window that does not block this page.
        /// </summary>
        private void ShowReportButton_Click(object sender, RoutedEventArgs e) => new ReportWindow(_reportFile).Show();
    }
}
