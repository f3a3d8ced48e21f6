/*
 * Lets the user pick drives whose free space is to be wiped, and hands that choice to the shared
 * free-space wiping task. The constructor publishes the instance through a static field, and
 * Page_Loaded sets up the shared title bar and page buttons. reload replaces the DriveList control
 * in DrivesGrid with a fresh one built from the static SelectedDrives collection. Next_clicked
 * calls ApplyChanges, which copies the selected partitions into FreeSpaceWipingTask.Instance and
 * adds or removes that task in TasksToExecute, then navigates to MethodChooserPage or back to this
 * page.
 */
using FunctionCore;

using QUALERIO.Controls;
using QUALERIO.Function;
using QUALERIO.Function.Task;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for DelFreeSpacePage.xaml
    /// </summary>
    public partial class DelFreeSpacePage : Page
    {
        /// <summary>
        /// Static, so the selection is shared by every instance of the page; reload builds its new
        /// DriveList from this collection.
        /// </summary>
        public static ObservableCollection<XmlFileSystemObject> SelectedDrives = new ObservableCollection<XmlFileSystemObject>();
        public static DelFreeSpacePage FreeSpacePage;

        public static int HelpTopicId { get { return 7; } set { } }

        public DataGrid datagrid1 = new DataGrid();

        public DelFreeSpacePage()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            this.InitializeComponent();

            // Static handle to the most recently constructed page, so other code can reach it
            // without holding a reference.
            FreeSpacePage = this;
        }/* DelFreeSpacePage */

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // An ArgumentOutOfRangeException from the helpers is swallowed, so the page still
            // finishes loading and pending mouse messages are still flushed.
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(Pages.PageStrings.Del_free_space);
                Helper.LoadPageButtons();

            }
            catch (ArgumentOutOfRangeException oor)
            { }
            Helper.FlushMouseMessages();

        }/* Page_Loaded */

        public void reload()
        {
            
            // Expects the static DriveList.drives to be a current child of DrivesGrid, because
            // RemoveAt needs a valid index.
            int i = this.DrivesGrid.Children.IndexOf(DriveList.drives);
            this.DrivesGrid.Children.RemoveAt(i);

            DriveList b = new DriveList(true, SelectedDrives);
            this.DrivesGrid.Children.Add(b);
            // The replacement list always goes in the grid's last row.
            Grid.SetRow(b, DrivesGrid.RowDefinitions.Count - 1);
        }


        /// <summary>
        /// SelectedFileSystemObjects
        /// </summary>
        public Collection<XmlFileSystemObject> UserSelectedFileSystemObjects { get { return DriveList.drives.SelectedPartitions; } }

        public bool ApplyChanges()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Cleared before copying, so calling ApplyChanges again does not stack drives from an
            // earlier call onto the task.
            FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Clear();

            foreach (XmlFileSystemObject drive in this.UserSelectedFileSystemObjects)
                FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Add(drive);

            if (FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Count > 0)
            {
                // If TasksToExecute refuses the task, the copied drives are dropped again so the
                // singleton does not keep a selection for a task that is not queued, and false
                // keeps the user on this page.
                if (TasksToExecute.Add(FreeSpaceWipingTask.Instance) == false)
                {
                    FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Clear();

                    Mouse.OverrideCursor = Cursors.Arrow;
                    return false;
                }/* if */
            }
            else if (FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Count == 0)
                TasksToExecute.Remove(FreeSpaceWipingTask.Instance);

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
        /// Refresh_Click
        /// /// </summary>
        public static void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Static handler that forwards the click to the current DriveList instance.
            DriveList.drives.RefreshButton_Click(sender, e);
        }/* Refresh_Click */

        #endregion GUI events
        #endregion Events
    }/* DelFreeSpacePage */
}
