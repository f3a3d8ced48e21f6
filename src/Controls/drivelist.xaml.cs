/*
 * Lists each disk's partitions in its own data grid and tracks which disk and partition objects
 * the user has picked for erasure. On load a background worker reads the partition list into the
 * view model. When it completes, dispatcher callbacks restore an earlier selection and re-enable
 * the controls. Grid selection events feed the add and remove methods, which keep SelectedDrives,
 * the main window's dirty flag, the Next button and the saved total-erase setting in step. A
 * static field points at the latest instance so that handlers and host pages reach the same
 * control.
 */
using FunctionCore;
using QUALERIO.Function;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace QUALERIO.Controls
{
    public partial class DriveList : UserControl
    {
        /// <summary>
        /// Set by both constructors and again on load, so it refers to the instance most recently
        /// built or loaded; the selection handler and the completion callback go through it rather
        /// than this.
        /// </summary>
        public static DriveList drives;
        /// <summary>
        /// Holds disk objects and partition objects side by side, in the order they were picked.
        /// The second constructor swaps in the caller's collection, and RefreshMe hands this one to
        /// the host page before a reload.
        /// </summary>
        private ObservableCollection<XmlFileSystemObject> SelectedDrives = new ObservableCollection<XmlFileSystemObject>();

        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Decides whether unchecking the total-erase box clears every grid. The remove methods set
        /// it false before unchecking the box in code, so the Unchecked handler keeps the remaining
        /// selection, and then set it true again.
        /// </summary>
        private bool UnCheckAll;
        DriveCollectionViewModel model;
        /// <summary>
        /// Passed to RunWorkerAsync on load and reset to false by DoWork once the partition list
        /// has been read.
        /// </summary>
        bool forceReRead = false;

        public DriveList()
        {
            drives = this;
            InitializeComponent();
            model = new DriveCollectionViewModel();
            DataContext = model;
            // Handlers are attached once per instance, and the worker belongs to this instance, so
            // the IsBusy checks on load guard only this control's own reads.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += backgroundWorker_DoWork; ;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// This constructor recreates selected states
        /// </summary>
        /// <param name="_forceReRead"></param>
        /// <param name="selected"></param>
        public DriveList(bool _forceReRead, ObservableCollection<XmlFileSystemObject> selected)
        {
            drives = this;
            // The caller's collection object is kept as is, so selections made before a reload
            // stay visible to the getters and to ReSelect through the static instance.
            SelectedDrives = selected;
            
            forceReRead = _forceReRead;
            InitializeComponent();
            model = new DriveCollectionViewModel();
            DataContext = model;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += backgroundWorker_DoWork; ;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
        }

        // With Help By: http://www.dotnetperls.com/backgroundworker
        // With Help By: http://msdn.microsoft.com/en-us/library/siyc2311(v=vs.110).aspx
        private void Drivelist_Loaded(object sender, RoutedEventArgs e)
        {
            drives = this;
            Helper.setImage(RefreshImage, "RefreshIcon");
            Mouse.OverrideCursor = Cursors.Arrow;
            // The page is recognised by the text of the frame's content. IamDelDrives must be set
            // here, before the worker starts, because DoWork picks its query from it.
            if (MainWindow.main._mainFrame.Content.ToString().Contains("DelDrivesPage"))
            {
                IamDelDrives = true;
                chkShowUnpartitionedAreas.Visibility = Visibility.Visible;
                // Assigning the saved value raises Checked when it is true; that handler returns
                // at once because box and setting already match.
                chkShowUnpartitionedAreas.IsChecked = QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas;
                chkTotalErase.Visibility = Visibility.Visible;               
            }
            else
            {
                IamDelDrives = false;
            }
            if (!backgroundWorker.IsBusy)
            {
                // Progress is shown and the option boxes and refresh button are disabled until
                // RunWorkerCompleted posts their re-enable.
                Progressparent.Visibility = Visibility.Visible;
                chkShowUnpartitionedAreas.IsEnabled = false;
                chkTotalErase.IsEnabled = false;
                RefreshButton.IsEnabled = false;
                if (!backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync(forceReRead);
                }
            }
            if (TasksToExecute.Count != 0)
            {
                // Checking the box in code raises chkTotalErase_Checked, which selects every grid
                // on a disk that is not USB, virtual or VHD.
                if (QUALERIO.Function.Properties.Settings.Default.TotalErase)
                {
                    drives.chkTotalErase.IsChecked = true;
                }
            }
        }


        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the user has changed the selection, the merged selection of the static instance
            // is restored. Otherwise, if tasks are queued, either every fixed-disk grid or the
            // first marked task's targets are selected. Posting at ContextIdle lets the rows from
            // the new view model be generated before selection is applied.
            if (MainWindow.main.IsDirty == true)
            {
                // Re-Select what was selected by the user - this is the only way we could detect it.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(() =>
                        {
                            ReSelect(drives.SelectedDrivesAndPartitions);
                        }));
            }
            else
            {
                // Re-Select what was already selected because this page was loaded before and now this work was resetted
                if (TasksToExecute.Count != 0)
                {
                    if (QUALERIO.Function.Properties.Settings.Default.TotalErase)
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                        new Action(() =>
                            {
                                ReSelectAll();
                            }));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                        new Action(() =>
                            {
                                // Only the first task in MarkedForExecution supplies targets; any
                                // others are not consulted here.
                                ReSelect(TasksToExecute.MarkedForExecution[0].PredefinedAndUserTargetObjects);
                            }));
                    }
                                        
                }
            }

            // Queued after the reselect at the same priority, so the dispatcher runs it
            // afterwards, in order.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
               new Action(() =>
               {
                   Progressparent.Visibility = Visibility.Collapsed;
                   chkShowUnpartitionedAreas.IsEnabled = true;
                   // In trial mode the box stays disabled and a note is appended to its label
                   // instead.
                   if (!Constants.RegistrationData.pbIsTrial)
                   {
                       chkTotalErase.IsEnabled = true;
                   }
                   else
                   {
                       // Trial, TotalErase is disabled
                       chkTotalErase.Content = chkTotalErase.Content + Pages.PageStrings.OnlyAvailableWithLicense;
                   }
                   RefreshButton.IsEnabled = true;
               }));
        }

        /// <summary>
        /// Runs on the worker thread and writes partitions and the view model. On the drive
        /// deletion page the second argument is the inverse of ShowUnpartitionedAreas, so a true
        /// setting passes false; the other page always passes true, true.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (IamDelDrives)
            {
                partitions = PartitionModel.partitionCollection(false, !QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas, false, false);
                model.UpdateViewModel(partitions);
            }
            else
            {
                partitions = PartitionModel.partitionCollection(true, true, false, false);
                model.UpdateViewModel(partitions);
            }
            forceReRead = false;
        }

        // Restore the selection of the given drives and partitions in the grids
        internal void ReSelect(Collection<XmlFileSystemObject> predefinedAndUserTargetObjects)
        {
            try
            {
                // Searches every DataGrid under the main window, not only this control. Selecting
                // rows raises drivegrid_SelectionChanged, so SelectedDrives is rebuilt through the
                // normal add path. Any exception ends the loop, is logged and skips enabling Next.
                List<DataGrid> ar = Helper.GetVisualChildCollection<DataGrid>(MainWindow.main);
                foreach (XmlFileSystemObject src in predefinedAndUserTargetObjects)
                {
                    switch (src.ObjectType)
                    {
                        case XmlFileSystemObjectType.Drive:
                            foreach (var dg in ar)
                            {
                                // A grid is matched to a disk by the disk of its first row; an
                                // empty grid matches none.
                                if (dg.Items.Count != 0 && ((DriveCollectionViewModel.Partition)dg.Items[0]).Item.DiskId == src.DiskId)
                                {
                                    dg.SelectAll(); // Select everything
                                    break;
                                }
                            }
                            break;
                        // Each partition entry selects, in its disk's grid, every row whose object
                        // is anywhere in the input list. Several entries for one disk therefore
                        // repeat the same selection.
                        case XmlFileSystemObjectType.Partition:
                            foreach (var dg in ar)
                            {
                                if (dg.Items.Count != 0 && ((DriveCollectionViewModel.Partition)dg.Items[0]).Item.DiskId == src.DiskId)
                                {
                                    foreach (DriveCollectionViewModel.Partition p in dg.Items)
                                    {
                                        // Membership uses the collection's equality on
                                        // XmlFileSystemObject.
                                        if (predefinedAndUserTargetObjects.Contains(p.Item))
                                        {
                                            dg.SelectedItems.Add(p);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                Helper.EnableNextButton();
            }
            catch (Exception ex)
            {
                FunctionCore.Helper.LogException(ex);
            }
        }

        /// <summary>
        /// Selects every non-empty grid whose first row lies on a disk that is not USB, virtual or
        /// VHD, the same test the total-erase handler applies.
        /// </summary>
        internal void ReSelectAll()
        {
            try
            {
                List<DataGrid> ar = Helper.GetVisualChildCollection<DataGrid>(MainWindow.main);
                foreach (var dg in ar)
                {
                    if (dg.Items.Count == 0)
                    {
                        continue;
                    }
                    XmlFileSystemObject src = ((DriveCollectionViewModel.Partition)dg.Items[0]).Item;
                    if (src.BusType != XmlBusType.USB && src.DiskType != XmlDiskType.Virtual_Disk && src.DiskType != XmlDiskType.VHD_Disk)
                    {
                        dg.SelectAll(); // Select everything
                    }
                }
                Helper.EnableNextButton();
            }
            catch (Exception ex)
            {
                FunctionCore.Helper.LogException(ex);
            }
        }


        /// <summary>
        /// Collect Selected Objects
        /// </summary>
        public Collection<XmlFileSystemObject> SelectedDrivesAndPartitions
        {
            get
            {
                Collection<XmlFileSystemObject> newc = new Collection<XmlFileSystemObject>();
                // Walks the raw selection in pick order and merges it. A disk entry is kept only
                // when all its partitions are selected, and it then replaces them. A partition is
                // dropped when its disk's entry is already in the result. Example: [A, B, Disk1]
                // with A and B being disk 1's partitions gives [A], then [A, B], then [Disk1].
                // [Disk1, A, B] also gives [Disk1]. A disk entry whose partitions are not all
                // selected is dropped, and its selected partitions remain.
                foreach (XmlFileSystemObject obj in SelectedDrives)
                {
                    if (SelectedDrives.Count != 0)
                    {
                        if (obj.ObjectType.Equals(XmlFileSystemObjectType.Drive) &&
                            AllRegionsOfDiskSelected(obj.DiskId))
                        {
                            newc.Add(obj);
                            List<XmlFileSystemObject> remove = new List<XmlFileSystemObject>();
                            // The matches are gathered first because newc cannot be changed while
                            // it is being enumerated.
                            foreach (XmlFileSystemObject nobj in newc)
                            {
                                if (nobj.ObjectType == XmlFileSystemObjectType.Partition &&
                                    nobj.DiskId == obj.DiskId)
                                {
                                    remove.Add(nobj);
                                }
                            }
                            for (int i = remove.Count - 1; i >= 0; i--)
                            {
                                newc.Remove(remove[i]);
                            }
                        }
                        else if (obj.ObjectType.Equals(XmlFileSystemObjectType.Partition))
                        {
                            bool add = true;
                            foreach (XmlFileSystemObject nobj in newc)
                            {
                                if (nobj.ObjectType == XmlFileSystemObjectType.Drive &&
                                    nobj.DiskId == obj.DiskId)
                                {
                                    add = false;
                                }
                            }
                            if (add)
                            {
                                newc.Add(obj);
                            }
                        }
                    }
                }
                return newc;
            }
        }

        public Collection<XmlFileSystemObject> SelectedPartitions
        {
            get
            {
                // Returns only the partition entries in pick order, without the disk merging done
                // by SelectedDrivesAndPartitions.
                Collection<XmlFileSystemObject> newc = new Collection<XmlFileSystemObject>();
                foreach (XmlFileSystemObject obj in SelectedDrives)
                {
                    if (obj.ObjectType == XmlFileSystemObjectType.Partition)
                    {
                        newc.Add(obj);
                    }
                }
                return newc;
            }
        }

        /// <summary>
        /// Set on each load from the page check; DoWork and RefreshMe branch on it.
        /// </summary>
        public bool IamDelDrives { get; private set; }

        /// <summary>
        /// List of all the Partitions.
        /// </summary>
        public ObservableCollection<XmlFileSystemObject> partitions { get; private set; }

        /// <summary>
        /// Set true when a USB grid is seen while adding selections or checking total erase;
        /// nothing in this control sets it back to false.
        /// </summary>
        public bool USBDrivesExist {get; private set;}

        /// <summary>
        /// This method refreshes this GUI
        /// </summary>
        internal void RefreshMe(bool hideSelectionOfDrives, bool hideSelectionOfVolumes)
        {
            // The controls are disabled here and re-enabled only by a later RunWorkerCompleted.
            // The selection is stored on the host page before its reload so the picked objects
            // carry over.
            Progressparent.Visibility = Visibility.Visible;
            chkShowUnpartitionedAreas.IsEnabled = false;
            chkTotalErase.IsEnabled = false;
            RefreshButton.IsEnabled = false;
            if (IamDelDrives)
            {
                DelDrivesPage.SelectedDrives = SelectedDrives;
                DelDrivesPage.DrivesPage.reload();
            }
            else
            {
                // DelFreeSpacePage
                DelFreeSpacePage.SelectedDrives = SelectedDrives;
                DelFreeSpacePage.FreeSpacePage.reload();
            }
        }

        private bool AllRegionsOfDiskSelected(int diskId)
        {
            // Only Partition entries on the disk count, and it returns false at the first
            // unselected one. Example: disk 2 with C selected and D not gives false at D. A disk
            // with no listed partitions gives true.
            foreach (XmlFileSystemObject xfso in partitions)
            {
                if (xfso.DiskId == diskId &&
                    !SelectedDrives.Contains(xfso))
                {
                    if (xfso.ObjectType.Equals(XmlFileSystemObjectType.Partition))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// List of all "Selected" ListBoxItems
        /// </summary>
        public void AddSelectedItems(System.Collections.IList AddedItems)
        {
            // Each row's object is added only once, even if the same row arrives again.
            foreach (DriveCollectionViewModel.Partition item in AddedItems)
            {
                if (!SelectedDrives.Contains(item.Item))
                {
                    SelectedDrives.Add(item.Item);
                }
            }
            MainWindow.main.IsDirty = true;
            Helper.EnableNextButton();
            // Total erase is checked only when every grid on a fixed disk, meaning not USB,
            // virtual or VHD, is fully selected. The first partly selected fixed grid ends the
            // method. Empty grids pass the count test, so Items[0] is never read for them.
            foreach (DataGrid dg in Helper.GetVisualChildCollection<DataGrid>(this))
            {
                if (dg.SelectedItems.Count != dg.Items.Count)
                {
                    XmlFileSystemObject xfso = ((DriveCollectionViewModel.Partition)dg.Items[0]).Item;
                    if (xfso.BusType == XmlBusType.USB)
                    {
                        USBDrivesExist = true;
                    }
                    else if (xfso.DiskType != XmlDiskType.Virtual_Disk && xfso.DiskType != XmlDiskType.VHD_Disk)
                    {
                        return;
                    }
                }
            }
            if (IamDelDrives)
            {
                chkTotalErase.IsChecked = true;
                QUALERIO.Function.Properties.Settings.Default.TotalErase = true;
                QUALERIO.Function.Properties.Settings.Default.Save();
            }
        }



        /// <summary>
        /// Called from the selection handler when a grid becomes fully selected; it records the
        /// disk entry next to its partition rows.
        /// </summary>
        private void AddSelectedItems(DriveCollectionViewModel.Disk item)
        {
            if (!SelectedDrives.Contains(item.Item))
            {
                SelectedDrives.Add(item.Item);
            }
            MainWindow.main.IsDirty = true;
            Helper.EnableNextButton();
        }

        public void RemoveSelectedItems(System.Collections.IList RemovedItems)
        {
            // Unchecking total erase with UnCheckAll false keeps the Unchecked handler from
            // clearing every grid. The Unchecked event only fires if the box was checked.
            foreach (DriveCollectionViewModel.Partition partition in RemovedItems)
            {
                SelectedDrives.Remove(partition.Item);
                if (partition.Item.BusType != XmlBusType.USB &&
                    partition.Item.DiskType != XmlDiskType.Virtual_Disk &&
                    partition.Item.DiskType != XmlDiskType.VHD_Disk)
                {
                    UnCheckAll = false;
                    chkTotalErase.IsChecked = false;
                    QUALERIO.Function.Properties.Settings.Default.TotalErase = false;
                    QUALERIO.Function.Properties.Settings.Default.Save();
                    UnCheckAll = true;
                }
            }
            // An empty selection disables Next and clears the dirty flag, so leaving the page no
            // longer counts as a change.
            if (SelectedDrives.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Removes only the disk entry; its partition rows stay selected. The selection handler
        /// calls it when a grid stops being fully selected.
        /// </summary>
        public void RemoveSelectedDisk(XmlFileSystemObject item)
        {
            SelectedDrives.Remove(item);
        }

        public void RemoveSelectedItems(XmlFileSystemObject item)
        {
            // For a disk, the matching view model is deselected, and its system or offline-only
            // partitions go through the partition branch by recursion. The method then returns
            // without touching SelectedDrives directly.
            if (item.ObjectType.Equals(XmlFileSystemObjectType.Drive))
            {
                List<DataGrid> ar = Helper.GetVisualChildCollection<DataGrid>(this);
                foreach (DriveCollectionViewModel.Disk dcvm in model.Disks)
                {
                    if (item.DiskId.Equals(dcvm.Item.DiskId))
                    {
                        dcvm.IsSelected = false;
                        foreach (DriveCollectionViewModel.Partition dcvm2 in dcvm.Partitions)
                        {
                            if (dcvm2.Item.IsSystemDrive || dcvm2.Item.IsOnlyDestructableOffline)
                            {
                                RemoveSelectedItems(dcvm2.Item);
                            }
                        }
                        return;
                    }
                }
            }
            else
            {
                List<DataGrid> ar = Helper.GetVisualChildCollection<DataGrid>(this);
                foreach (DataGrid dg in ar)
                {
                    foreach (DriveCollectionViewModel.Partition partition in dg.Items)
                    {
                        // Deselecting the row raises drivegrid_SelectionChanged, which removes the
                        // object through the list overload. So the direct removal below runs only
                        // when no shown selected row holds the item, or no disk view model
                        // matches.
                        if (partition.Item == item && dg.SelectedItems.Contains(partition))
                        {
                            dg.SelectedItems.Remove(partition);
                            return;
                        }
                    }
                }
            }
            SelectedDrives.Remove(item);
            if (item.BusType != XmlBusType.USB &&
                item.DiskType != XmlDiskType.Virtual_Disk &&
                item.DiskType != XmlDiskType.VHD_Disk)
            {
                UnCheckAll = false;
                chkTotalErase.IsChecked = false;
                QUALERIO.Function.Properties.Settings.Default.TotalErase = false;
                QUALERIO.Function.Properties.Settings.Default.Save();
                UnCheckAll = true;
            }
            if (SelectedDrives.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        public void RefreshButton_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The policy flags are inverted so that they arrive as RefreshMe's hide parameters.
            RefreshMe(!FunctionCore.SettingsClass.Policy_AllowDriveErase, !FunctionCore.SettingsClass.Policy_AllowVolumeErase);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        public void chkShowUnpartitionedAreas_Checked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Returns when box and setting already agree. This covers the load handler assigning
            // the saved value, which would otherwise save again and start a reload.
            if (chkShowUnpartitionedAreas.IsChecked == QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas = true;
            QUALERIO.Function.Properties.Settings.Default.Save();
            RefreshMe(!FunctionCore.SettingsClass.Policy_AllowDriveErase, !FunctionCore.SettingsClass.Policy_AllowVolumeErase);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        public void chkShowUnpartitionedAreas_Unchecked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guard as the Checked handler, for a false saved value.
            if (chkShowUnpartitionedAreas.IsChecked == QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            QUALERIO.Function.Properties.Settings.Default.ShowUnpartitionedAreas = false;
            QUALERIO.Function.Properties.Settings.Default.Save();
            RefreshMe(!FunctionCore.SettingsClass.Policy_AllowDriveErase, !FunctionCore.SettingsClass.Policy_AllowVolumeErase);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void chkTotalErase_Checked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Selects every non-empty grid on a fixed disk and saves TotalErase true for each one
            // found; with no such grid the setting is not written here. The selections flow
            // through drivegrid_SelectionChanged into SelectedDrives. Exceptions are discarded.
            try
            {
                foreach (DataGrid dg in Helper.GetVisualChildCollection<DataGrid>(this))
                {
                    if (dg.Items.Count == 0)
                    {
                        continue;
                    }
                    XmlFileSystemObject xfso = ((DriveCollectionViewModel.Partition)dg.Items[0]).Item;
                    if (xfso.BusType == XmlBusType.USB)
                    {
                        USBDrivesExist = true;
                    }
                    else if (xfso.DiskType != XmlDiskType.Virtual_Disk && xfso.DiskType != XmlDiskType.VHD_Disk)
                    {
                        dg.SelectAll();
                        UnCheckAll = true;
                        QUALERIO.Function.Properties.Settings.Default.TotalErase = true;
                        QUALERIO.Function.Properties.Settings.Default.Save();
                    }
                }
            }
            catch { }
        }

        private void chkTotalErase_Unchecked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // A user uncheck clears every grid, USB and virtual ones included. An uncheck made by
            // the remove methods arrives with the flag false, keeps the selection, and sets the
            // flag back. The setting is saved false either way.
            if (UnCheckAll)
            {
                foreach (DataGrid dg in Helper.GetVisualChildCollection<DataGrid>(this))
                {
                    dg.UnselectAll();
                }
            }
            else
            {
                UnCheckAll = true;
            }
            QUALERIO.Function.Properties.Settings.Default.TotalErase = false;
            QUALERIO.Function.Properties.Settings.Default.Save();
        }

        private void drivegrid_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // First keeps the disk view model in step: a fully selected grid marks its disk
                // selected and expanded and records the disk entry; any other state clears both.
                // The disk is matched by the DiskId of the grid's first row. Example: with 2 of 3
                // rows selected, picking the third gives 3 == 3 and adds the disk; dropping one
                // gives 2 != 3 and removes it.
                if ((sender as DataGrid).SelectedItems.Count == (sender as DataGrid).Items.Count)
                {
                    foreach (DriveCollectionViewModel.Disk dcvm in Helper.FindVisualParent<ItemsControl>((DependencyObject)sender).Items)
                    {
                        if (((DriveCollectionViewModel.Partition)(sender as DataGrid).Items[0]).Item.DiskId == dcvm.Item.DiskId)
                        {
                            dcvm.IsSelected = true;
                            dcvm.IsCollapsed = false;
                            drives.AddSelectedItems(dcvm);
                        }
                    }
                }
                else
                {
                    foreach (DriveCollectionViewModel.Disk dcvm in Helper.FindVisualParent<ItemsControl>((DependencyObject)sender).Items)
                    {
                        if (((DriveCollectionViewModel.Partition)(sender as DataGrid).Items[0]).Item.DiskId == dcvm.Item.DiskId)
                        {
                            dcvm.IsSelected = false;
                            dcvm.IsCollapsed = false;
                            drives.RemoveSelectedDisk(dcvm.Item);
                        }
                    }
                }
                // A change with no added items is treated as a pure removal. Disabled rows are
                // left out of a copy, since the event's own list can't be changed.
                if (e.AddedItems.Count != 0)
                {
                    System.Collections.ArrayList addedItems = new System.Collections.ArrayList(e.AddedItems);
                    foreach (DriveCollectionViewModel.Partition partition in e.AddedItems)
                    {
                        if (partition.Item.ObjectIsDisabled)
                        {
                            addedItems.Remove(partition);
                        }
                    }
                    drives.AddSelectedItems(addedItems);
                }
                else
                {
                    drives.RemoveSelectedItems(e.RemovedItems);
                }
            }
            catch { }
        }

        private void MyCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender's nearest ItemsControl ancestor is taken as the disk list. Each
                // selected disk's grid is found by the template name "dg" and fully selected,
                // which adds its rows through the selection handler. A missing container or grid
                // makes the whole handler stop silently.
                ItemsControl list = Helper.FindVisualParent<ItemsControl>((DependencyObject)sender);
                foreach (DriveCollectionViewModel.Disk dcvm in list.Items)
                {
                    if (dcvm.IsSelected)
                    {
                        ContentPresenter cp = (ContentPresenter)list.ItemContainerGenerator.ContainerFromItem(dcvm);
                        DataGrid dg = (DataGrid)cp.ContentTemplate.FindName("dg", cp);
                        dg.SelectAll();
                    }
                }
            }
            catch
            {
            }
        }

        private void Window_KeyDown(System.Object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F5 reuses the refresh button handler; KeyEventArgs derives from RoutedEventArgs, so
            // it can be passed on.
            if (e.Key == Key.F5)
            {
                RefreshButton_Click(sender, e);
            }
            // Marking Tab as handled stops it from moving focus out of this control.
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }
    }
}
