using FunctionCore;
using QUALERIO.Function;
using System.Linq;
using System.Collections.ObjectModel;

namespace QUALERIO
{

    /// <summary>
    /// Class for determining the partition data
    /// </summary>
    public class PartitionModel
    {
        private bool _objectIsDisabled;

        /// <summary>
        /// Partition size value
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Disk ID value.
        /// Corresponds to the disk label in Disk Management.
        /// Example: "Disk 0"
        /// </summary>
        public int DiskId
        {
            get;
            set;
        }

        /// <summary>
        /// Drive number value.
        /// It can be dynamically changed by the system if another drive is added.
        /// </summary>
        public int DriveNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Object name of the partition.
        /// For volumes and raw partitions this property corresponds to the drive letter,
        /// for regions this property is always an empty string.
        /// </summary>
        public string ObjectName
        {
            get;
            set;
        }

        public XmlDiskType DiskType
        {
            get;
            set;
        }

        /// <summary>
        /// File system of the currently used partitions.
        /// Corresponds to the values defined by Microsoft.
        /// </summary>
        public string FileSystem
        {
            get;
            set;
        }

        /// <summary>
        /// Defines if the partition can be chosen.
        /// Implemented for GUI.
        /// </summary>
        public bool ObjectIsDisabled
        {
            get
            {
                return _objectIsDisabled;
            }
            set
            {
                _objectIsDisabled = value;
            }
        }

        /// <summary>
        /// Additional information that is displayed in the GUI when disabling the object.
        /// </summary>
        public string CommentText
        {
            get;
            set;
        }


        /// <summary>
        /// Returns the available partitions to the instance. Excludes the offline disks.
        /// </summary>
        /// <param name="excludeRawPartitions">
        /// If true, the list of partitions does not include the unformatted partitions.
        /// </param>
        /// <param name="excludeUnpartitionedAreas">
        /// If true, the list of partitions does not include unallocated areas.
        /// </param>
        /// <param name="disableDisks">
        /// If true, disks are disabled, so the partitions from those disks can not be selected.
        /// </param>
        /// <param name="disableRegions">
        /// If true, the regions of the drives are disabled, so the regions are not selectable.
        /// </param>
        /// <returns>The list of partition objects.</returns>
        public static ObservableCollection<XmlFileSystemObject> partitionCollection(bool excludeRawPartitions, bool excludeUnpartitionedAreas, bool disableDisks, bool disableRegions)
        {
            // The drive state is refreshed before it is listed, so the collection is built from
            // current data.
            FunctionCore.ServiceInterface.RefreshDrives();
            ObservableCollection<XmlFileSystemObject> hierarchiList = new ObservableCollection<XmlFileSystemObject>();
            // The policy flags are passed negated. A caller's request, or a policy that does not
            // allow drive or volume erase, therefore turns the matching argument on.
            foreach (XmlFileSystemObject fsObject in ManagedMethods.GetDrivesAndRegions(excludeRawPartitions, excludeUnpartitionedAreas, disableDisks || !SettingsClass.Policy_AllowDriveErase, disableRegions || !SettingsClass.Policy_AllowVolumeErase))
            {
                hierarchiList.Add(fsObject);
            }

            foreach (XmlFileSystemObject systemObject in hierarchiList)
            {
                // Objects with a size of zero can never be chosen.
                if (systemObject.Size == 0)
                {
                    systemObject.ObjectIsDisabled = true;
                }

                // A volume is disabled when it lies on partitions and all of them are uneraseable.
                var volumePartitions = hierarchiList.Where(d => d.ObjectPath == systemObject.ObjectPath && d.ObjectType == XmlFileSystemObjectType.PARTITION).ToList();
                if (systemObject.ObjectType == XmlFileSystemObjectType.VOLUME && volumePartitions.Count != 0 && volumePartitions.All(d => d.IsUneraseable))
                {
                    systemObject.ObjectIsDisabled = true;
                    systemObject.CommentText = Strings.RegionsWithBootOrSystemExistWarning;
                }

                if (systemObject.ObjectType == XmlFileSystemObjectType.PARTITION)
                {
                    // Only the comment text is set here. System, active and page-file partitions
                    // stay selectable unless a later check disables them.
                    if (systemObject.IsSystemDrive || systemObject.IsActiv || systemObject.IsPageFileDrive)
                    {
                        systemObject.CommentText = Strings.SystemRegion;
                    }
                }

                // Size is divided by 1024 three times, i.e. by 1,073,741,824. With truncating
                // division anything smaller yields 0 and is shown in MB. For example,
                // 3,221,225,472 yields 3 and is shown in GB.
                if ((systemObject.Size / 1024 / 1024 / 1024) > 0)
                {
                    systemObject.ReadableSizeString = Helper.ConvertSize(systemObject.Size, "GB") + " GB";
                }
                else
                {
                    systemObject.ReadableSizeString = Helper.ConvertSize(systemObject.Size, "MB") + " MB";
                }

                // This runs after the system-region check, so for an uneraseable partition this
                // warning replaces the system-region text.
                if (systemObject.ObjectType == XmlFileSystemObjectType.PARTITION && systemObject.IsUneraseable)
                {
                    systemObject.ObjectIsDisabled = true;
                    systemObject.CommentText = Strings.UnerasablePartitionWarning;
                }
                // This runs last. For SSD objects that are not partitions and not uneraseable, it
                // replaces any comment set above, including the boot or system warning.
                if (systemObject.DiskType == XmlDiskType.SSD && systemObject.ObjectType != XmlFileSystemObjectType.PARTITION && !systemObject.IsUneraseable)
                {
                    systemObject.CommentText = Strings.SolidEraseSupported;
                }
            }
            return hierarchiList;
        }
    }
}
