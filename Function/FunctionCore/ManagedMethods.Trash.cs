using System;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace FunctionCore
{
    public static partial class ManagedMethods
    {
        /// <summary>
        /// What the current user's recycle bin holds on every ready fixed drive
        /// (X:\$Recycle.Bin\[user's SID]): the deleted files and folders ($R...), with
        /// withInfoFiles also the files that keep their original paths ($I...).
        /// </summary>
        public static string[] ListTrashFiles(bool withInfoFiles)
        {
            if (!OperatingSystem.IsWindows())
            {
                return Array.Empty<string>();
            }
            string sid = WindowsIdentity.GetCurrent().User?.Value;
            return DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady)
                .Select(drive => Path.Combine(drive.RootDirectory.FullName, "$Recycle.Bin", sid))
                .Where(Directory.Exists)
                .SelectMany(Directory.GetFileSystemEntries)
                .Where(entry => Path.GetFileName(entry).StartsWith("$R", StringComparison.OrdinalIgnoreCase) || (withInfoFiles && Path.GetFileName(entry).StartsWith("$I", StringComparison.OrdinalIgnoreCase)))
                .ToArray();
        }
    }
}
