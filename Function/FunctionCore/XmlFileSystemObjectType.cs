namespace FunctionCore
{
    /// <summary>
    /// The kind of a target. The pages spell some kinds in several ways; each spelling is the same
    /// value.
    /// </summary>
    public enum XmlFileSystemObjectType
    {
        File,
        Directory,
        Folder = Directory,
        Registry,
        /// <summary>A whole disk.</summary>
        Drive,
        Disk = Drive,
        /// <summary>A partition or an unpartitioned area of a disk.</summary>
        Partition,
        PARTITION = Partition,
        /// <summary>A volume that no listed disk partition holds.</summary>
        Volume,
        VOLUME = Volume,
        TVolume = Volume
    }

    /// <summary>
    /// The bus a disk hangs on, numbered as Windows' storage management numbers it.
    /// </summary>
    public enum XmlBusType
    {
        Unknown = 0,
        unknown = Unknown,
        Scsi = 1,
        Atapi = 2,
        Ata = 3,
        Ieee1394 = 4,
        Ssa = 5,
        FibreChannel = 6,
        USB = 7,
        Usb = USB,
        BusTypeUsb = USB,
        Raid = 8,
        iScsi = 9,
        Sas = 10,
        Sata = 11,
        Sd = 12,
        Mmc = 13,
        TVirtualBus = 14,
        FileBackedVirtual = 15,
        Spaces = 16,
        Nvme = 17
    }

    public enum XmlDiskType
    {
        Unknown,
        Hdd,
        Ssd,
        SSD = Ssd,
        SolidState = Ssd,
        Floppy,
        TFloppyDisk = Floppy,
        CD,
        TOpticalDisk = CD,
        Virtual_Disk,
        VHD_Disk,
        LocalInternalNtfs,
        Network
    }
}
