/*
 * Runs the page where the user picks whole disks and partitions to erase. On load it sets the
 * title, the description text and the page buttons. On Next, ApplyChanges copies the selection
 * from the shared DriveList into the DiskErase singleton, queues or removes the disk-erase task,
 * and navigates to the method chooser. The checks run in a fixed order: the trial data-volume
 * limit, then the secure-erase confirmation when total erase is ticked outside PE, then a per-item
 * system or offline-only drive check. The static checkOnce flag links these steps, and
 * Next_clicked stays on this page whenever ApplyChanges returns false.
 */
using FunctionCore;
using QUALERIO.Controls;
using QUALERIO.Function;
using QUALERIO.NavigationAction;
using QUALERIO.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for DelDrivesPage.xaml
    /// </summary>
    public partial class DelDrivesPage : Page
    {
        /// <summary>
        /// Set true at the start of each ApplyChanges pass and cleared once a SecurityForm is
        /// accepted or shown, so the per-item CheckForSystemDrive calls are skipped for the rest of
        /// that pass.
        /// </summary>
        public static bool checkOnce = false;
        /// <summary>
        /// Static, so it outlives page instances; reload passes it to each new DriveList it builds.
        /// </summary>
        public static ObservableCollection<XmlFileSystemObject> SelectedDrives = new ObservableCollection<XmlFileSystemObject>();
        /// <summary>
        /// Points to the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static DelDrivesPage DrivesPage;

        public DelDrivesPage()
        {
            // The wait cursor stays until a later step sets it back to Arrow, such as the end of
            // ApplyChanges or a failed Next_clicked.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            InitializeComponent();
            DrivesPage = this;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.Del_drives);

                // In the DiskErase edition the description ends with a period instead of the
                // go-back hint, matching the Back button being collapsed below.
                if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition)
                {
                    DescTB.Text = PageStrings.DescDrives + PageStrings.DescChooseMethod
                        + PageStrings.DescSetTotalErase + ".";
                }
                else
                {
                    DescTB.Text = PageStrings.DescDrives + PageStrings.DescChooseMethod
                        + PageStrings.DescSetTotalErase + PageStrings.DescChooseMethodOrGoBack;
                }
                Helper.LoadPageButtons();

                // BackButton is looked up by name in the main window, not in this page.
                if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition)
                    (Helper.FindElement("BackButton", MainWindow.main) as Button).Visibility = System.Windows.Visibility.Collapsed;

            }
            catch (System.ArgumentOutOfRangeException)
            {


            }

            // Runs whether or not the try block ended in the swallowed
            // ArgumentOutOfRangeException.
            Helper.FlushMouseMessages();
        }

        /// <summary>
        /// Swaps the current DriveList in DrivesGrid for a new one built from SelectedDrives and
        /// puts it in the grid's last row; for example, with three row definitions it lands in row
        /// 2.
        /// </summary>
        public void reload()
        {
            int loc = DrivesGrid.Children.IndexOf(DriveList.drives);
            DrivesGrid.Children.RemoveAt(loc);
            DriveList temp = new DriveList(true, SelectedDrives);
            DrivesGrid.Children.Add(temp);
            Grid.SetRow(temp, DrivesGrid.RowDefinitions.Count - 1);
        }

        /// <summary>
        /// Returns true once the selection is copied into DiskErase and the task list is updated.
        /// Returns false when a check or dialog stops it, and Next_clicked then keeps this page
        /// shown.
        /// </summary>
        public bool ApplyChanges()
        {
            //Check if the trial user has more than 2GB of selected data
            if (Constants.RegistrationData.pbIsTrial && MainWindow.ProductName == Properties.Resources.DiskEraseEdition && getDataVolume() >= 2200000000)
            {
                CustomMessageWindow cmw = new CustomMessageWindow(PageStrings.Trial2GBWarning, true, false, false);
                cmw.ShowDialog();
                // The registration is read again only when the warning window returns a result; a
                // window closed with no result lets the pass continue with the current selection.
                if (cmw.DialogResult != null)
                {
                    Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                    // A user who is still on trial, or who may not continue, loses the whole
                    // DiskErase selection and the pass stops.
                    if (!Constants.RegistrationData.pbCanContinue || Constants.RegistrationData.pbIsTrial)
                    {
                        DiskErase.Instance.ClearUserSelectedItems();
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                        return false;
                    }
                }
            }

            checkOnce = true;
            //Invoke Secure Erase validation window
            if (DriveList.drives.chkTotalErase.IsChecked == true && !FunctionCore.Helper.AmIPE())
            {
                // Declining ends the pass before DiskErase is touched. Accepting clears checkOnce,
                // so the loop below skips CheckForSystemDrive.
                SecurityForm sc = new SecurityForm(true);
                if (!(bool)sc.ShowDialog())
                    return false;
                checkOnce = false;
            }

            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // The DiskErase selection is rebuilt from scratch on each pass; an item that fails
            // CheckForSystemDrive ends the loop, leaving only the items added before it.
            DiskErase.Instance.ClearUserSelectedItems();
            foreach (XmlFileSystemObject o in UserSelectedFileSystemObjects)
            {
                if (checkOnce && !FunctionCore.Helper.AmIPE() && !CheckForSystemDrive(o))
                    return false;
                DiskErase.Instance.AddUserSelectedFileSystemObject(o);
            }
            // With items selected the task is queued, and if TasksToExecute.Add refuses it the
            // selection is dropped. With nothing selected the task is removed, so no empty erase
            // stays queued.
            if (DiskErase.Instance.UserSelectedItemCount > 0)
            {
                if (!TasksToExecute.Add(Function.Task.DiskEraseTask.Instance))
                {
                    DiskErase.Instance.ClearUserSelectedItems();
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    return false;
                }
            }
            else if (DiskErase.Instance.UserSelectedFileSystemObjects.Count == 0)
                TasksToExecute.Remove(Function.Task.DiskEraseTask.Instance);
            MainWindow.main.IsDirty = false;

            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            return true;
        }

        /// <summary>
        /// Sums the sizes of selected disks and partitions in selection order; other object types
        /// add nothing. A disk first subtracts any already-counted selected partitions with its
        /// DiskId. Example: partition P1 of disk 0 (100) then disk 0 (500) gives 100, then 100 −
        /// 100 + 500 = 500.
        /// </summary>
        private long getDataVolume()
        {
            long sum = 0;
            List<XmlFileSystemObject> tempList = new List<XmlFileSystemObject>();
            List<XmlFileSystemObject> tempList2 = new List<XmlFileSystemObject>();
            foreach (XmlFileSystemObject o in UserSelectedFileSystemObjects)
            {
                if (o.ObjectType == XmlFileSystemObjectType.Disk)
                {
                    if (tempList2.Count != 0)
                    {
                        foreach (XmlFileSystemObject o2 in tempList2)
                        {
                            if (o2.DiskId == o.DiskId && UserSelectedFileSystemObjects.Contains(o2))
                                sum -= o2.Size;
                        }
                    }
                    sum += o.Size;
                    tempList.Add(o);
                    continue;
                }
                if (o.ObjectType == XmlFileSystemObjectType.Partition)
                {
                    if (tempList.Count != 0)
                    {
                        foreach (XmlFileSystemObject o2 in tempList)
                        {
                            if (o2.DiskId == o.DiskId && !UserSelectedFileSystemObjects.Contains(o2))
                            {
                                sum += o.Size;
                                tempList2.Add(o);
                            }
                        }
                    }
                    else
                    {
                        sum += o.Size;
                        tempList2.Add(o);
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Returns true when the item may stay selected. In the trial DiskErase edition, a system
        /// or offline-only partition, or a disk holding one, brings up the no-trial warning.
        /// Otherwise an offline-only partition, or a disk holding one, needs a SecurityForm
        /// confirmation. Some refusal paths also drop the item from the DriveList.
        /// </summary>
        private bool CheckForSystemDrive(XmlFileSystemObject o)
        {
            // Partition list from the DriveList; disks are matched to their partitions through
            // DiskId.
            ObservableCollection<XmlFileSystemObject> allDrives = DriveList.drives.partitions;

            #region Secured Trial Mode
            if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition && Constants.RegistrationData.pbIsTrial)
            {
                if (o.ObjectType == XmlFileSystemObjectType.Disk)
                {
                    foreach (XmlFileSystemObject o2 in allDrives)
                    {
                        if (o2.DiskId == o.DiskId)
                        {
                            if (o2.IsSystemDrive || o2.IsOnlyDestructableOffline)
                            {
                                CustomMessageWindow cmw = new CustomMessageWindow(PageStrings.NoTrialWarning, true, false, false);
                                cmw.ShowDialog();
                                if (cmw.DialogResult != null)
                                {
                                    Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                                    if (!Constants.RegistrationData.pbCanContinue || Constants.RegistrationData.pbIsTrial)
                                    {
                                        DriveList.drives.RemoveSelectedItems(o);
                                        return false;
                                    }
                                }
                                // Even after a successful re-registration this disk path returns
                                // false, so the pass stops and Next must be pressed again.
                                return false;
                            }
                        }
                    }
                    return true;
                }
                if (o.IsSystemDrive || o.IsOnlyDestructableOffline)
                {
                    CustomMessageWindow cmw = new CustomMessageWindow(PageStrings.NoTrialWarning, true, false, false);
                    cmw.ShowDialog();
                    // On this partition path, a successful re-registration keeps the partition
                    // (true), while a window closed with no result removes it.
                    if (cmw.DialogResult != null)
                    {
                        Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                        if (!Constants.RegistrationData.pbCanContinue || Constants.RegistrationData.pbIsTrial)
                        {
                            foreach (XmlFileSystemObject o2 in allDrives)
                            {
                                if (o2.DiskId == o.DiskId && o2.IsSystemDrive || o2.IsOnlyDestructableOffline)
                                {
                                    DriveList.drives.RemoveSelectedItems(o);
                                    return false;
                                }
                            }
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        DriveList.drives.RemoveSelectedItems(o);
                        return false;
                    }
                }
                return true;
            }
            #endregion
            else
            {
                if (o.ObjectType == XmlFileSystemObjectType.Disk)
                {
                    foreach (XmlFileSystemObject o2 in allDrives)
                    {
                        if (o2.DiskId == o.DiskId)
                        {
                            if (o2.IsOnlyDestructableOffline)
                            {
                                SecurityForm sf = new SecurityForm(false);
                                // Cleared before the dialog is shown, so if it is accepted, later
                                // items in the same loop are not checked again.
                                checkOnce = false;
                                if (!(bool)sf.ShowDialog())
                                {
                                    DriveList.drives.RemoveSelectedItems(o);
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                }
                if (o.IsOnlyDestructableOffline)
                {
                    SecurityForm sf = new SecurityForm(false);
                    checkOnce = false;
                    if (!(bool)sf.ShowDialog())
                    {
                        foreach (XmlFileSystemObject o2 in allDrives)
                        {
                            if (o2.DiskId == o.DiskId && o2.IsSystemDrive || o2.IsOnlyDestructableOffline)
                            {
                                DriveList.drives.RemoveSelectedItems(o);
                                return false;
                            }
                        }
                        return false;
                    }
                    return true;
                }
                return true;
            }
        }

        /// <summary>
        /// Live view of the DriveList's current selection, read by both ApplyChanges and
        /// getDataVolume.
        /// </summary>
        public Collection<XmlFileSystemObject> UserSelectedFileSystemObjects
        {
            get { return DriveList.drives.SelectedDrivesAndPartitions; }
        }

        public static int HelpTopicId 
        { 
            // Always 4; the setter discards any assigned value.
            get { return 4; }
            set { }
        }

        public void Next_clicked()
        {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                if (ApplyChanges())
                {
                    MainWindow.main._mainFrame.Navigate(new MethodChooserPage());
                }
                else
                {
                    
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    // On failure the page navigates to this same instance, so the selection stays
                    // on screen.
                    MainWindow.main._mainFrame.Navigate(this);
                }
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the page first, then passes the same click on to the DriveList's own
            // handler.
            this.Refresh();
            DriveList.drives.RefreshButton_Click(sender, e);
        }
    }
}
