using System;
using System.IO;
using System.Runtime.InteropServices;
using FunctionCore;
using Microsoft.Win32.SafeHandles;
using QUALERIO.Function.Properties;

namespace QUALERIO.Function.Engine.Commands
{
    /// <summary>
    /// What the erase commands need of a volume beyond its files: its cluster size, and whether and
    /// how it is taken from the programs that use it (the setting CbLockVolume: AlwaysAsk,
    /// AlwaysIgnore, AlwaysUnlock).
    /// </summary>
    internal static class VolumeAccess
    {
        // CreateFileW: read and write access, shared with others, the device as it is.
        private const uint GenericReadWrite = 0xC0000000;
        private const uint ShareReadWrite = 3;
        private const uint OpenExisting = 3;
        // The control codes that lock a volume for this handle alone and take it from every other.
        internal const uint FsctlLockVolume = 0x00090018;
        internal const uint FsctlDismountVolume = 0x00090020;

        /// <summary>
        /// Set by "remember my decision" on the question: the answer becomes the setting.
        /// </summary>
        internal static bool RememberDecision { get; set; }

        /// <summary>
        /// Whether the volume is to be unlocked: the programs that hold it lose it while it is
        /// written. The setting answers, or the user when it says to ask.
        /// </summary>
        internal static bool UnlockWanted(string volume)
        {
            string answer = Settings.Default.CbLockVolume;
            // AlwaysAsk, or no valid answer stored: the user is asked, through the GUI's handler.
            if (answer != "AlwaysUnlock" && answer != "AlwaysIgnore")
            {
                RememberDecision = false;
                answer = MessageChannel.Ask(new MessageChannel.QuestionParameter
                {
                    Caption = Strings.UnlockVolumeCaption,
                    MessageText = string.Format(Strings.UnlockVolumeQuestion, volume),
                    ButtonMiddleText = Strings.UnlockVolume,
                    ButtonMiddleResult = "AlwaysUnlock",
                    ButtonRightText = Strings.IgnoreVolumeLock,
                    ButtonRightResult = "AlwaysIgnore",
                    ButtonLeftText = string.Empty,
                    ButtonLeftResult = string.Empty,
                    DefaultDialogResult = "AlwaysIgnore",
                    MessageIcon = MessageChannel.EIcon.Question,
                    ShowRememberchk = true
                });
                if (RememberDecision)
                {
                    Settings.Default.CbLockVolume = answer;
                    Settings.Default.Save();
                }
            }
            return answer == "AlwaysUnlock";
        }

        /// <summary>
        /// Opens a volume or disk device for reading and writing, e.g. \\.\C: or \\.\PhysicalDrive0.
        /// </summary>
        internal static SafeFileHandle OpenDevice(string devicePath) =>
            CreateFileW(devicePath, GenericReadWrite, ShareReadWrite, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);

        /// <summary>
        /// Sends a control code without data to the device; false when it failed.
        /// </summary>
        internal static bool Control(SafeFileHandle device, uint code) =>
            DeviceIoControl(device, code, IntPtr.Zero, 0, IntPtr.Zero, 0, out _, IntPtr.Zero);

        /// <summary>
        /// Takes the volume of a root folder (C:\) from every program that holds files on it.
        /// </summary>
        internal static void Dismount(string root)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            using (SafeFileHandle volume = OpenDevice(@"\\.\" + root.TrimEnd('\\')))
            {
                if (volume.IsInvalid || !Control(volume, FsctlDismountVolume))
                {
                    ServiceInterface.WriteToEngineLog("Dismount of " + root + " failed: " + Marshal.GetLastPInvokeError());
                }
            }
        }

        /// <summary>
        /// The unit in which the volume allocates space to files.
        /// </summary>
        internal static long ClusterSize(string root)
        {
            if (OperatingSystem.IsWindows())
            {
                return GetDiskFreeSpaceW(root, out uint sectorsPerCluster, out uint bytesPerSector, out _, out _) ? (long)sectorsPerCluster * bytesPerSector : 4096;
            }
            var buffer = new byte[256];
            return statvfs(root, buffer) == 0 ? BitConverter.ToInt64(buffer, 0) : 4096;
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFileW(string name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, uint code, IntPtr inBuffer, uint inSize, IntPtr outBuffer, uint outSize, out uint returned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool GetDiskFreeSpaceW(string root, out uint sectorsPerCluster, out uint bytesPerSector, out uint freeClusters, out uint totalClusters);

        /// <summary>
        /// struct statvfs begins with the block size, an unsigned long.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string path, byte[] buffer);
    }
}
