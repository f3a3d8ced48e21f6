/*
 * Shows eight check boxes, one per cleanup task, and collects the ids of the ticked ones until
 * Next is pressed. The constructor labels each box with its task's Name and stores the task's Id
 * in Tag. Each Checked handler adds that Guid to selectedActions, enables Next and marks the main
 * window dirty. Each Unchecked handler removes the Guid and, once none remain, disables Next and
 * clears the dirty flag. Page_Loaded empties TasksToExecute if anything is queued. ApplyChanges
 * queues every child task of DeleteWindowsAndAppFiles' engine task whose Id was selected, and
 * Next_clicked then moves on to MethodChooserPage.
 */
using FunctionCore;

using QUALERIO.Function;
using QUALERIO.Function.Task;
using QUALERIO.NavigationAction;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for DelWinProgDataPage.xaml
    /// </summary>
    public partial class DelWinProgDataPage : Page
    {
        public static int HelpTopicId { get { return 5; } set { } }
        /// <summary>
        /// Holds the Guids of the ticked boxes. A Collection allows duplicates, and Remove drops
        /// only the first matching occurrence.
        /// </summary>
        private Collection<System.Guid> selectedActions = new Collection<System.Guid>();

        public DelWinProgDataPage()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            this.InitializeComponent();

            // Tag holds the task Id as a boxed Guid. The handlers unbox it with a (Guid) cast, so
            // each Tag must stay a Guid or those casts throw.
            DelShortcuts.Content = DeleteLastOpenedFilesTask.Instance.Name;
            DelShortcuts.Tag = DeleteLastOpenedFilesTask.Instance.Id;

            DelImageCache.Content = DeletePicturePreviewCacheTask.Instance.Name;
            DelImageCache.Tag = DeletePicturePreviewCacheTask.Instance.Id;

            DelTemp.Content = DeleteTempWindowsFilesTask.Instance.Name;
            DelTemp.Tag = DeleteTempWindowsFilesTask.Instance.Id;

            DelBin.Content = DeleteRecyclerTask.Instance.Name;
            DelBin.Tag = DeleteRecyclerTask.Instance.Id;

            DelAdobe.Content = DeleteAdobeFlashTask.Instance.Name;
            DelAdobe.Tag = DeleteAdobeFlashTask.Instance.Id;

            DelDumps.Content = DeleteDumpsTask.Instance.Name;
            DelDumps.Tag = DeleteDumpsTask.Instance.Id;

            DelChkDisk.Content = DeleteCheckDiskFilesTask.Instance.Name;
            DelChkDisk.Tag = DeleteCheckDiskFilesTask.Instance.Id;

            DelFTP.Content = DeleteFTPAccountsTask.Instance.Name;
            DelFTP.Tag = DeleteFTPAccountsTask.Instance.Id;
            

            this.selectedActions.Clear();

        }/* DelWinProgDataPage */

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // An ArgumentOutOfRangeException from the header and button setup is swallowed, so the
            // queue check, message flush and cursor reset below still run.
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(Pages.PageStrings.Del_win_prog_data);
                this.Header.Text = Pages.PageStrings.HeaderDelWinProgData;
                Helper.LoadPageButtons();

            }
            catch (System.ArgumentOutOfRangeException oor)
            { }
            // Each load discards any tasks already in TasksToExecute and raises IsDirty only when
            // something was actually discarded.
            if (TasksToExecute.Count != 0)
            {
                MainWindow.main.IsDirty = true;
                TasksToExecute.Clear();
            }/* if */

            Helper.FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;

        }/* Page_Loaded */

        public bool ApplyChanges()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Only child tasks of this engine task are considered, so a selected Guid with no
            // matching child is ignored. Tasks are queued in ChildTasks order, not in the order
            // the boxes were ticked, and the method returns true in every case.
            foreach (BaseTask baseTask in DeleteWindowsAndAppFiles.Instance.EngineTask.ChildTasks)
            {
                // Each child is looked up once with Contains, so a child is queued once even if
                // its Guid appears in selectedActions more than once.
                if (this.selectedActions.Contains(baseTask.Id) == true)
                    TasksToExecute.Add(baseTask);
            }/* foreach */

            MainWindow.main.IsDirty = false;

            Mouse.OverrideCursor = Cursors.Arrow;

            return true;

        }/* ApplyChanges */

        public void Next_clicked()
        {
            if (this.ApplyChanges())
            {
                Mouse.OverrideCursor = Cursors.Wait;
                MainWindow.main._mainFrame.Navigate(new MethodChooserPage());
            }/* if */
            else
                MainWindow.main._mainFrame.Navigate(this);

        }/* Next_clicked */

        #region Events
        #region GUI events
        /// <summary>
        /// Delegates the click to this page's Refresh method.
        /// </summary>
        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }/* Refresh_Click */

        private void DelShortcuts_Checked(object sender, RoutedEventArgs e)
        {
            // The Guid comes from the box's Tag, which the constructor set, so the handlers rely
            // on the constructor having run first.
            this.selectedActions.Add((System.Guid)this.DelShortcuts.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelShortcuts_Checked */

        private void DelShortcuts_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelShortcuts.Tag);
            // Next stays enabled while any box is ticked. For example, ticking Temp and Bin gives
            // a count of 2; unticking Temp leaves 1, so nothing changes, and unticking Bin reaches
            // 0, which disables Next and clears IsDirty.
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelShortcuts_Unchecked */

        private void DelTemp_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelTemp.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelTemp_Checked */

        private void DelTemp_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelTemp.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelTemp_Unchecked */

        private void DelImageCache_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelImageCache.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelImageCache_Checked */

        private void DelImageCache_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelImageCache.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelImageCache_Unchecked */

        private void DelBin_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelBin.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelBin_Checked */

        private void DelBin_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelBin.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelBin_Unchecked */

        private void DelDumps_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelDumps.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelDumps_Checked */

        private void DelDumps_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelDumps.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelDumps_Unchecked */

        private void DelChkDisk_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelChkDisk.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelChkDisk_Checked */

        private void DelChkDisk_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelChkDisk.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelChkDisk_Unchecked */

        private void DelFTP_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelFTP.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelFTP_Checked */

        private void DelFTP_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelFTP.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelFTP_Unchecked */

        private void DelAdobe_Checked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Add((System.Guid)this.DelAdobe.Tag);
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }/* DelAdobe_Checked */

        private void DelAdobe_Unchecked(object sender, RoutedEventArgs e)
        {
            this.selectedActions.Remove((System.Guid)this.DelAdobe.Tag);
            if (this.selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }/* DelAdobe_Unchecked */

        /// <summary>
        /// Setting IsChecked raises each box's own Checked handler only when the box changes state,
        /// so the selection, the Next button and IsDirty are updated through those handlers. Boxes
        /// that were already ticked raise nothing and add no second Guid.
        /// </summary>
        private void chkChooseAll_Checked(object sender, RoutedEventArgs e)
        {
            this.DelShortcuts.IsChecked = true;
            this.DelTemp.IsChecked = true;
            this.DelImageCache.IsChecked = true;
            this.DelBin.IsChecked = true;
            this.DelDumps.IsChecked = true;
            this.DelChkDisk.IsChecked = true;
            this.DelFTP.IsChecked = true;
            this.DelAdobe.IsChecked = true;
        }/* chkChooseAll_Checked */

        /// <summary>
        /// Each box that was ticked fires its Unchecked handler, and the handler that brings the
        /// count to zero disables Next and clears IsDirty.
        /// </summary>
        private void chkChooseAll_Unchecked(object sender, RoutedEventArgs e)
        {
            this.DelShortcuts.IsChecked = false;
            this.DelTemp.IsChecked = false;
            this.DelImageCache.IsChecked = false;
            this.DelBin.IsChecked = false;
            this.DelDumps.IsChecked = false;
            this.DelChkDisk.IsChecked = false;
            this.DelFTP.IsChecked = false;
            this.DelAdobe.IsChecked = false;
        }/* chkChooseAll_Unchecked */

        #endregion GUI events

        #endregion Events
    }/* DelWinProgDataPage */
}
