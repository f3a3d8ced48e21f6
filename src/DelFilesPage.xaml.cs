/*
 * Collects the files and folders the user wants deleted, from a file picker, a folder picker or
 * drag-and-drop, and hands them to a shared deletion task when the user moves on. Each add path
 * disables the page's buttons and grid, shows the progress panel, and passes its source (a dialog
 * object or an array of dropped paths) to one shared BackgroundWorker. DoWork branches on the
 * argument's runtime type, feeds each path into the view model and queues progress text to the UI
 * thread. A completed, uncancelled run calls DataToUI, which re-enables the controls. Next_clicked
 * calls ApplyChanges, which copies the model's rows into NavigationAction.DeleteFilesFolders and
 * registers or removes its engine task before navigating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using FunctionCore;
using static FunctionCore.Constants;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.ComponentModel;
using QUALERIO.Pages;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for DelFilesPage.xaml
    /// </summary>
    public partial class DelFilesPage : Page
    {
        /// <summary>
        /// The page's DataContext; its Files collection backs the grid, is filled by the worker and
        /// is read by ApplyChanges.
        /// </summary>
        FilesCollectionViewModel model;
        /// <summary>
        /// Only cleared, in DataToUI; the rows themselves live in model.Files.
        /// </summary>
        List<FileSystemObjectDataGridViewRow> Files = new List<FileSystemObjectDataGridViewRow>();
        /// <summary>
        /// Always returns 2; the empty setter discards any assigned value.
        /// </summary>
        public static int HelpTopicId { get => 2; set { } }
        /// <summary>
        /// One worker shared by the file, folder and drop paths; its IsBusy check keeps a second
        /// batch from starting while one is running.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public DelFilesPage()
        {

            // Page_Loaded sets the cursor back to Arrow once the page has loaded.
            Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();

            model = new FilesCollectionViewModel();
            DataContext = model;
            // BackgroundWorker.CancelAsync throws InvalidOperationException unless this is true,
            // so cancelBGWorker depends on it.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.Del_files);
                // The FileErase edition leaves out the "go back" wording, and further down its
                // Back button is hidden.
                if (MainWindow.ProductName == Properties.Resources.FileEraseEdition)
                {
                    DescTB.Text = PageStrings.DescFiles + PageStrings.DescChooseMethod + ".";
                }
                else
                {
                    DescTB.Text = PageStrings.DescFiles + PageStrings.DescChooseMethod + PageStrings.DescChooseMethodOrGoBack;
                }

                Helper.LoadPageButtons();
                // When started from the file shredder, this text replaces the edition-specific
                // description set above.
                if (CommandLineArgs.StartedFromFileShredder)
                    DescTB.Text = PageStrings.DescFileshredder;
                if (MainWindow.ProductName == Properties.Resources.FileEraseEdition)
                    (Helper.FindElement("BackButton", MainWindow.main) as Button).Visibility = Visibility.Hidden;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // Runs after the catch, so the cursor is restored even when an
            // ArgumentOutOfRangeException skipped the rest of the setup.
            Helper.FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Rebuilds the deletion selection from the current grid rows; returns false only when
        /// TasksToExecute.Add reports false, and Next_clicked then stays on this page.
        /// </summary>
        public bool ApplyChanges()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Clearing first means rows removed from the grid since an earlier call are not
            // carried over.
            NavigationAction.DeleteFilesFolders.Instance.ClearUserSelectedItems();
            foreach (FileSystemObjectDataGridViewRow r in model.Files)
            {
                // ObjectPath joins the row's folder and name with a backslash, e.g. folder C:\Data
                // and name a.txt give C:\Data\a.txt.
                XmlFileSystemObject x = new XmlFileSystemObject
                {
                    ObjectType = r.ObjectType,
                    ObjectPath = r.FileSystemObjectPath + "\\" + r.FileSystemObjectName,
                    Size = r.FileSystemObjectSize
                };
                NavigationAction.DeleteFilesFolders.Instance.AddUserSelectedFileSystemObject(x);
            }


            if (NavigationAction.DeleteFilesFolders.Instance.UserSelectedItemCount > 0)
            {
                // If the task set rejects the task, the selection just built is cleared again so
                // no half-registered state remains.
                if (!Function.TasksToExecute.Add(NavigationAction.DeleteFilesFolders.Instance.EngineTask))
                {
                    NavigationAction.DeleteFilesFolders.Instance.ClearUserSelectedItems();
                    Mouse.OverrideCursor = Cursors.Arrow;
                    return false;
                }
            }
            else
            {
                // With nothing selected, any previously queued deletion task is taken out so it
                // does not run with an empty selection.
                if (NavigationAction.DeleteFilesFolders.Instance.UserSelectedFileSystemObjects.Count == 0)
                    Function.TasksToExecute.Remove(NavigationAction.DeleteFilesFolders.Instance.EngineTask);
            }
            MainWindow.main.IsDirty = false;
            DragDropDesc.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = Cursors.Arrow;
            return true;
        }

        private void StackPanel_Drop(object sender, DragEventArgs e)
        {
            // Only file-drop data is handled; drags of any other format are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] droppedFiles =
                  (string[])e.Data.GetData(DataFormats.FileDrop);
                // Controls are disabled before the busy check, so a drop during a running batch
                // leaves them disabled until that batch's DataToUI; the new paths are not queued.
                AddFileButton.IsEnabled = false;
                AddFolderButton.IsEnabled = false;
                RemoveFileButton.IsEnabled = false;
                CustomProgress.customProgress.Visibility = Visibility.Visible;
                Progressparent.Visibility = Visibility.Visible;
                FilesList.IsEnabled = false;
                Helper.DisableNextButton();
                if (backgroundWorker.IsBusy)
                {
                    return;
                }
                DragDropDesc.Visibility = Visibility.Hidden;
                if (!backgroundWorker.IsBusy)
                {
                    // The string[] argument selects the dropped-paths branch in DoWork.
                    backgroundWorker.RunWorkerAsync(droppedFiles);
                }
                MainWindow.main.IsDirty = true;
            }
        }

        private void AddFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = PageStrings.AddFile;
            // ShowDialog returns bool?, so comparing with true treats both false and null as
            // cancel.
            if (openFileDialog.ShowDialog() == true)
            {
                AddFileButton.IsEnabled = false;
                AddFolderButton.IsEnabled = false;
                RemoveFileButton.IsEnabled = false;
                CustomProgress.customProgress.Visibility = Visibility.Visible;
                Progressparent.Visibility = Visibility.Visible;
                FilesList.IsEnabled = false;
                Helper.DisableNextButton();
                if (backgroundWorker.IsBusy)
                {
                    return;
                }
                DragDropDesc.Visibility = Visibility.Hidden;
                if (!backgroundWorker.IsBusy)
                {
                    // The whole dialog is passed; DoWork reads its FileNames on the worker thread.
                    backgroundWorker.RunWorkerAsync(openFileDialog);
                }
                MainWindow.main.IsDirty = true;
            }
        }

        private void AddFolderButton_Click(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = true;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }
            AddFileButton.IsEnabled = false;
            AddFolderButton.IsEnabled = false;
            RemoveFileButton.IsEnabled = false;
            CustomProgress.customProgress.Visibility = Visibility.Visible;
            Progressparent.Visibility = Visibility.Visible;
            FilesList.IsEnabled = false;
            Helper.DisableNextButton();
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            DragDropDesc.Visibility = Visibility.Hidden;
            // The IsBusy return above already guarantees the worker is idle here.
            backgroundWorker.RunWorkerAsync(openFileDialog);
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Same as RemoveFileFolderButton_Click except that the empty test counts the grid's Items
        /// instead of model.Files.
        /// </summary>
        public void Delete()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // ToArray takes a snapshot, because removing from model.Files changes SelectedItems
            // while it is being enumerated.
            foreach (FileSystemObjectDataGridViewRow x in FilesList.SelectedItems.Cast<object>().ToArray())
            {
                model.Files.Remove(x);
            }
            // Once every row is gone the page goes back to its empty state: grid hidden, Next
            // disabled, drop hint shown and dirty flag cleared.
            if (FilesList.Items.Count == 0)
            {
                Helper.DisableNextButton();
                FilesList.Visibility = Visibility.Hidden;
                MainWindow.main.IsDirty = false;
                DragDropDesc.Visibility = Visibility.Visible;
                RemoveFileButton.IsEnabled = false;
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void RemoveFileFolderButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            foreach (FileSystemObjectDataGridViewRow x in FilesList.SelectedItems.Cast<object>().ToArray())
            {
                model.Files.Remove(x);
            }
            if (model.Files.Count == 0)
            {
                Helper.DisableNextButton();
                FilesList.Visibility = Visibility.Hidden;
                MainWindow.main.IsDirty = false;
                DragDropDesc.Visibility = Visibility.Visible;
                RemoveFileButton.IsEnabled = false;
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        public void SelectAll()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            FilesList.SelectAll();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Only requests cancellation; DoWork checks CancellationPending between items, so the item
        /// being added finishes first.
        /// </summary>
        public void cancelBGWorker()
        { 
            if (backgroundWorker != null)
            {
                backgroundWorker.CancelAsync();
            }
            else
            {
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            }
        }
        #region Progress handlers

        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A cancelled run skips DataToUI, so the controls keep the disabled state set when the
            // batch started.
            if (e.Cancelled)
            {
                return;
            }
            if (backgroundWorker != null)
            {
                // DataToUI is queued on the dispatcher at Render priority rather than run inline.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new System.Action(() =>
                {
                    DataToUI();
                }));
            }
        }
        // Updating data to Ui after background work is completed
        private void DataToUI()
        {
            // The grid is shown and Next enabled whatever the batch added, even if it added
            // nothing.
            FilesList.Visibility = Visibility.Visible;
            Helper.EnableNextButton();
            Files.Clear();
            AddFileButton.IsEnabled = true;
            AddFolderButton.IsEnabled = true;
            RemoveFileButton.IsEnabled = true;
            CustomProgress.customProgress.Visibility = Visibility.Hidden;
            Progressparent.Visibility = Visibility.Hidden;
            FilesList.IsEnabled = true;
            Helper.EnableNextButton();
        }


        // code for background worker
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs off the UI thread, so every touch of a UI element here goes through
            // Dispatcher.BeginInvoke.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new System.Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }));
            // GetType() is compared exactly, so the argument has to be one of the four types
            // below; anything else adds nothing.
            if (e.Argument.GetType() == typeof(OpenFileDialog))
            {
                OpenFileDialog fileDialog = (e.Argument) as OpenFileDialog;

                int i = 1;

                foreach (string file in fileDialog.FileNames)
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Called from the worker thread, one path at a time.
                    model.AddFileToList(file);

                    // The queued update reads its own copy, since the counter goes on.
                    int count = i;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new System.Action(() =>
                    {


                        // For the third of five files this shows "3", the PageStrings.of text,
                        // then "5".
                        percentageTB.Text = count + " " + PageStrings.of + " " + fileDialog.FileNames.Count();
                    }));


                    // i advances only after count has captured its current value for the queued
                    // update.
                    var result = i++;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        // Queued after the text update at the same priority, so it runs after the
                        // text has been set.
                        percentageTB.Refresh();
                    })); // Line that re-draw the screen

                }
                i = 0;
            }
            else if (e.Argument.GetType() == typeof(CommonOpenFileDialog))
            {
                CommonOpenFileDialog fileDialog = (e.Argument) as CommonOpenFileDialog;
                int i = 1;
                foreach (string file in fileDialog.FileNames)
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Each picked path is added as a folder.
                    model.AddFolderToList(file);
                    int count = i;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new System.Action(() =>
                    {

                        percentageTB.Text = count + " " + PageStrings.of + " " + fileDialog.FileNames.Count();
                    }));

                    var result1 = i++;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        percentageTB.Refresh();
                    })); // Line that re-draw the screen



                }
                i = 0;
            }
            else if (e.Argument.GetType() == typeof(string))
            {
                // A single path is treated as a folder and added in one call, so cancellation can
                // only be seen before or after it.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                string path = (e.Argument) as string;
                model.AddFolderToList(path);

                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

            }
            else if (e.Argument.GetType() == typeof(string[]))
            {
                // Cancellation is checked before each dropped path, so a cancelled drop keeps the
                // paths added so far.
                foreach (string file in (e.Argument as string[]))
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Dropped paths carry no file or folder flag. An existing file goes through
                    // AddFileToList and any other path through AddFolderToList.
                    if (System.IO.File.Exists(file))
                        model.AddFileToList(file);
                    else
                        model.AddFolderToList(file);
                }
            }
            // Catches a cancel requested after the last item, so the run still reports cancelled
            // and completion skips DataToUI.
            if (backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

        }

        #endregion


        public void Next_clicked()
        {
            // The wait cursor is set only on success, just before MethodChooserPage is created.
            if (ApplyChanges())
            {
                Mouse.OverrideCursor = Cursors.Wait;
                MainWindow.main._mainFrame.Navigate(new MethodChooserPage());
            }
            else
            {
                // On failure the frame navigates to this same page instance, keeping its rows.
                MainWindow.main._mainFrame.Navigate(this);
            }
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }


        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering over a button shows the hand cursor; leaving it restores the arrow.
            Mouse.OverrideCursor = Cursors.Hand;
        }


        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        #region DataGrid rows settings

        /// <summary>
        /// DataGrid rows selected not on mousedown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = (sender as DataGrid);
            dataGrid.SelectedItem = null;


        }

        /// <summary>
        /// Selecting/unselecting rows in datagrid with left click of mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left click toggles the clicked row, so rows add to or drop out of the selection
            // without Ctrl; marking it handled keeps the DataGrid's own selection logic out.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // OriginalSource is the innermost element hit, such as a cell's text, so the walk
                // goes up to the row that holds it.
                DataGridRow row = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(DataGridRow)) as DataGridRow;
                // Null when the click is outside any row, for example on a header; the left click
                // is then left unhandled.
                if (row != null)
                {
                    row.IsSelected = !row.IsSelected;
                    e.Handled = true;
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true; // Make use of right mouse button hold to prvent selecting rows.
            }
            else
            {
                // Keeps all other mouse button from being detected.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Helper function to get type of a dependency object
        /// </summary>
        /// <param name="startObject"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DependencyObject GetVisualParentByType(DependencyObject startObject, Type type)
        {
            // Returns startObject itself when it already matches, and null when neither it nor any
            // visual ancestor is of the given type.
            DependencyObject parent = startObject;
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                    break;

                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }
        #endregion
    }
}
