using System;
using System.Collections.Generic;
using System.IO;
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
            var entries = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                {
                    continue;
                }
                string bin = Path.Combine(drive.RootDirectory.FullName, "$Recycle.Bin", sid);
                if (!Directory.Exists(bin))
                {
                    continue;
                }
                foreach (string entry in Directory.GetFileSystemEntries(bin))
                {
                    string name = Path.GetFileName(entry);
                    if (name.StartsWith("$R", StringComparison.OrdinalIgnoreCase) || (withInfoFiles && name.StartsWith("$I", StringComparison.OrdinalIgnoreCase)))
                    {
                        entries.Add(entry);
                    }
                }
            }
            return entries.ToArray();
        }
    }
}
