using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace FunctionCore
{
    public static partial class ManagedMethods
    {
        /// <summary>
        /// Where Windows' storage management lists disks, partitions and volumes.
        /// </summary>
        private const string StorageNamespace = @"root\Microsoft\Windows\Storage";

        /// <summary>
        /// Partitions start at the first megabyte; smaller gaps are not listed.
        /// </summary>
        private const long Megabyte = 1 << 20;

        /// <summary>
        /// The machine's disks, each followed by its partitions and unpartitioned areas, then the
        /// volumes no listed disk holds (network drives, RAM disks), whose DiskId is -1. Disks and
        /// partitions are reached through the disk's device path, \\.\PhysicalDriveN; volumes
        /// through theirs.
        /// </summary>
        public static IEnumerable<XmlFileSystemObject> GetDrivesAndRegions(bool excludeRawPartitions, bool excludeUnpartitionedAreas, bool disableDisks, bool disableRegions)
        {
            var result = new List<XmlFileSystemObject>();
            if (!OperatingSystem.IsWindows())
            {
                return result;
            }
            // What tells which volumes Windows and this program run from.
            string systemDrive = Environment.GetEnvironmentVariable("SystemDrive") + "\\";
            string ownDrive = Path.GetPathRoot(AppContext.BaseDirectory);
            var pageFileDrives = Query(@"root\cimv2", "Win32_PageFileUsage").Select(p => Path.GetPathRoot((string)p["Name"])).ToList();
            var mediaTypes = Query(StorageNamespace, "MSFT_PhysicalDisk").ToDictionary(d => (string)d["DeviceId"], d => Convert.ToInt32(d["MediaType"]));
            var fileSystems = Query(StorageNamespace, "MSFT_Volume").Where(v => v["Path"] != null).ToDictionary(v => (string)v["Path"], v => (string)v["FileSystem"] ?? string.Empty);
            var partitions = Query(StorageNamespace, "MSFT_Partition").ToList();
            foreach (ManagementBaseObject disk in Query(StorageNamespace, "MSFT_Disk").OrderBy(d => Convert.ToInt32(d["Number"])))
            {
                // The kind of disk: a virtual one by its bus, else by the media of its physical
                // disk (3 a hard disk, 4 a solid-state disk).
                int number = Convert.ToInt32(disk["Number"]);
                var busType = (XmlBusType)Convert.ToInt32(disk["BusType"]);
                XmlDiskType diskType = busType == XmlBusType.TVirtualBus ? XmlDiskType.Virtual_Disk
                    : busType == XmlBusType.FileBackedVirtual ? XmlDiskType.VHD_Disk
                    : mediaTypes.TryGetValue(number.ToString(), out int media) && media == 4 ? XmlDiskType.Ssd
                    : media == 3 ? XmlDiskType.Hdd : XmlDiskType.Unknown;
                bool runsWindows = (bool)disk["IsBoot"] || (bool)disk["IsSystem"];
                long size = Convert.ToInt64(disk["Size"]);
                var drive = new XmlFileSystemObject(@"\\.\PhysicalDrive" + number, XmlFileSystemObjectType.Drive)
                {
                    ObjectName = (string)disk["FriendlyName"] ?? string.Empty,
                    DiskId = number,
                    DriveNumber = number,
                    Size = size,
                    BusType = busType,
                    DiskType = diskType,
                    IsSystemDrive = runsWindows,
                    IsOnlyDestructableOffline = runsWindows,
                    ObjectIsDisabled = disableDisks || (bool)disk["IsOffline"]
                };
                result.Add(drive);
                // The partitions in their order on the disk, each gap before one listed as an area.
                long end = Megabyte;
                foreach (ManagementBaseObject partition in partitions.Where(p => Convert.ToInt32(p["DiskNumber"]) == number).OrderBy(p => Convert.ToInt64(p["Offset"])))
                {
                    long offset = Convert.ToInt64(partition["Offset"]);
                    AddUnpartitionedArea(result, drive, end, offset, excludeUnpartitionedAreas, disableRegions);
                    end = offset + Convert.ToInt64(partition["Size"]);
                    char letter = Convert.ToChar(partition["DriveLetter"]);
                    string root = char.IsLetter(letter) ? letter + ":\\" : string.Empty;
                    // A partition without a file system on any of its access paths is raw.
                    bool raw = !((string[])partition["AccessPaths"] ?? Array.Empty<string>()).Any(path => fileSystems.TryGetValue(path, out string fs) && fs.Length > 0);
                    if (raw && excludeRawPartitions)
                    {
                        continue;
                    }
                    bool pageFile = pageFileDrives.Contains(root, StringComparer.OrdinalIgnoreCase);
                    bool system = (bool)partition["IsBoot"] || (bool)partition["IsSystem"] || string.Equals(root, systemDrive, StringComparison.OrdinalIgnoreCase);
                    result.Add(new XmlFileSystemObject(drive.ObjectPath, XmlFileSystemObjectType.Partition)
                    {
                        ObjectName = root.TrimEnd('\\'),
                        ObjectMnemonicName = root,
                        Offset = offset,
                        Size = end - offset,
                        DiskId = number,
                        DriveNumber = number,
                        BusType = busType,
                        DiskType = diskType,
                        IsSystemDrive = system,
                        IsActiv = (bool)partition["IsActive"],
                        IsPageFileDrive = pageFile,
                        IsOnlyDestructableOffline = system || pageFile,
                        IsUneraseable = root.Length > 0 && string.Equals(root, ownDrive, StringComparison.OrdinalIgnoreCase),
                        ObjectIsDisabled = disableRegions
                    });
                }
                AddUnpartitionedArea(result, drive, end, size - Megabyte, excludeUnpartitionedAreas, disableRegions);
            }
            // Volumes that no listed partition holds: network drives, CDs, RAM disks.
            foreach (DriveInfo volume in DriveInfo.GetDrives().Where(v => v.IsReady && !result.Any(o => string.Equals(o.ObjectMnemonicName, v.Name, StringComparison.OrdinalIgnoreCase))))
            {
                result.Add(new XmlFileSystemObject(@"\\.\" + volume.Name.TrimEnd('\\'), XmlFileSystemObjectType.Volume)
                {
                    DiskId = -1,
                    ObjectName = volume.Name.TrimEnd('\\'),
                    ObjectMnemonicName = volume.Name,
                    Size = volume.TotalSize,
                    BusType = XmlBusType.Unknown,
                    DiskType = volume.DriveType == DriveType.Network ? XmlDiskType.Network : volume.DriveType == DriveType.CDRom ? XmlDiskType.CD : XmlDiskType.Unknown,
                    IsSystemDrive = string.Equals(volume.Name, systemDrive, StringComparison.OrdinalIgnoreCase),
                    ObjectIsDisabled = disableRegions
                });
            }
            return result;
        }

        /// <summary>
        /// A gap of a megabyte or more between two partitions, or behind the last one.
        /// </summary>
        private static void AddUnpartitionedArea(List<XmlFileSystemObject> result, XmlFileSystemObject drive, long start, long end, bool exclude, bool disable)
        {
            if (!exclude && end - start >= Megabyte)
            {
                result.Add(new XmlFileSystemObject(drive.ObjectPath, XmlFileSystemObjectType.Partition)
                {
                    Offset = start,
                    Size = end - start,
                    DiskId = drive.DiskId,
                    DriveNumber = drive.DriveNumber,
                    BusType = drive.BusType,
                    DiskType = drive.DiskType,
                    ObjectIsDisabled = disable
                });
            }
        }

        /// <summary>
        /// Every instance of a WMI class, read at once.
        /// </summary>
        private static IEnumerable<ManagementBaseObject> Query(string scope, string wmiClass)
        {
            using (var searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + wmiClass))
            {
                return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
        }
    }

    public static partial class ServiceInterface
    {
        /// <summary>
        /// Lets Windows read the disks, partitions and volumes anew before they are listed.
        /// </summary>
        public static void RefreshDrives()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            try
            {
                using (var storageSetting = new ManagementClass(@"root\Microsoft\Windows\Storage", "MSFT_StorageSetting", null))
                {
                    storageSetting.InvokeMethod("UpdateHostStorageCache", null);
                }
            }
            catch (ManagementException ex)
            {
                Helper.LogException(ex);
            }
        }
    }
}
