/*
 * Lets the user pick an erase method, shows how much data the marked tasks will erase, estimates
 * the run time, and asks for the confirmations needed before moving on to LastPage. The
 * constructor fills the method list and selects the default method. Page_Loaded then starts
 * backgroundWorkerShowInformation, which loads partitions, sums sizes into ToDeleteAmountInByte
 * and, through the dispatcher, sets cycles and starts backgroundWorkerCalculateTime. That second
 * worker reads all three values, so it must not start before the first has filled them. A
 * five-second timer enables the main window's Next button, and DelNowButton_Click runs the
 * warnings before it navigates.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FunctionCore;
using static FunctionCore.Constants;
using QUALERIO.Function;
using QUALERIO.Function.Task;
using QUALERIO.Pages;
using QUALERIO.Properties;
using Strings = QUALERIO.Function.Strings;

#endregion

namespace QUALERIO {
    public partial class MethodChooserPage {
        /// <summary>
        /// Holds the most recently constructed page, because every constructor overwrites it.
        /// </summary>
        public static MethodChooserPage methodchooser = new MethodChooserPage();
        /// <summary>
        /// Running byte total of everything the marked tasks will erase. showInformations resets it
        /// and adds to it task by task, and the time estimate multiplies it by the pass count.
        /// </summary>
        public long ToDeleteAmountInByte = 0;
        /// <summary>
        /// Set by ShowObjectsToDelete and overwritten for each task, so the last task in
        /// MarkedForExecution decides whether the method list is replaced by the solid-state
        /// notice.
        /// </summary>
        private bool IsSSD;
        private readonly System.ComponentModel.BackgroundWorker backgroundWorkerCalculateTime = new System.ComponentModel.BackgroundWorker();
        private readonly System.ComponentModel.BackgroundWorker backgroundWorkerShowInformation = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// Started by Page_Loaded. Its first successful tick enables the Next button and stops the
        /// timer.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        public MethodChooserPage() {
            // The wait cursor stays until Page_Loaded sets the arrow back.
            Mouse.OverrideCursor = Cursors.Wait;
            methodchooser = this;
            InitializeComponent();
            // A new chooser's boxes are unchecked, so no earlier chooser's analysis or shutdown carries over.
            LastPage.AnalyseOnly = false;
            LastPage._automaticlShutdownAfterExecution = false;
            // The list must be filled before SetMethod runs, because SetMethod only searches items
            // already in the combo box. On an empty list nothing would be selected.
            InitMethodList();
            SetMethod(SettingsClass.StdMethod);

            // Cancellation support lets a selection change call CancelAsync while an estimate is
            // running without CancelAsync throwing.
            backgroundWorkerCalculateTime.WorkerSupportsCancellation = true;
            backgroundWorkerCalculateTime.DoWork += backgroundWorkerCalculateTime_DoWork;

            backgroundWorkerShowInformation.WorkerSupportsCancellation = true;
            backgroundWorkerShowInformation.DoWork += backgroundWorkerShowInformation_DoWork;
            ToDeleteAmountInByte = 0;
        }

        /// <summary>
        /// Always returns 6, and any value assigned is ignored.
        /// </summary>
        public static int HelpTopicId {
            get => 6;
            set {
            }
        }
        /// <summary>
        /// Digit characters of the selected method's Cycles text. It is written on the UI thread
        /// and parsed by the estimate worker.
        /// </summary>
        private string cycles;

        /// <summary>
        /// Adds six methods in a fixed order. The order matters because ShowObjectsToDelete selects
        /// by index, and index 1 is Gutmann here.
        /// </summary>
        private void InitMethodList() {
            NativeMethods.ESafeEraseMethode method = NativeMethods.ESafeEraseMethode.DoD251Ext;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));

            method = NativeMethods.ESafeEraseMethode.Gutmann;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));

            method = NativeMethods.ESafeEraseMethode.GermanBSI;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));

            method = NativeMethods.ESafeEraseMethode.DoDShort;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));

            method = NativeMethods.ESafeEraseMethode.HMGST4;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));

            method = NativeMethods.ESafeEraseMethode.Pseudorandom;
            SetCurrentMethod.Items.Add(new Constants.TMethod(method));
        }

        /// <summary>
        /// If several items match, the last one stays selected. If none match, including when
        /// method is null, the selection is left unchanged.
        /// </summary>
        private void SetMethod(NativeMethods.ESafeEraseMethode? method) {
            foreach (Constants.TMethod item in SetCurrentMethod.Items)
                if (item.Method == method) {
                    SetCurrentMethod.SelectedItem = item;
                }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            try {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.MethodChooser);
                // An ArgumentOutOfRangeException from the header setup is swallowed, so the rest
                // of the page still loads.
                Helper.LoadPageButtons();
            } catch (ArgumentOutOfRangeException) {
            }

            // These three editions get the description without DescMethods1.
            if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition
                   || MainWindow.ProductName == Properties.Resources.FileEraseEdition
                   || MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition) {
                DescTB.Text = PageStrings.DescMethods + PageStrings.DescMethods2;
            } else {
                DescTB.Text = PageStrings.DescMethods + PageStrings.DescMethods1 + PageStrings.DescMethods2;
            }

            // In silent mode the back button is hidden and analyze-only is cleared, so the run
            // goes on to a real erase.
            if (CommandLineArgs.StartInSilentMode) {
                try {
                    (Helper.FindElement("BackButton", MainWindow.main) as Button).Visibility = Visibility.Hidden;
                    chkAnalyzeOnly.IsChecked = false;
                } catch (ArgumentOutOfRangeException) {
                }
            }

            // Selects SettingsClass.StdMethod again on each load, replacing any choice made since
            // the constructor.
            foreach (Constants.TMethod item in SetCurrentMethod.Items)
                if (item.Method == SettingsClass.StdMethod) {
                    SetCurrentMethod.SelectedItem = item;
                }

            // In PE and in these three editions, the shutdown checkbox gets the ShutDownNoSave
            // label.
            if (FunctionCore.Helper.AmIPE()
                || MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition
                || MainWindow.ProductName == Properties.Resources.DiskEraseEdition
                || MainWindow.ProductName == Properties.Resources.FileEraseEdition) {
                chkOptions.Content = PageStrings.ShutDownNoSave;
            }

            // RunWorkerAsync throws while the worker is busy. If a count from an earlier load is
            // still running, no new count starts.
            if (!backgroundWorkerShowInformation.IsBusy) {
                backgroundWorkerShowInformation.RunWorkerAsync();
            }

            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // The Next button stays disabled for five seconds after loading.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();

            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e) {
            try {
                (Helper.FindElement("NextButton", MainWindow.main) as Button).IsEnabled = true;
                dispatcherTimer.Stop();
            } catch {
            }

            // Runs on every tick, whether or not the button lookup succeeded.
            Helper.FlushMouseMessages();
        }

        /// <summary>
        /// Runs on a worker thread. Any exception from showInformations is swallowed, which leaves
        /// the text blocks as they were and starts no estimate.
        /// </summary>
        private void backgroundWorkerShowInformation_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            try {
                showInformations();
            } catch {
            }
        }

        /// <summary>
        /// Runs off the UI thread, so every control change is queued through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private void showInformations() {
            // Each load counts the targets anew.
            ToDeleteAmountInByte = 0;
            // Loaded first because isOnSSD and the estimate worker, which is started at the end of
            // this method, both read partitions.
            partitions = PartitionModel.partitionCollection(false, !Function.Properties.Settings.Default.ShowUnpartitionedAreas, false, false);

            // For a total erase, only the first marked task's drives are summed. Drives with an
            // unknown bus, LocalInternalNtfs drives and network drives are skipped, which matches
            // the exclusion the estimate worker applies to mount points.
            if (Function.Properties.Settings.Default.TotalErase) {
                decimal gesamt;
                gesamt = 0;
                foreach (var item in TasksToExecute.MarkedForExecution[0].PredefinedAndUserTargetObjects) {
                    if (item.ObjectType == XmlFileSystemObjectType.Drive
                        && item.BusType != XmlBusType.Unknown
                        && item.DiskType != XmlDiskType.LocalInternalNtfs
                        && item.DiskType != XmlDiskType.Network) {
                        gesamt += item.Size;
                    }
                }
                ToDeleteAmountInByte += (long)gesamt;
                // Math.Ceiling rounds the shown size up to a whole GB, so a fraction such as 0.2
                // GB shows as 1 GB.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => { ToDeleteTB.Text = Function.Strings.TotalEraseTaskName + " (" + Math.Ceiling(Helper.ConvertSize((double)gesamt, "GB")) + " GB)"; }));

                // All returns true for an empty list too, so a task without target objects also
                // hides the method list.
                if (TasksToExecute.MarkedForExecution[0].PredefinedAndUserTargetObjects.All(o => o.DiskType == XmlDiskType.Ssd)) {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => {
                        SetCurrentMethod.Visibility = Visibility.Collapsed;
                        SolidEraseTB.Visibility = Visibility.Visible;
                        SolidEraseBorder.Visibility = Visibility.Visible;
                    }));
                }
            } else {
                // In the other case, ShowObjectsToDelete adds the sizes, sets IsSSD and queues its
                // own UI changes.
                string toDelete = ShowObjectsToDelete();
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => { ToDeleteTB.Text = toDelete + " " + PageStrings.ToDeleteChosen; }));
            }

            // This is queued after the earlier updates at the same priority. By then
            // ToDeleteAmountInByte is complete, so the estimate starts from the final total.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => {
                MethodTB.Text = PageStrings.Chosenmethod + SelectedTMethod.Cycles + ":";
                estTimeTB.Text = PageStrings.CalculatingEstimatedTime;
                // Only digits are kept. For example, a Cycles text of "3x" gives "3".
                cycles = new string(SelectedTMethod.Cycles.Where(c => char.IsDigit(c)).ToArray());
                if (!backgroundWorkerCalculateTime.IsBusy) {
                    backgroundWorkerCalculateTime.RunWorkerAsync();
                } else {
                    // While an estimate is still running, only cancellation is requested, and this
                    // call starts no new run.
                    backgroundWorkerCalculateTime.CancelAsync();
                }
            }));
        }

        /// <summary>
        /// Collects the mount points of eligible partitions and takes a milliseconds-per-gigabyte
        /// figure from the first one that can be measured. It then scales that figure by the size
        /// and the pass count.
        /// </summary>
        private void backgroundWorkerCalculateTime_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            List<string> mountpoints = new List<string>();
            if (partitions != null)
                foreach (XmlFileSystemObject file in partitions) {
                    if (file.BusType == XmlBusType.Unknown || file.DiskType == XmlDiskType.LocalInternalNtfs || file.DiskType == XmlDiskType.Network) {
                        continue;
                    }
                    // Only partitions with a non-empty mnemonic name give a path where a test file
                    // can be placed.
                    if (file.ObjectType == XmlFileSystemObjectType.Partition && file.ObjectMnemonicName != string.Empty) {
                        mountpoints.Add(file.ObjectMnemonicName);
                    }
                }

            string readableTime;
            // Only a large job is measured. For example, 400,000,000 bytes times 3 passes is
            // 1,200,000,000, which is above the limit and gets measured. 300,000,000 bytes times 3
            // passes is 900,000,000 and gets the fixed "less than five minutes" text.
            if (ToDeleteAmountInByte * int.Parse(cycles) > 1000000000) {
                // GetTempFileName creates an empty file and returns its path, and the file is
                // deleted right away.
                System.IO.File.Delete(System.IO.Path.GetTempFileName());
                long val = -1;
                // A result of -1 means the measurement failed at that mount point. The loop stops
                // at the first mount point that gives any other value.
                foreach (string item in mountpoints) {
                    val = ServiceInterface.GetMillisecondsForGigabyteDeletion(System.IO.Path.Combine(item, "temp.dat"));
                    if (val != -1) {
                        break;
                    }
                }
                // If no mount point could be measured, a failure text is shown and no estimate is
                // given.
                if (val == -1) {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() => estTimeTB.Text = PageStrings.CalculatingEstimatedTimeFailed));
                    return;
                } else {
                    // For example, 10 GB, 3 passes and 2,000 ms per GB give 60,000 ms. That is one
                    // minute, so the minutes branch shows "1 minutes 0 seconds".
                    TimeSpan time = TimeSpan.FromMilliseconds(Helper.ConvertSize(ToDeleteAmountInByte, "GB") * int.Parse(cycles) * val);
                    // Only the two largest units are shown, picked from the first one that is
                    // non-zero.
                    if (time.Days != 0) {
                        readableTime = time.Days + " " + PageStrings.days + " " + time.Hours + " " + PageStrings.hours + " ";
                    } else if (time.Hours != 0) {
                        readableTime = time.Hours + " " + PageStrings.hours + " " + time.Minutes + " " + PageStrings.minutes + " ";
                    } else if (time.Minutes != 0) {
                        readableTime = time.Minutes + " " + PageStrings.minutes + " " + (time.Seconds) + " " + PageStrings.seconds + " ";
                    } else {
                        // Under a minute, at least one second is shown, even when Seconds is 0.
                        readableTime = ((time.Seconds > 0 ? time.Seconds : 1) + " " + PageStrings.seconds + " ");
                    }

                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() => estTimeTB.Text = PageStrings.estTime + " " + readableTime));
                    return;
                }
            }

            TimeSpan shortDeletion = TimeSpan.FromMinutes(5);
            // Minutes of a five-minute span is 5, so the text reads LessThan followed by "5
            // minutes".
            readableTime = (shortDeletion.Minutes) + " " + PageStrings.minutes;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() => estTimeTB.Text = PageStrings.LessThan + readableTime));
        }

        /// <summary>
        /// Write-only. Assigning a value selects the matching item through SetMethod.
        /// </summary>
        public NativeMethods.ESafeEraseMethode SelectedMethod {
            set => SetMethod(value);
        }

        /// <summary>
        /// A cast of the combo box's selected item, which is null when nothing is selected. The
        /// setter ignores its value.
        /// </summary>
        public Constants.TMethod SelectedTMethod {
            get => (Constants.TMethod)SetCurrentMethod.SelectedItem;
            set {
            }
        }

        /// <summary>
        /// Filled by showInformations and read by the estimate worker, ShowObjectsToDelete and
        /// isOnSSD.
        /// </summary>
        public ObservableCollection<XmlFileSystemObject> partitions { get; private set; }

        /// <summary>
        /// Returns true only when tasks exist, TotalErase is off, SecureMoveTask is not marked, and
        /// no DiskEraseTask holds an object that can only be destroyed offline.
        /// </summary>
        private static bool EnableAnalyzeButton() {
            if (TasksToExecute.Count == 0) {
                return false;
            }

            if (Function.Properties.Settings.Default.TotalErase) {
                return false;
            }

            if (TasksToExecute.MarkedForExecution.Contains(SecureMoveTask.Instance)) {
                // Secure Move can not be analyzed, so return false.
                return false;
            }

            foreach (BaseTask task in TasksToExecute.MarkedForExecution) {
                foreach (XmlFileSystemObject item in task.PredefinedAndUserTargetObjects) {
                    // We can not analyze the DiskErase Task, if it contains Objects that are only erasable on restart (System Objects).
                    if (item.IsOnlyDestructableOffline && task is DiskEraseTask) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true without a dialog when there are no free-space tasks, or when any of them
        /// either lacks a user-selected LocalInternalNtfs drive (as
        /// ContainsUserSelectedObjectOfType reports it) or has other than one user-selected object.
        /// Otherwise it returns the ErrorForm result.
        /// </summary>
        private static bool ShowVistaFreeSpaceWipeWarning() {
            var freeSpaceTasks = TasksToExecute.MarkedForExecution.OfType<FreeSpaceWipingTask>();
            if (!freeSpaceTasks.Any() || freeSpaceTasks.Any(action => (!action.ContainsUserSelectedObjectOfType(XmlFileSystemObjectType.Drive, XmlDiskType.LocalInternalNtfs) ||
                                                                       action.UserSelectedFileSystemObjects.Count != 1))) {
                return true;
            }

            ErrorForm error = new ErrorForm(Strings.FreeSpaceWipingWarningVista);
            return (bool)error.ShowDialog();
        }

        /// <summary>
        /// Only the first DiskEraseTask that has at least one drive leads to a dialog, and its
        /// answer is returned without looking at later tasks. With TotalErase on, or with no
        /// drives, the method returns true.
        /// </summary>
        private static bool ShowEraseDiskWarning() {
            foreach (BaseTask task in TasksToExecute.MarkedForExecution) {
                if (task is DiskEraseTask && !Function.Properties.Settings.Default.TotalErase) {
                    string buffer = "";
                    int i = 0;
                    foreach (XmlFileSystemObject item in task.PredefinedAndUserTargetObjects) {
                        if (item.ObjectType == XmlFileSystemObjectType.Drive) {
                            // Every drive name after the first starts on a new line, so the
                            // message lists one drive per line.
                            if (i >= 1) {
                                buffer += Environment.NewLine + item.ObjectName.Trim();
                            } else {
                                buffer += item.ObjectName.Trim();
                            }

                            i += 1;
                        }
                    }

                    // One drive uses the singular warning text, and several drives use the plural
                    // text.
                    if (i == 1) {
                        var test46 = new Controls.CustomMessageWindow(String.Format(PageStrings.WarningDriveWillBeDeleted, buffer), false, true, false);
                        test46.ShowDialog();
                        return (bool)test46.DialogResult;
                    }

                    if (i > 1) {
                        var test46 = new Controls.CustomMessageWindow(String.Format(PageStrings.WarningDrivesWillBeDeleted, buffer), false, true, false);
                        test46.ShowDialog();
                        return (bool)test46.DialogResult;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks once for each running program. A declined dialog, or one closed without an answer,
        /// returns false at once, and later tasks are not checked.
        /// </summary>
        private static bool ShowRunningProcessWarning() {
            List<string> buffer = new List<string>();
            foreach (BaseTask task in TasksToExecute.MarkedForExecution) {
                bool alreadySeen = false;
                foreach (string item in buffer) {
                    // When the buffer is not empty, a task is skipped if it has no ProcessNames or
                    // shares a process name that was already confirmed.
                    if (task.ProcessNames == null || task.ProcessNames.Contains(item)) {
                        alreadySeen = true;
                        break;
                    }
                }

                if (alreadySeen) {
                    continue;
                }

                if (FunctionCore.Helper.ProcessesFound(task.ProcessNames)) {
                    var test32 = new Controls.CustomMessageWindow(String.Format(Function.Strings.ProcessIsRunningWarning, task.ProgramName), false, true, false);
                    test32.ShowDialog();
                    if (test32.DialogResult == null || !(bool)test32.DialogResult) {
                        return false;
                    }

                    // Confirmed names are kept so that later tasks using the same process are not
                    // asked about again.
                    buffer.AddRange(task.ProcessNames);
                }
            }

            return true;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the disk warning comes first, then the process
        /// warning, then the free-space warning. A later warning is shown only if the earlier one
        /// was confirmed.
        /// </summary>
        public static bool ShowWarnings() {
            return ShowEraseDiskWarning()
                   && ShowRunningProcessWarning()
                   && ShowVistaFreeSpaceWipeWarning();
        }

        /// <summary>
        /// Walks the marked tasks and adds each task's bytes to ToDeleteAmountInByte. The
        /// information text comes only from the last disk, free-space or file task, while every
        /// other task only raises filecount.
        /// </summary>
        private string ShowObjectsToDelete() {
            string information = string.Empty;
            decimal gesamt;
            gesamt = 0;
            int filecount = 0;
            IsSSD = false;
            string unit;
            foreach (BaseTask task in TasksToExecute.MarkedForExecution) {
                gesamt = 0;
                if (task is DiskEraseTask) {
                    var buffer1 = new List<XmlFileSystemObject>();
                    var buffer2 = new List<XmlFileSystemObject>();
                    foreach (XmlFileSystemObject item in task.PredefinedAndUserTargetObjects) {
                        if (item.ObjectType == XmlFileSystemObjectType.Drive) {
                            // A drive that comes after partitions of the same disk takes back
                            // their sizes, because the drive's size already includes them. For
                            // example, a 100 GB partition and then its 500 GB drive give 100 − 100
                            // + 500 = 500.
                            if (buffer2.Count != 0) {
                                foreach (XmlFileSystemObject item2 in buffer2) {
                                    if ((item2.DiskId == item.DiskId) && task.PredefinedAndUserTargetObjects.Contains(item2)) {
                                        gesamt -= item2.Size;
                                    }
                                }
                            }

                            gesamt += item.Size;
                            buffer1.Add(item);
                        }

                        if (item.ObjectType == XmlFileSystemObjectType.Partition) {
                            if (buffer1.Count != 0) {
                                // A partition is added only when no drive with the same DiskId
                                // was seen, since that drive's size holds it; with no drive seen
                                // yet, the partition is counted directly below.
                                if (!buffer1.Any(item2 => item2.DiskId == item.DiskId)) {
                                    gesamt += item.Size;
                                    buffer2.Add(item);
                                }

                                continue;
                            } else {
                                gesamt += item.Size;
                                buffer2.Add(item);
                            }
                        }
                    }

                    ToDeleteAmountInByte += (long)gesamt;

                    // The (int) cast truncates the decimal quotient, which picks the largest unit
                    // with at least one whole step. For example, 5,000,000 bytes is 0 in GB but 4
                    // in MiB steps, so it shows in MB.
                    if ((int)(gesamt / 1024 / 1024 / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "GB")) + " GB");
                    } else if ((int)(gesamt / 1024 / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "MB")) + " MB");
                    } else if ((int)(gesamt / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "KB")) + " KB");
                    } else {
                        information = ((int)Math.Ceiling(gesamt) + " B");
                    }

                    IsSSD = task.PredefinedAndUserTargetObjects.All(o => o.DiskType == XmlDiskType.Ssd);
                } else if (task is FreeSpaceWipingTask) {
                    // Adds the free space of each drive whose DriveInfo.Name, such as "C:\",
                    // equals the target's mnemonic name exactly.
                    foreach (XmlFileSystemObject file in task.PredefinedAndUserTargetObjects) {
                        foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives()) {
                            if (drive.Name == file.ObjectMnemonicName) {
                                gesamt += drive.TotalFreeSpace;
                            }
                        }
                    }

                    ToDeleteAmountInByte += (long)gesamt;
                    if ((int)(gesamt / 1024 / 1024 / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "GB")) + " GB " + PageStrings.Kachel_Del_free_space_Header);
                    } else if ((int)(gesamt / 1024 / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "MB")) + " MB " + PageStrings.Kachel_Del_free_space_Header);
                    } else if ((int)(gesamt / 1024) != 0) {
                        information = (Math.Ceiling(Helper.ConvertSize((double)gesamt, "KB")) + " KB " + PageStrings.Kachel_Del_free_space_Header);
                    } else {
                        information = ((int)Math.Ceiling(gesamt) + " B " + PageStrings.Kachel_Del_free_space_Header);
                    }

                    IsSSD = task.PredefinedAndUserTargetObjects.All(o => o.DiskType == XmlDiskType.Ssd);
                } else if (task is DeleteFilesFoldersTask) {
                    double gesamt2 = 0;

                    foreach (XmlFileSystemObject file in task.PredefinedAndUserTargetObjects) {
                        gesamt2 += file.Size;
                    }

                    if ((int)(gesamt2 / 1024 / 1024 / 1024) != 0) {
                        unit = ((int)Math.Ceiling(Helper.ConvertSize(gesamt2, "GB")) + " GB");
                    } else if ((int)(gesamt2 / 1024 / 1024) != 0) {
                        unit = ((int)Math.Ceiling(Helper.ConvertSize(gesamt2, "MB")) + " MB");
                    } else if ((int)(gesamt2 / 1024) != 0) {
                        unit = ((int)Math.Ceiling(Helper.ConvertSize(gesamt2, "KB")) + " KB");
                    } else {
                        unit = ((int)Math.Ceiling(gesamt2) + " B");
                    }

                    ToDeleteAmountInByte += (long)gesamt2;
                    // Shows the object count and the summed size. IsSSD becomes true only when
                    // every non-registry object is on an SSD, and it is false when there are none.
                    information = task.PredefinedAndUserTargetObjects.Count + " " + PageStrings.FilesFolders + " (" + unit + ")";

                    List<bool> list1 = new List<bool>();
                    foreach (var file in task.PredefinedAndUserTargetObjects) {
                        if (file.ObjectType != XmlFileSystemObjectType.Registry) {
                            list1.Add(isOnSSD(file.ObjectPath));

                        }
                    }
                    if (list1.Count == 0) {
                        IsSSD = false;
                    } else
                        IsSSD = list1.All(o => o);

                } else if (task.Parent is DeleteInternetFilesTask || task.Parent is DeleteWindowsAndAppFilesTask) {
                    filecount++;
                    List<bool> list1 = new List<bool>();
                    if (task is DeleteRecyclerTask) {
                        // For the recycler, sizes are read from disk: file lengths for files, and
                        // directory sizes for other entries.
                        string[] dirInfo = ManagedMethods.ListTrashFiles(false);
                        if (dirInfo.Length != 0) {
                            foreach (string file in dirInfo) {
                                if (System.IO.File.Exists(file)) {
                                    ToDeleteAmountInByte += new System.IO.FileInfo(file).Length;
                                    list1.Add(isOnSSD(file));
                                } else {
                                    ToDeleteAmountInByte += FunctionCore.Helper.GetDirectorySize(file, false);
                                    list1.Add(isOnSSD(file));
                                }
                            }
                        }
                    } else {
                        foreach (var item in task.PredefinedAndUserTargetObjects) {
                            // When all objects are on the same disk, a path is checked only until
                            // one entry is recorded, because one sample is enough.
                            if (!task.AllDeletableObjectsContainedOnSameDisk || list1.Count == 0) {
                                if (item.ObjectType != XmlFileSystemObjectType.Registry) {
                                    list1.Add(isOnSSD(item.ObjectPath));
                                }
                            }

                            ToDeleteAmountInByte += (long)item.Size;
                        }
                    }

                    // When no path was checked, IsSSD depends on whether some partition is both an
                    // SSD and the system drive.
                    if (list1.Count == 0) {
                        foreach (var pit in partitions) {
                            if (pit.DiskType == XmlDiskType.Ssd && pit.IsSystemDrive) {
                                IsSSD = true;
                                break;
                            } else {
                                IsSSD = false;
                                continue;
                            }
                        }
                    } else
                        IsSSD = list1.All(o => o);
                } else {
                    // Other tasks add no bytes. They use the same one-sample SSD check and are
                    // counted as actions.
                    filecount++;
                    List<bool> list1 = new List<bool>();
                    foreach (XmlFileSystemObject item in task.PredefinedAndUserTargetObjects) {
                        if (task.AllDeletableObjectsContainedOnSameDisk) {
                            if (list1.Count != 0) {
                                break;
                            }
                        }

                        if (item.ObjectType != XmlFileSystemObjectType.Registry) {
                            list1.Add(isOnSSD(item.ObjectPath));
                        }
                    }

                    if (list1.Count == 0) {
                        IsSSD = false;
                    } else
                        IsSSD = list1.All(o => o);
                }
            }
            
            // ToDeleteAmountInByte is a long, so these divisions are integer divisions. The unit
            // is chosen from the grand total of all tasks.
            if ((int)(ToDeleteAmountInByte / 1024 / 1024 / 1024) != 0) {
                unit = ("(" + (int)Math.Ceiling(Helper.ConvertSize(ToDeleteAmountInByte, "GB")) + " GB)");
            } else if ((int)(ToDeleteAmountInByte / 1024 / 1024) != 0) {
                unit = ("(" + (int)Math.Ceiling(Helper.ConvertSize(ToDeleteAmountInByte, "MB")) + " MB)");
            } else if ((int)(ToDeleteAmountInByte / 1024) != 0) {
                unit = ("(" + (int)Math.Ceiling(Helper.ConvertSize(ToDeleteAmountInByte, "KB")) + " KB)");
            } else {
                unit = ("(" + (int)Math.Ceiling((decimal)ToDeleteAmountInByte) + " B)");
            }
            // Used only when no disk, free-space or file task set the text. The action count is
            // then joined with Action or Actions formatted with the total, and the second branch
            // covers two or more actions.
            if ((information == string.Empty) && (filecount == 1)) {
                information = filecount + (string.Format(" " + PageStrings.Action, unit));
            } else if ((information == string.Empty) && (filecount >= 1)) {
                information = filecount + (string.Format(" " + PageStrings.Actions, unit));
            }

            // With nothing to describe, the size line is hidden.
            if (information == string.Empty) {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => { ToDeleteTB.Visibility = Visibility.Collapsed; }));
            }

            // On an SSD target the list is hidden and index 1, which is Gutmann in
            // InitMethodList's order, is selected behind it.
            if (IsSSD) {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() => {
                    SetCurrentMethod.Visibility = Visibility.Collapsed;
                    SetCurrentMethod.SelectedIndex = 1;
                    SolidEraseTB.Visibility = Visibility.Visible;
                    SolidEraseBorder.Visibility = Visibility.Visible;
                }));
            }

            return information;
        }

        /// <summary>
        /// Matches by the first three characters of the partition name, such as a drive root,
        /// appearing anywhere in the path. A name shorter than three characters throws, and the
        /// catch goes on with the other partitions.
        /// </summary>
        private bool isOnSSD(string filePath) {
            foreach (XmlFileSystemObject part in partitions) {
                try {
                    if (filePath.Contains(part.ObjectName.Substring(0, 3)) && part.DiskType == XmlDiskType.Ssd) {
                        return true;
                    }
                } catch {
                }
            }
            return false;
        }

        /// <summary>
        /// Analyze-only goes straight to LastPage and skips the warnings. A real run goes there
        /// only after every warning is confirmed.
        /// </summary>
        public void DelNowButton_Click() {
            if (chkAnalyzeOnly.IsChecked.Value) {
                MainWindow.main._mainFrame.Navigate(new LastPage());
            } else if (ShowWarnings()) {
                // If a journal entry named like ScanPage is in the back stack, the report is
                // neither kept nor saved automatically, so the cached report file is deleted
                // before leaving.
                if (MainWindow.main._mainFrame.BackStack != null && MainWindow.main._mainFrame.BackStack.OfType<System.Windows.Navigation.JournalEntry>().Any(o => o.Name.Contains("ScanPage")) && !ScanPage.keepReport 
                    && !Function.Properties.Settings.Default.AutomaticSaveReports) {
                    System.IO.File.Delete(((Function.Properties.Settings.Default.ReportsFolder + "\\" + Analyser.cachedReport.FileNameOfReport).ToString()));
                }
                MainWindow.main._mainFrame.Navigate(new LastPage());
            }
        }

        /// <summary>
        /// These flags are static fields on LastPage, so they take effect on the LastPage that is
        /// created next.
        /// </summary>
        private void chkAnalyzeOnly_Checked(object sender, RoutedEventArgs e) { LastPage.AnalyseOnly = true; }
        private void chkAnalyzeOnly_Unchecked(object sender, RoutedEventArgs e) { LastPage.AnalyseOnly = false; }

        public void RefreshButton_Click(object sender, RoutedEventArgs e) => this.Refresh();

        /// <summary>
        /// Repeats the final steps of showInformations for the new selection. While an estimate is
        /// running, only cancellation is requested.
        /// </summary>
        private void MethodChooser_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            MethodTB.Text = PageStrings.Chosenmethod + SelectedTMethod.Cycles + ":";
            cycles = new string(SelectedTMethod.Cycles.Where(c => char.IsDigit(c)).ToArray());
            estTimeTB.Text = PageStrings.CalculatingEstimatedTime;
            if (!backgroundWorkerCalculateTime.IsBusy) {
                backgroundWorkerCalculateTime.RunWorkerAsync();
            } else {
                backgroundWorkerCalculateTime.CancelAsync();
            }
        }

        private void chkOptions_Checked(object sender, RoutedEventArgs e)
            => LastPage._automaticlShutdownAfterExecution = true;

        private void chkOptions_Unchecked(object sender, RoutedEventArgs e)
            => LastPage._automaticlShutdownAfterExecution = false;

        private void ShowDeletionList_Click(object sender, RoutedEventArgs e) {
            // The wait cursor is set before the modal window opens and is not reset in this
            // method.
            Mouse.OverrideCursor = Cursors.Wait;
            var test77 = new Controls.MarkedForDeletionWindow();
            test77.ShowDialog();
        }
    }
}
