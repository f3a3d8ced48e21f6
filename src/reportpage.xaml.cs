/*
 * Shows the saved reports in a grid, newest first, and lets the user open, delete or import them.
 * A BackgroundWorker fills ReportDataGridViewModel off the UI thread, which works because the
 * model's collection is synchronized with a lock the grid also uses. A second worker deletes the
 * selected reports and removes their rows. While either worker runs, the page hides Finish,
 * disables its buttons and grid, and posts "n of m" progress text through the Dispatcher. DataToUI
 * restores the controls and is reached from each worker's completion handler, from Stop, and from
 * a cancelled import.
 */
using FunctionCore;
using Microsoft.Win32;
using QUALERIO.Controls;
using QUALERIO.Function;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Xml;
using QUALERIO.NavigationAction;
using QUALERIO.QUALERIOReport;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static FunctionCore.Helper;
using static QUALERIO.Helper;
using static FunctionCore.ServiceInterface;
using static QUALERIO.Function.Xml.XmlReportLite;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace QUALERIO
{
    /// <summary>
    ///     Interaction logic for reportpage.xaml
    /// </summary>
    public partial class ReportPage : Page
    {
        /// <summary>
        /// View model filled by the loading worker and emptied by the delete worker; it is also the
        /// page's DataContext, so the grid binds to its Reports collection.
        /// </summary>
        private readonly ReportDataGridViewModel model;
        /// <summary>
        /// Loading worker; Stop and cancelBGWorker request its cancellation, which DoWork checks
        /// before adding each row.
        /// </summary>
        public System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
        public System.ComponentModel.BackgroundWorker bgWorkerDeleteReports = new System.ComponentModel.BackgroundWorker();


        /// <summary>
        /// The getter always returns the fixed value 9 and the setter discards whatever is
        /// assigned.
        /// </summary>
        public static int HelpTopicId
        {
            get
            {
                return 9;
            }
            set
            {
            }
        }

        public ReportPage()
        {
            // The wait cursor set here stays until Page_Loaded flushes pending mouse messages and
            // resets it to the arrow.
            Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();

           
            /// CONFIGURE THE BG WORKER (LOADING REPORS)

            backgroundWorker.WorkerReportsProgress = true;
            // Cancellation has to be enabled, because BackgroundWorker.CancelAsync throws
            // InvalidOperationException when WorkerSupportsCancellation is false.
            backgroundWorker.WorkerSupportsCancellation = true;
            // Handlers are attached before RunWorkerAsync so the completion handler cannot be
            // missed.
            backgroundWorker.DoWork += backgroundWorker1_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;

            /// CONFIGURE THE BG WORKER (DELETING REPORS)
            bgWorkerDeleteReports.WorkerReportsProgress = true;
            bgWorkerDeleteReports.WorkerSupportsCancellation = true;
            bgWorkerDeleteReports.DoWork += bgWorkerDeleteReports_DoWork;
            bgWorkerDeleteReports.RunWorkerCompleted += bgWorkerDeleteReports_RunWorkerCompleted;

            //if job is still running in background, we won't reload
            if (backgroundWorker.IsBusy)
            {
                return;
            }

            // The model must exist before the worker starts, since DoWork adds rows to it straight
            // away.
            model = new ReportDataGridViewModel();
            DataContext = model;


            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync(); //BG Worker starten   
            }

            // Buttons and grid stay disabled until the load finishes and DataToUI re-enables them.
            CustomProgress.customProgress.Visibility = Visibility.Visible;
            Progressparent.Visibility = Visibility.Visible;
            OpenReportButton.IsEnabled = false;
            DelReportButton.IsEnabled = false;
            ImportReportButton.IsEnabled = false;
            reportDG.IsEnabled = false;
        }

        /// <summary>
        /// The try covers only the panel, title and button setup; an ArgumentOutOfRangeException
        /// there is ignored so the cursor reset below still runs.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowTopPanel();
                SetTitleTB(QUALERIO.Pages.PageStrings.Reports);
                LoadPageButtons();

                (FindElement("FinishButton", MainWindow.main) as Button).Visibility = Visibility.Visible;
                (FindElement("AbortButton", MainWindow.main) as Button).Visibility = Visibility.Collapsed;

            }
            catch (ArgumentOutOfRangeException)
            {

            }

            FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Asks for confirmation and then hands the selected rows to the delete worker. Only an
        /// explicit false dialog result cancels; a null result goes on to the deletion.
        /// </summary>
        private void DeleteSelectedReports()
        {
            CustomMessageWindow customMessageWindow = new CustomMessageWindow(Strings.AreYouSureQuestion, false, true, false);
            customMessageWindow.ShowDialog();
            if (customMessageWindow.DialogResult == false)
            {
                return;
            }


            if (!bgWorkerDeleteReports.IsBusy)
            {
                // The grid's SelectedItems list is passed as the argument; DoWork copies the
                // reports out of it before it deletes anything.
                bgWorkerDeleteReports.RunWorkerAsync(reportDG.SelectedItems); //BG Worker starten   

                // During deletion the main window shows Abort instead of Finish; DataToUI swaps
                // them back when the worker ends.
                CustomProgress.customProgress.Visibility = Visibility.Visible;
                Progressparent.Visibility = Visibility.Visible;
                OpenReportButton.IsEnabled = false;
                DelReportButton.IsEnabled = false;
                reportDG.IsEnabled = false;

                (FindElement("FinishButton", MainWindow.main) as Button).Visibility = Visibility.Collapsed;
                (FindElement("AbortButton", MainWindow.main) as Button).Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Opens a separate ReportWindow for each selected row, built from that report's file name.
        /// </summary>
        private void ShowReport()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            foreach (ReportDataGridViewModel.ReportDataGridViewRow row in reportDG.SelectedItems)
            {
                ReportWindow report = new ReportWindow(row.Report.FileName);
                report.Show();
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Single-row variant used by the double-click handler in DataGridRow_PreviewMouseDown.
        /// </summary>
        private void ShowReport(ReportDataGridViewModel.ReportDataGridViewRow row)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ReportWindow report = new ReportWindow(row.Report.FileName);
            report.Show();
            Mouse.OverrideCursor = Cursors.Arrow;

        }

        private void OpenReportButton_Click(object sender, EventArgs e)
        {
            ShowReport();
        }


        #region Bgworker Loading Reports

        /// <summary>
        /// Runs on a thread-pool thread, so every change to page controls is queued through
        /// Dispatcher.BeginInvoke instead of being made directly.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                          new Action(() =>
                                          {
                                              Cursor = Cursors.Arrow;
                                          }
                                              ));


            int counter = 1;
            List<XmlReportLite> reports = GetAllReports();

            // Comparing b to a sorts in descending order, so a report created later comes ahead of
            // an earlier one.
            reports.Sort((a, b) => b.CreationDate.CompareTo(a.CreationDate));

            foreach (XmlReportLite report in reports)
            {
                // The check runs before each row. A cancelled run sets e.Cancel, so the completion
                // handler skips DataToUI; Stop calls DataToUI itself for that reason.
                if (backgroundWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                // AddRow takes the shared lock, and the grid shows each row as soon as it is
                // added.
                model.AddRow(report);

                // The queued update reads its own copy, since the counter goes on.
                int count = counter;
                // With 10 reports, the third pass queues the text "3 of 10", where "of" is the
                // localized PageStrings value.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                new Action(() =>
                                                {
                                                    percentageTB.Text = count + " " + QUALERIO.Pages.PageStrings.of + " " + reports.Count();
                                                }
                                                    ));
                backgroundWorker.ReportProgress(0, report);
                counter++;
            }

            counter = 0;

        }

        /// <summary>
        /// RunWorkerCompleted runs after DoWork returns, whether it finished normally or was
        /// cancelled. Only a run that was not cancelled restores the controls.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                         new Action(() =>
                                         {
                                             DataToUI();
                                         }
                                 ));

        }

        /// <summary>
        /// Hides the progress display, re-enables the grid, enables Open and Delete only if rows
        /// are still selected, and enables Import only when AmIBlueCon returns false. Any exception
        /// is logged, not rethrown, because callers include worker completion handlers and Stop.
        /// </summary>
        private void DataToUI()
        {
            try
            {

                CustomProgress.customProgress.Visibility = Visibility.Collapsed;
                Progressparent.Visibility = Visibility.Collapsed;

                if (reportDG.SelectedItems.Count != 0)
                {
                    OpenReportButton.IsEnabled = true;
                    DelReportButton.IsEnabled = true;
                }

                if (!FunctionCore.Helper.AmIBlueCon())
                {
                    ImportReportButton.IsEnabled = true;
                }

                reportDG.IsEnabled = true;


                (FindElement("FinishButton", MainWindow.main) as Button).Visibility = Visibility.Visible;
                (FindElement("AbortButton", MainWindow.main) as Button).Visibility = Visibility.Collapsed;

            }

            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        #endregion


        #region Bgworker Delete Reports

        /// <summary>
        /// Deletes the given rows' reports one at a time, then removes their rows from the model. A
        /// failure or exception ends the run without setting e.Cancel, so the completion handler
        /// still restores the controls.
        /// </summary>
        private void bgWorkerDeleteReports_DoWork(object sender, DoWorkEventArgs e)
        {

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                          new Action(() =>
                                          {
                                              Cursor = Cursors.Arrow;
                                          }
                                              ));

            // A cancellation requested before the run started stops it before any report is
            // touched.
            if (bgWorkerDeleteReports.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }


            try
            {
                List<XmlReportLite> toDelete = new List<XmlReportLite>();

                // The reports are copied into a private list so the deletion loop and the row
                // removal below both use a fixed set, whatever happens to the grid's selection
                // meanwhile.
                foreach (ReportDataGridViewModel.ReportDataGridViewRow row in (e.Argument as IList))
                {
                    toDelete.Add(row.Report);
                }


                for (int i = 0; i < toDelete.Count; i++)
                {
                    #region Check for Cancelation

                    if (bgWorkerDeleteReports.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    #endregion

                    // Copied per pass so the queued text keeps this pass's number; deleting the
                    // second of five queues "2 of 5".
                    int count = i + 1;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                new Action(() =>
                                                {
                                                    percentageTB.Text = count + " " + QUALERIO.Pages.PageStrings.of + " " + toDelete.Count();
                                                }
                                                    ));

                    // If a deletion fails, the error window is queued, the remaining reports are
                    // not tried, and the row-removal loop below never runs.
                    if (DeleteReports.DeleteReportsList(toDelete[i]) == false)
                    {
                        // The window must be created on the UI thread.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                        {
                            ErrorForm ErrorFormWindow = new ErrorForm(Strings.ReportCouldnotBeDeleted);
                            ErrorFormWindow.Show();
                        }));
                        // Returns without setting e.Cancel, so the completion handler still calls
                        // DataToUI and the page becomes usable again.
                        return;
                    }


                }

                bgWorkerDeleteReports.ReportProgress(0, true);


                // Rows are removed only after every deletion has succeeded. RemoveRow matches rows
                // by reference, which works because these are the same report objects held by the
                // rows.
                foreach (XmlReportLite report1 in toDelete)
                {
                    model.RemoveRow(report1);
                }

            }
            catch (Exception ex)
            {
                // The error window has to be created on the UI thread, so it is queued; because
                // the exception is caught, the worker still completes normally.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                             new Action(() =>
                                             {
                                                 showWarning(ex);
                                             }
                                     ));
            }
        }

        /// <summary>
        /// Puts the exception message after the localized "could not be deleted" text.
        /// </summary>
        private void showWarning(Exception ex)
        {
            ErrorForm ErrorFormWindow = new ErrorForm(Strings.ReportCouldnotBeDeleted + " " + ex.Message);
            ErrorFormWindow.Show();
        }


        /// <summary>
        /// Same rule as the loading worker: a cancelled delete leaves the controls alone, otherwise
        /// DataToUI restores them.
        /// </summary>
        private void bgWorkerDeleteReports_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                          new Action(() =>
                                          {
                                              DataToUI();
                                          }
                                  ));
        }

        //nicht ändern!!
        public void SelectAll()
        {
            // Selecting every row raises SelectionChanged, which enables the Open and Delete
            // buttons.
            Mouse.OverrideCursor = Cursors.Wait;

            reportDG.SelectAll();

            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// The confirmation dialog is modal, but the deletion runs asynchronously, so the arrow
        /// cursor returns as soon as the worker has been started.
        /// </summary>
        public void Delete()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            DeleteSelectedReports();

            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void DelReportButton_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Requests cancellation of both workers and restores the controls at once, since a
        /// cancelled run skips DataToUI in its completion handler. A worker may keep running until
        /// its next CancellationPending check.
        /// </summary>
        public void Stop()
        {
            if (backgroundWorker != null)
            {
                backgroundWorker.CancelAsync();
            }
            if (bgWorkerDeleteReports != null)
            {
                bgWorkerDeleteReports.CancelAsync();
            }

            DataToUI();
        }

        /// <summary>
        /// Only requests cancellation; unlike Stop, it does not restore the controls.
        /// </summary>
        public void cancelBGWorker()
        {
            if (backgroundWorker != null)
            {
                backgroundWorker.CancelAsync();
            }
            if (bgWorkerDeleteReports != null)
            {
                bgWorkerDeleteReports.CancelAsync();
            }
            else
            {
                backgroundWorker.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
                bgWorkerDeleteReports.RunWorkerCompleted += bgWorkerDeleteReports_RunWorkerCompleted;
            }
        }



        #endregion


        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        // Uncheck rows that are not under the Cursor
        private void DataGridRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.DataGrid).SelectedItem = null;
        }


        /// <summary>
        /// Handling the preview event stops the grid's own selection logic. A single left click
        /// toggles the row under the pointer, so rows can be multi-selected without modifier keys,
        /// and right or other buttons are swallowed. On a double click, the first click selects an
        /// unselected row and the second click deselects it again and opens that row's report.
        /// </summary>
        private void DataGridRow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                DataGridRow item = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(DataGridRow)) as DataGridRow;
                if (item != null)
                {
                    item.IsSelected = !item.IsSelected;
                    e.Handled = true;

                }

                // If the click was not on a row, item is null, row becomes null and nothing is
                // opened.
                ReportDataGridViewModel.ReportDataGridViewRow row = item?.Item as ReportDataGridViewModel.ReportDataGridViewRow;
                if (row != null)
                {
                    ShowReport(row);
                }
            }
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DataGridRow item = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(DataGridRow)) as DataGridRow;
                    if (item != null)
                    {
                        item.IsSelected = !item.IsSelected;
                        e.Handled = true;
                    }

                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = true;
                }

            }

        }


        /// <summary>
        /// Walks up from startObject itself, returning the first ancestor that is an instance of
        /// type, or null once the root is passed. Each object visited must be a Visual or Visual3D,
        /// since VisualTreeHelper.GetParent throws for any other kind.
        /// </summary>
        public static DependencyObject GetVisualParentByType(DependencyObject startObject, Type type)
        {
            DependencyObject parent = startObject;
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                    break;

                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent;
        }

        /// <summary>
        /// Keeps Open and Delete enabled exactly when at least one row is selected.
        /// </summary>
        private void ReportDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (reportDG.SelectedItems.Count != 0)
            {
                OpenReportButton.IsEnabled = true;
                DelReportButton.IsEnabled = true;
            }
            else
            {
                OpenReportButton.IsEnabled = false;
                DelReportButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Copies the chosen XML files into the reports folder under their own file names, on the
        /// UI thread, then reloads the page. A failed copy shows a modal error and the loop
        /// continues with the next file.
        /// </summary>
        private void ImportReportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenReportButton.IsEnabled = false;
            DelReportButton.IsEnabled = false;
            ImportReportButton.IsEnabled = false;
            reportDG.IsEnabled = false;

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = "XML (*.xml)|*.xml";
            fileDialog.Title = QUALERIO.Pages.PageStrings.AddFile;

            if (fileDialog.ShowDialog() == true)
            {
                CustomProgress.customProgress.Visibility = Visibility.Visible;
                Progressparent.Visibility = Visibility.Visible;

                int counter = 1;

                foreach (string file in fileDialog.FileNames)
                {
                    if (FunctionCore.ServiceInterface.CopyTempfileToTarget(file, Settings.Default.ReportsFolder + "\\" + System.IO.Path.GetFileName(file)) == false)
                    {
                        ErrorForm errorForm = new ErrorForm(QUALERIO.Pages.PageStrings.ImportFailed);
                        errorForm.ShowDialog();
                    }

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                                new Action(() =>
                                                {
                                                    percentageTB.Text = counter + " " + QUALERIO.Pages.PageStrings.of + " " + fileDialog.FileNames.Count();
                                                }
                                                    ));

                    counter++;

                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => percentageTB.Refresh()));

                }

                CustomProgress.customProgress.Visibility = Visibility.Collapsed;
                Progressparent.Visibility = Visibility.Collapsed;
                OpenReportButton.IsEnabled = true;
                DelReportButton.IsEnabled = true;
                ImportReportButton.IsEnabled = true;
                reportDG.IsEnabled = true;

                // Navigating to a new ReportPage reloads the list from disk, so the imported files
                // appear as rows.
                MainWindow.main._mainFrame.Navigate(new ReportPage());

            }
            else
            {
                // When the dialog is cancelled, DataToUI re-enables the controls that were
                // disabled above.
                DataToUI();
            }

        }
    }

    /// <summary>
    /// Holds the rows the grid shows. A lock lets the worker threads add and remove rows while the
    /// grid reads them.
    /// </summary>
    public class ReportDataGridViewModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Display values are computed once when a row is built from a report; later changes to the
        /// report do not update the row.
        /// </summary>
        public class ReportDataGridViewRow
        {
            public ReportDataGridViewRow(XmlReportLite report)
            {
                Report = report;

                // Completed gets the OK icon, CompletedWithWarnings and Canceled get the warning
                // icon, and Aborted gets the error icon; any other status leaves ImgSource null.
                // Each icon is taken from StatusBitmaps at the index parsed from a resource
                // string.
                if (report.ReportStatus == XmlReportStatus.Completed)
                {
                    ImgSource = MainWindow.main.StatusBitmaps[int.Parse(QUALERIO.Properties.Resources.OkSmall)];
                }
                else if (report.ReportStatus == XmlReportStatus.CompletedWithWarnings || report.ReportStatus == XmlReportStatus.Canceled)
                {
                    ImgSource = MainWindow.main.StatusBitmaps[int.Parse(QUALERIO.Properties.Resources.WarningSmall)];
                }
                else if (report.ReportStatus == XmlReportStatus.Aborted)
                {
                    ImgSource = MainWindow.main.StatusBitmaps[int.Parse(QUALERIO.Properties.Resources.ErrorSmall)];
                }

                // IsAnalyse takes precedence over IsClean; only when neither is set are the task
                // names listed.
                if (Report.IsAnalyse)
                {
                    actions = " Scan";
                }
                else if (Report.IsClean)
                {
                    actions = QUALERIO.Pages.PageStrings.Clean;
                }
                else
                {
                    // For tasks A and B the loop builds ", A, B", and dropping the first character
                    // gives " A, B" with a leading space, like " Scan" above. With no tasks,
                    // actions stays null.
                    if (report.XmlReportTasks != null)
                    {
                        foreach (string task in report.XmlReportTasks)
                        {
                            actions += string.Format(", {0}", task);
                        }

                        if (!string.IsNullOrEmpty(actions))
                        {
                            actions = actions.Remove(0, 1);//remove leading ,
                        }
                    }
                }

                date = report.CreationDate;
                // Formatted with the current culture's short date and short time patterns when the
                // row is built; date keeps the raw value.
                dateString = report.CreationDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            }

            public XmlReportLite Report { get; set; }
            public string actions { get; set; }
            public string dateString { get; set; }
            public DateTime date { get; set; }
            public BitmapSource ImgSource { get; set; }
        }


        /// <summary>
        /// Static, so every view model instance shares this lock object.
        /// </summary>
        private static object _syncLock = new object();




        public ObservableCollection<ReportDataGridViewRow> Reports { get; set; }


        #endregion

        public ReportDataGridViewModel()
        {
            // Registering the lock with WPF makes the grid take the same lock when it reads the
            // collection, so AddRow and RemoveRow can be called from worker threads.
            Reports = new ObservableCollection<ReportDataGridViewRow>();
            //enabled multithreading of UI changes --> works only when using ObservableCollection
            BindingOperations.EnableCollectionSynchronization(Reports, _syncLock);
        }

        /// <summary>
        /// The row, including its icon and text, is built inside the lock before it is added.
        /// </summary>
        public void AddRow(XmlReportLite report)
        {
            lock (_syncLock)
            {
                Reports.Add(new ReportDataGridViewRow(report));
            }
        }

        /// <summary>
        /// Removes the first row whose Report is the same object as the argument; if nothing
        /// matches, the collection is left unchanged.
        /// </summary>
        internal void RemoveRow(XmlReportLite xmlReportLite)
        {
            foreach (ReportDataGridViewRow report in Reports)
            {
                if (report.Report == xmlReportLite)
                {
                    lock (_syncLock)
                    {
                        Reports.Remove(report);
                    }

                    // Stopping right after the removal is required, because resuming a foreach
                    // over an ObservableCollection after it has changed throws
                    // InvalidOperationException.
                    break;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
