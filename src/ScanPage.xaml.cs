/*
 * A WPF page that shows the progress and result of an analysis run by the static Analyser. The
 * constructor subscribes to Analyser's progress and finished events. Page_Loaded counts the
 * enabled analyses, loads the partition list and starts the scan when no tasks are queued yet.
 * Each progress event is mapped to one of up to three equal slots of the bar, and the finished
 * event reveals the result text and the report buttons. Next_clicked goes on to method selection
 * only if the analysis left tasks to execute.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.QUALERIOReport;

namespace QUALERIO
{
  public partial class ScanPage : Page
  {
    #region properties
    /// <summary>
    /// Static, so the choice survives the page instance. The constructor resets it to false, and
    /// only SaveReportButton_Click sets it to true.
    /// </summary>
    public static bool keepReport { get; set; }
    /// <summary>
    /// Fixed help topic; assignments are ignored by the empty setter.
    /// </summary>
    public static int HelpTopicId { get { return 12; } set { } }

    /// <summary>
    /// Partitions that are matched by name against progress events in setProgressBar. Page_Loaded
    /// fills it, so it is null until the page has loaded.
    /// </summary>
    public ObservableCollection<XmlFileSystemObject> partitions { get; private set; }

    #endregion
    #region Initialization
    /// <summary>
    /// The wait cursor is set before anything else and is only reset to the arrow in Page_Loaded.
    /// </summary>
    public ScanPage()
    {
      // We need this to prevent the impatient user from playing around on this page
      Mouse.OverrideCursor = Cursors.Wait;
      InitializeComponent();

      // These are static events, so every ScanPage constructed adds its own handlers.
      Analyser.AnalyserReportingProgress += new AnalyserReportingProgress(Analyser_AnalyserReportingProgress);
      Analyser.AnalyserFinishedWorking += new AnalyserFinishedWorking(Analyser_AnalyserFinishedWorking);

      keepReport = false;
    }
    #endregion
    #region Event Handling

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        Helper.ShowTopPanel();
        Helper.SetTitleTB(Pages.PageStrings.Analysis);
        Helper.LoadPageButtons();
      }
      catch (ArgumentOutOfRangeException)
      {
        // ignore
      }

      // Mouse messages queued while the wait cursor was shown are flushed before the arrow cursor
      // comes back, so clicks made during loading do not act on the page.
      Helper.FlushMouseMessages();
      Mouse.OverrideCursor = Cursors.Arrow;

      MainWindow.main.IsDirty = true;

      // mainTaskCount is the number of enabled analyses, 0 to 3, and it divides the bar into equal
      // slots. It is counted anew on every Loaded event.
      this.mainTaskCount = 0;
      if (QUALERIO.Function.Properties.Settings.Default.AnalyseBrowserData)
      {
        this.mainTaskCount++;
      }

      if (QUALERIO.Function.Properties.Settings.Default.AnalyseTempWinData)
      {
        this.mainTaskCount++;
      }

      if (QUALERIO.Function.Properties.Settings.Default.ScanFreeSpace)
      {
        this.mainTaskCount++;
      }

      // The partition list must be loaded before the scan starts, because progress events read it.
      partitions = PartitionModel.partitionCollection(true, true, false, false);

      // otherwise, there are no further user defined files -> start analysis automatically
      if (QUALERIO.Function.TasksToExecute.Count == 0)
      {
        NavigationAction.AnalyserScan.Start();
      }
    }



    /// <summary>
    /// One static lock for all instances, so progress updates from any page run one at a time.
    /// </summary>
    private static readonly object LockObj = new Object();

    /// <summary>
    /// Keeps the last computed total. When an event matches nothing, it is reused unchanged.
    /// </summary>
    private int ProgressPercentageTotal = 0;
    private int mainTaskCount = 0;

    void Analyser_AnalyserReportingProgress(object sender, Analyser.AnalyserProgressEventArgs e)
    {

      lock (LockObj)
      {
        // Events without ScanProgress are dropped, so neither the bar nor the status text changes.
        if (e.ScanProgress != null)
        {
          setProgressBar(e);
          txtItemsFound.Text = e.ScanProgress.CurrentTaskText;
        }
      }
    }

    /// <summary>
    /// The bar is split into mainTaskCount equal slots, and ptcOfPtt picks the slot. Within a slot,
    /// base2 sub-slots are used, one per partition or child task, and count2 picks the sub-slot.
    /// The loops run in order, and a later match overwrites an earlier one. All arithmetic is
    /// integer division. Example with all three analyses on and 4 partitions, where the third
    /// partition is at 50%: 50/3/4 = 4, plus 2*(100/3/4) = 2*8 = 16, plus 0 gives 20.
    /// </summary>
    private void setProgressBar(Analyser.AnalyserProgressEventArgs e)
    {
      int base2 = 0;
      int count2 = 0;
      int ptcOfPtt = 0;

      if (Function.Properties.Settings.Default.AnalyseBrowserData && Function.Properties.Settings.Default.AnalyseTempWinData && Function.Properties.Settings.Default.ScanFreeSpace)
      {

        foreach (var item in this.partitions)
        {
          if (e.ScanProgress.CurrentObjectName != null && item.ObjectMnemonicName != null)
          {
            if (e.ScanProgress.CurrentObjectName.Contains(item.ObjectMnemonicName))
            {
              // main Task -> one drive ready
              count2 = this.partitions.IndexOf(item);
              base2 = this.partitions.Count;
              ptcOfPtt = 0;
              break;
            }
          }
        }

        // A match on a browser child task places progress in slot 1, starting at 33% when three
        // analyses are enabled.
        foreach (var item in Function.Task.DeleteInternetFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 1;
            break;
          }
        }

        foreach (var item in Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 2;
            break;
          }
        }
      }
      else if ((Function.Properties.Settings.Default.ScanFreeSpace && Function.Properties.Settings.Default.AnalyseTempWinData) ||
               (Function.Properties.Settings.Default.ScanFreeSpace && Function.Properties.Settings.Default.AnalyseBrowserData))
      {
        foreach (var item in this.partitions)
        {
          if (e.ScanProgress.CurrentObjectName != null && item.ObjectMnemonicName != null)
          {
            if (e.ScanProgress.CurrentObjectName.Contains(item.ObjectMnemonicName))
            {
              // main Task -> one drive ready
              count2 = this.partitions.IndexOf(item);
              base2 = this.partitions.Count;
              ptcOfPtt = 0;
              break;
            }
          }
        }

        foreach (var item in Function.Task.DeleteInternetFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 1;
            break;
          }
        }

        foreach (var item in Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 1;
            break;
          }
        }
      }
      else if (Function.Properties.Settings.Default.AnalyseTempWinData && Function.Properties.Settings.Default.AnalyseBrowserData)
      {
        foreach (var item in Function.Task.DeleteInternetFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 0;
            break;
          }
        }

        foreach (var item in Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 1;
            break;
          }
        }
      }
      else
      {
        foreach (var item in Function.Task.DeleteInternetFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteInternetFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 0;
            break;
          }
        }

        foreach (var item in Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks)
        {
          if (item.Id == e.ScanProgress.CurrentObjectGUID)
          {
            count2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.IndexOf(item);
            base2 = Function.Task.DeleteWindowsAndAppFilesTask.Instance.ChildTasks.Count;
            ptcOfPtt = 0;
            break;
          }
        }

        foreach (var item in this.partitions)
        {
          if (e.ScanProgress.CurrentObjectName != null && item.ObjectMnemonicName != null)
          {
            if (e.ScanProgress.CurrentObjectName.Contains(item.ObjectMnemonicName))
            {
              // main Task -> one drive ready
              count2 = this.partitions.IndexOf(item);
              base2 = this.partitions.Count;
              ptcOfPtt = 0;
              break;
            }
          }
        }
      }


      // Leaving this guard out would divide by zero when nothing matched or no analysis is
      // enabled.
      if (base2 != 0 && this.mainTaskCount != 0)
      {
        // When the event reports 0% or less, the bar's current value is used in place of the
        // event's percentage.
        ProgressPercentageTotal =
        (((e.ProgressInPercent > 0) ? e.ProgressInPercent : ((int)Progress.Value)) / (this.mainTaskCount) / base2) +
         (count2 * (int)(100 / (this.mainTaskCount) / base2)) +
         (ptcOfPtt * (int)(100 / this.mainTaskCount));
      }

      // The bar only ever moves forward. A smaller or equal total, such as one from an earlier
      // slot, is ignored.
      if (ProgressPercentageTotal > Progress.Value)
      {
        this.Progress.Value = ProgressPercentageTotal;
      }
    }

    void Analyser_AnalyserFinishedWorking(object sender, Analyser.AnalyserFinishedEventArgs e)
    {
      Progress.Value = 100;
      Progress.Visibility = System.Windows.Visibility.Hidden;
      txtItemsFound.Visibility = System.Windows.Visibility.Hidden;
      
      txtfinalStatus.Visibility = System.Windows.Visibility.Visible;
      txtfinalStatus.Text = e.Result.ResultDisplayString;

      // The report buttons appear only if the cached report's file exists in the reports folder.
      // The path is built the same way as in ShowReportButton_Click.
      if (File.Exists(Function.Properties.Settings.Default.ReportsFolder + "\\" + Analyser.cachedReport.FileNameOfReport))
      {
        ShowReportButton.Visibility = Visibility.Visible;
        SaveReportButton.Visibility = Visibility.Visible;
      }
      
      // Any exception from enabling the Next button is swallowed, so the final status stays on
      // screen.
      try
      {
        Helper.EnableNextButton();
      }
      catch
      {
        // to be ignored on page load
      }
    }

    #endregion
    #region Navigation
    /// <summary>
    /// Returns false when the analysis produced no tasks. Otherwise it flags the task collection as
    /// automatically created before moving on.
    /// </summary>
    private bool ApplyChanges()
    {
      if (TasksToExecute.Count == 0) 
      {
        return false;
      }

      TasksToExecute.IsAutomaticCreatedCollection = true;
      return true;
    }



    public void Next_clicked()
    {
      if (ApplyChanges())
      {   
        Mouse.OverrideCursor = Cursors.Wait;
        MainWindow.main._mainFrame.Navigate(new MethodChooserPage());
      }
      else
      {
        // With nothing to execute, the frame is navigated back to this same page instance and the
        // user stays here.
        MainWindow.main._mainFrame.Navigate(this);
      }
    }

    #endregion


    #region control events

    public void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
      this.Refresh();
    }

    #endregion
    #region helper Events

    private void ShowReportButton_Click(object sender, RoutedEventArgs e)
    {
      Mouse.OverrideCursor = Cursors.Wait;

      string fileName = string.Empty;
      fileName = Analyser.cachedReport.FileNameOfReport;

      // Uses the report file name cached by Analyser from the finished run.
      ReportWindow report = new ReportWindow(Function.Properties.Settings.Default.ReportsFolder + "\\" + fileName);
      report.Show();

      Mouse.OverrideCursor = Cursors.Arrow;
    }

    private void SaveReportButton_Click(object sender, RoutedEventArgs e)
    {
      ScanPage.keepReport = true;
      // Disabling the button makes saving a single action per page. keepReport stays true until a
      // new ScanPage is constructed.
      this.SaveReportButton.IsEnabled = false;
    }

    #endregion
  }
}
