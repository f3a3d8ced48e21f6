/*
 * Turns a flat list of file-system entries into a bindable tree of disks, each holding its
 * partitions, with icons chosen from bus and disk type. UpdateViewModel hands the list to
 * CreateCollections, which for every disk entry picks an icon, scans the whole list again for
 * partitions with the same DiskId and adds the finished Disk to Disks. One static lock guards
 * partition and disk additions, and it is registered with WPF for Disks so that collection can be
 * changed off the UI thread. The two commands flip a disk's collapsed and selected flags for the
 * view.
 */
using FunctionCore;
using QUALERIO.Function;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace QUALERIO
{
    internal class DriveCollectionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every view model shares this one lock, and it is the same lock Disk.AddData
        /// takes through the nested class's access to outer private members.
        /// </summary>
        private static object _syncLock = new object();

        /// <summary>
        /// One disk entry plus its partitions; only IsCollapsed and IsSelected raise
        /// PropertyChanged, so the view updates when the commands flip them, while the other
        /// properties notify nothing when they change.
        /// </summary>
        public class Disk : INotifyPropertyChanged
        {
            private bool _isCollapsed;
            private bool _isSelected;

            public Disk(XmlFileSystemObject item, ObservableCollection<Partition> partitions, BitmapSource source, BitmapSource warningsource)
            {
                Partitions = partitions;
                Item = item;
                ImageSource = source;
                WarningImageSource = warningsource;
                IsCollapsed = false;
                IsSelected = false;
            }

            public XmlFileSystemObject Item { get; set; }
            public BitmapSource ImageSource { get; set; }
            public BitmapSource WarningImageSource { get; set; }
            public ObservableCollection<Partition> Partitions { get; set; }
            /// <summary>
            /// Only AddData updates this, so it stays 0 for partitions passed in through the
            /// constructor, and it changes without any PropertyChanged notification.
            /// </summary>
            public int Count { get; private set; }
            public bool IsCollapsed { get { return _isCollapsed; } set { _isCollapsed = value; OnPropertyChanged("IsCollapsed"); } }
            public bool IsSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged("IsSelected"); } }


            public event PropertyChangedEventHandler PropertyChanged;

            public void AddData(Partition item)
            {
                lock (_syncLock)
                {
                    // Contains compares references, as Partition does not override Equals, so each
                    // newly created Partition is added and only the same instance given twice is
                    // skipped.
                    if (!Partitions.Contains(item))
                    {
                        Partitions.Add(item);
                    }
                }

                Count = Partitions.Count;
            }

            /// <summary>
            /// Sets ImageSource and WarningImageSource from the disk's type and comment. Any
            /// exception is swallowed.
            /// </summary>
            public void SetImage()
            {
                try
                {
                    System.Windows.Controls.Image drivetypeImage = new System.Windows.Controls.Image();

                    // USB is tested first, so a USB solid-state drive gets the USB icon; any disk
                    // type not listed falls through to the HDD icon.
                    if (Item.BusType == XmlBusType.BusTypeUsb)
                    {
                        Helper.SetImageSource(drivetypeImage, "USBIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.SolidState)
                    {
                        Helper.SetImageSource(drivetypeImage, "SSDIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.Floppy)
                    {
                        Helper.SetImageSource(drivetypeImage, "FloppyIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.CD)
                    {
                        Helper.SetImageSource(drivetypeImage, "CDIcon");
                    }
                    else
                    {
                        Helper.SetImageSource(drivetypeImage, "HDDIcon");
                    }

                    System.Windows.Controls.Image warningImage = new System.Windows.Controls.Image();

                    // A null comment leaves warningImage without a source, so WarningImageSource
                    // becomes null; text equal to Strings.SolidEraseSupported gets the solid-erase
                    // icon and any other text the warning icon.
                    if (Item.CommentText != null && Item.CommentText != Strings.SolidEraseSupported)
                    {
                        Helper.SetImageSource(warningImage, "WarningIconDrives");
                    }
                    if (Item.CommentText != null && Item.CommentText == Strings.SolidEraseSupported)
                    {
                        Helper.SetImageSource(warningImage, "SolidEraseIcon");
                    }
                    // Both properties are assigned only after every lookup has succeeded, so if an
                    // exception is thrown earlier they keep their previous values; neither
                    // assignment raises PropertyChanged.
                    ImageSource = (BitmapSource)drivetypeImage.Source;
                    WarningImageSource = (BitmapSource)warningImage.Source;
                }
                catch (Exception)
                {
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// One partition entry; IsShown starts true and is the only property here that raises
        /// PropertyChanged.
        /// </summary>
        public class Partition : INotifyPropertyChanged
        {
            private string _searchStr;
            private bool _isShown = true;

            public Partition() { }

            public XmlFileSystemObject Item { get; set; }
            public BitmapSource ImageSource { get; set; }
            public BitmapSource WarningImageSource { get; set; }
            public bool IsShown { get { return _isShown; } set { _isShown = value; OnPropertyChanged("IsShown"); } }

            /// <summary>
            /// Uses the same icon choice as Disk.SetImage, applied to this partition's own entry,
            /// and leaves both image properties unchanged when an exception is swallowed.
            /// </summary>
            public void SetImage()
            {
                try
                {
                    System.Windows.Controls.Image drivetypeImage = new System.Windows.Controls.Image();

                    if (Item.BusType == XmlBusType.BusTypeUsb)
                    {
                        Helper.SetImageSource(drivetypeImage, "USBIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.SolidState)
                    {
                        Helper.SetImageSource(drivetypeImage, "SSDIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.Floppy)
                    {
                        Helper.SetImageSource(drivetypeImage, "FloppyIcon");
                    }
                    else if (Item.DiskType == XmlDiskType.CD)
                    {
                        Helper.SetImageSource(drivetypeImage, "CDIcon");
                    }
                    else
                    {
                        Helper.SetImageSource(drivetypeImage, "HDDIcon");
                    }

                    System.Windows.Controls.Image warningImage = new System.Windows.Controls.Image();

                    if (Item.CommentText != null && Item.CommentText != Strings.SolidEraseSupported)
                    {
                        Helper.SetImageSource(warningImage, "WarningIconDrives");
                    }
                    if (Item.CommentText != null && Item.CommentText == Strings.SolidEraseSupported)
                    {
                        Helper.SetImageSource(warningImage, "SolidEraseIcon");
                    }
                    ImageSource = (BitmapSource)drivetypeImage.Source;
                    WarningImageSource = (BitmapSource)warningImage.Source;
                }
                catch (Exception)
                {
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// CreateCollections only adds to this list, so calling UpdateViewModel again appends a new
        /// Disk for every disk entry alongside the existing ones.
        /// </summary>
        public ObservableCollection<Disk> Disks { get; set; }
        public ICommand ToggleDisk { get; set; }
        public ICommand SelectDisk { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public DriveCollectionViewModel()
        {
            // The collection must exist before EnableCollectionSynchronization below registers
            // this specific instance; assigning a different collection to Disks later would leave
            // that one unregistered.
            Disks = new ObservableCollection<Disk>();

            // Each command flips a flag on the Disk passed as its parameter, and the setter raises
            // PropertyChanged so bound views update.
            ToggleDisk = new RelayCommand<Disk>((disk) => 
            {
                disk.IsCollapsed = !disk.IsCollapsed; 
            });
            SelectDisk = new RelayCommand<Disk>((disk) => 
            {
                disk.IsSelected = !disk.IsSelected; 
            });

            //Enables synchronization of the Observable Collection/UIElement through different Threads
            BindingOperations.EnableCollectionSynchronization(Disks, _syncLock);
        }

        /// <summary>
        /// The items collection is only enumerated once here, so later changes to it are not
        /// tracked.
        /// </summary>
        public void UpdateViewModel(ObservableCollection<XmlFileSystemObject> items)
        {
            CreateCollections(items);
        }

        private void CreateCollections(ObservableCollection<XmlFileSystemObject> items)
        {
            //create new Disk, which is a collection of Partitions.
            //Whether the Parition is displayed is a valued stored in the Parition object.

            //go through all XMLFileSystemObjects
            foreach (XmlFileSystemObject disk in items)
            {
                //find all Disks and go from there
                if (disk.ObjectType == XmlFileSystemObjectType.Disk)
                {
                    BitmapSource drivetypeImage;

                    // Same precedence as SetImage: USB first, then solid-state, floppy and CD, and
                    // HDD for any other type. The image is fetched once per disk and shared by the
                    // disk and all its partitions.
                    if (disk.BusType == XmlBusType.BusTypeUsb)
                    {
                        drivetypeImage = Helper.GetImageSource("USBIcon");
                    }
                    else if (disk.DiskType == XmlDiskType.SolidState)
                    {
                        drivetypeImage = Helper.GetImageSource("SSDIcon");
                    }
                    else if (disk.DiskType == XmlDiskType.Floppy)
                    {
                        drivetypeImage = Helper.GetImageSource("FloppyIcon");
                    }
                    else if (disk.DiskType == XmlDiskType.CD)
                    {
                        drivetypeImage = Helper.GetImageSource("CDIcon");
                    }
                    else
                    {
                        drivetypeImage = Helper.GetImageSource("HDDIcon");
                    }

                    //create Disk and fill it with all Partitions if they are of the current disk.
                    Disk tempdisk = new Disk(disk, new ObservableCollection<Partition>(), drivetypeImage, null);
                    // Scans the full list again for each disk, so the work grows with disks times
                    // entries; e.g. 3 disks in a 20-entry list means 60 checks. Partitions are
                    // added in list order.
                    foreach (XmlFileSystemObject item in items)
                    {
                        // Reset for every entry so a partition without comment text gets no icon
                        // rather than the previous partition's.
                        BitmapSource warningImage = null;

                        if (item.ObjectType == XmlFileSystemObjectType.Partition && item.DiskId == disk.DiskId)
                        {
                            if (item.CommentText != null && item.CommentText != Strings.SolidEraseSupported)
                            {
                                warningImage = Helper.GetImageSource("WarningIconDrives"); ;
                            }
                            if (item.CommentText != null && item.CommentText == Strings.SolidEraseSupported)
                            {
                                warningImage = Helper.GetImageSource("SolidEraseIcon"); ;
                            }

                            // The new Partition's IsShown starts true, so every partition is
                            // visible until something clears it.
                            tempdisk.AddData(new Partition() { Item = item, ImageSource = drivetypeImage, WarningImageSource = warningImage });
                        }
                    }

                    // Contains compares references, as Disk does not override Equals, so a freshly
                    // built tempdisk is not found and is always added.
                    if (!Disks.Contains(tempdisk))
                    {
                        // Taking the same lock that was passed to EnableCollectionSynchronization
                        // lets WPF coordinate its reads of Disks with this addition when it runs
                        // off the UI thread.
                        lock (_syncLock)
                        {
                            Disks.Add(tempdisk);
                        }
                    }
                }
            }
        }
    }
}
