/*
 * Shows the start page for an erase run, with the chosen erase method, the target size and an
 * estimated run time, and enables the Next button five seconds after loading. Page_Loaded reads
 * the erase method from settings, pulls the cycle count out of its description and starts a
 * BackgroundWorker. The worker sums the target sizes into ToDeleteAmountInByte and times a
 * one-gigabyte deletion on a mounted volume. It posts every text change back to the UI thread
 * through the Dispatcher. The checkbox handlers set LastPage's static shutdown flag, and Stop asks
 * before shutting Windows PE down.
 */
using System.IO;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using QUALERIO.Controls;
using QUALERIO.Function;
using QUALERIO.Pages;
using FunctionCore;
using System.Collections.Generic;

namespace QUALERIO.Pages
{
    public partial class PEStartPage : Page
    {
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        public long ToDeleteAmountInByte;
        private readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private string cycles;
        public static int HelpTopicId
        {
            get { return 0; }
            set { }
        }

        public PEStartPage()
        {
            InitializeComponent();
            // Required so that the CancelAsync call in Page_Loaded does not throw
            // InvalidOperationException when the worker is already running.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            ToDeleteAmountInByte = 0;
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only ArgumentOutOfRangeException from this panel setup is swallowed, and the
                // rest of the load still runs; any other exception propagates.
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.PEPage);
                Helper.LoadPageButtons();
                (Helper.FindElement("BackButton", MainWindow.main) as Button).Visibility = System.Windows.Visibility.Hidden;
                (Helper.FindElement("AbortButton", MainWindow.main) as Button).Visibility = System.Windows.Visibility.Visible;
            }
            catch (ArgumentOutOfRangeException)
            {}
            // Enum.Parse throws if the stored setting is not a member name of ESafeEraseMethode.
            NativeMethods.ESafeEraseMethode method = (NativeMethods.ESafeEraseMethode)Enum.Parse(typeof(NativeMethods.ESafeEraseMethode), Function.Properties.Settings.Default.MethodForPE);
            MethodTB.Text = PageStrings.Chosenmethod + new Constants.TMethod(method).Cycles + ":";
            // Keeps only the digit characters of the method's Cycles text, so "7 passes" gives
            // "7"; DoWork later passes this string to int.Parse.
            cycles = new string(new Constants.TMethod(method).Cycles.Where(char.IsDigit).ToArray());
            estTimeTB.Text = PageStrings.CalculatingEstimatedTime;
            Helper.FlushMouseMessages();
            // When the page is loaded again while a run is still going, cancellation is requested
            // instead of starting a second run.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                backgroundWorker.CancelAsync();
            }
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Next stays disabled for five seconds, and the single tick handler then enables it.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                (Helper.FindElement("NextButton", MainWindow.main) as Button).IsEnabled = true;
                // Stop is reached only if the button was found, so a failed lookup leaves the
                // timer running and the lookup is retried every five seconds.
                dispatcherTimer.Stop();
            }
            catch
            {}
            Helper.FlushMouseMessages();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            decimal dataVolume = 0;
            List<String> volumePaths = new List<String>();
            // Collects the mount names of local, non-optical, non-floppy volumes that have a name,
            // to serve as write-speed test locations.
            foreach (XmlFileSystemObject fsObject in PartitionModel.partitionCollection(false, !Function.Properties.Settings.Default.ShowUnpartitionedAreas, false, false))
            {
                if (fsObject.ObjectType == XmlFileSystemObjectType.TVolume) //normal volume mounted
                {
                    if (fsObject.BusType != XmlBusType.TVirtualBus && fsObject.DiskType != XmlDiskType.TOpticalDisk && fsObject.DiskType != XmlDiskType.TFloppyDisk)
                        if (fsObject.ObjectMnemonicName != String.Empty)
                            volumePaths.Add(fsObject.ObjectMnemonicName); //retrieve path for one mounted volume. Will later be used to determine write speed, which is the basis for estimated calculation of task execution
                }
            }
            // Only the first marked task is counted; the same bus and disk filter keeps virtual,
            // optical and floppy targets out of the total.
            foreach (XmlFileSystemObject filesystemobject in TasksToExecute.MarkedForExecution[0].PredefinedAndUserTargetObjects)
            {
                if (filesystemobject.BusType != XmlBusType.TVirtualBus && filesystemobject.DiskType != XmlDiskType.TOpticalDisk && filesystemobject.DiskType != XmlDiskType.TFloppyDisk)
                {
                    dataVolume += (decimal)filesystemobject.Size;
                }
            }
            // The total is assigned, so a second run on the same page instance counts the
            // targets once.
            ToDeleteAmountInByte = (long)dataVolume;
            if (QUALERIO.Function.Properties.Settings.Default.TotalErase == true)
            {
                // DoWork runs off the UI thread, so TextBlock updates must be posted to the page's
                // Dispatcher.
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
                ToDeleteTB.Text =  QUALERIO.Function.Strings.TotalEraseTaskName +" (" + Math.Ceiling((double)Helper.ConvertSize((double)dataVolume, "GB")) + " GB)"; }));
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
                ToDeleteTB.Text = TasksToExecute.MarkedForExecution[0].Name + " (" + Math.Ceiling((double)Helper.ConvertSize((double)dataVolume, "GB")) + " GB)";}));
            }
            // Bytes times cycles decides whether to measure; for example 400,000,000 bytes at 3
            // cycles is 1.2e9, which exceeds the limit and triggers a timed test.
            if (ToDeleteAmountInByte * int.Parse(cycles) > 1000000000)
            {
                File.Delete(Path.GetTempFileName());
                long timeForGigabyte = -1;
                foreach(string volumePath in volumePaths)
                {
                    // The volumes are tried in order until one returns a time other than -1; one
                    // measurement is used for the whole estimate.
                    timeForGigabyte = ServiceInterface.GetMillisecondsForGigabyteDeletion(Path.Combine(volumePath, @"temp.dat")); //test gigabyte deletion with all available volumes, for speed
                    if (timeForGigabyte != -1)//if it works for one volume, we can us it, since we only want one number for time estimation
                        break;
                }
                if (timeForGigabyte == -1)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
                        estTimeTB.Text = PageStrings.CalculatingEstimatedTimeFailed;
                        })); //no disk could be accessed, thus we cannot determine write speed, which is the basis for estimation
                    // With no measurement the method returns here, so the estimate text stays at
                    // the failure message.
                    return;
                }
                //timeForTask = 1 GB * number of overwriting cycles * time the computer takes for placing 1 GB on this disk
                TimeSpan t = TimeSpan.FromMilliseconds(Helper.ConvertSize((double)ToDeleteAmountInByte, "GB") * int.Parse(cycles) * timeForGigabyte);
                string strTime;
                // Only the two largest units are shown, starting from the first nonzero one; 2
                // minutes 0 seconds is shown as minutes and seconds.
                if (t.Days != 0)
                {
                    strTime = t.Days + " " + PageStrings.days + " " + t.Hours + " " + PageStrings.hours + " ";
                }
                else if (t.Hours != 0)
                {
                    strTime = t.Hours + " " + PageStrings.hours + " " + t.Minutes + " " + PageStrings.minutes + " ";
                }
                else if (t.Minutes != 0)
                {
                    strTime = t.Minutes + " " + PageStrings.minutes + " " + t.Seconds + " " + PageStrings.seconds + " ";
                }
                else
                {
                    // A run shorter than one second is shown as 1 second, never 0.
                    strTime = (t.Seconds > 0 ? t.Seconds : 1) + " " + PageStrings.seconds + " ";
                }
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => 
                {
                    estTimeTB.Text = PageStrings.estTime + " " + strTime;
                })); //update GUI
            }
            else
            {
                // Below the limit no test is run; t.Minutes is 5, so the text is the "less than"
                // prefix followed by 5 minutes.
                TimeSpan t = TimeSpan.FromMinutes(5);
                string strTime = t.Minutes + " " + PageStrings.minutes;
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    estTimeTB.Text = PageStrings.LessThan + strTime;
                })); //update GUI
            }
        }

        public void DelNowButton_Click()
        {
            // Replaces this page in the main frame with a new LastPage.
            MainWindow.main._mainFrame.Navigate(new LastPage());
        }

        private void chkOptions_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The flag is static, so the choice also applies to the LastPage instance that
            // DelNowButton_Click creates.
            LastPage._automaticlShutdownAfterExecution = true;
        }

        private void chkOptions_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            LastPage._automaticlShutdownAfterExecution = false;
        }
        /// <returns>false if the user cancel</returns>
        public static bool Stop()
        {
            // A DialogResult of false or null (dialog closed) returns false and shuts nothing
            // down.
            var shutDownMessageBox = new CustomMessageWindow(string.Format(PageStrings.ShutDownNowQuestion, MainWindow.ProductName), false, true, false);
            shutDownMessageBox.ShowDialog();
            if (shutDownMessageBox.DialogResult == true)
            {
                // Runs the Windows PE utility's shutdown command and waits for it to exit before
                // closing the main window; if Process.Start returns null, the wait is skipped.
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(@"wpeutil.exe", "shutdown");
                process?.WaitForExit();
                MainWindow.main.Close();
            }
            else return false;
            return true;
        }
    }
}
