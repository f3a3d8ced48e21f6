/*
 * Turns a full registry path into an open key: the first segment picks the hive by its long or
 * short name, and the rest is opened below it. Off Windows, or for an unknown hive, the answer is
 * null.
 */
using System;
using Microsoft.Win32;

namespace FunctionCore
{
    /// <summary>
    /// Opens a registry key given as a full path, e.g. HKEY_CURRENT_USER\Software\Microsoft\FTP.
    /// </summary>
    internal static class RegistryPath
    {
        internal static RegistryKey Open(string path, bool writable)
        {
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }
            // At most two parts, so "HKCU\Software\Microsoft\FTP\" gives "HKCU" and
            // "Software\Microsoft\FTP".
            string[] parts = path.TrimEnd('\\').Split(new[] { '\\' }, 2);
            RegistryKey hive;
            // Hive names match in any case.
            switch (parts[0].ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    hive = Registry.CurrentUser;
                    break;
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    hive = Registry.LocalMachine;
                    break;
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    hive = Registry.ClassesRoot;
                    break;
                case "HKEY_USERS":
                case "HKU":
                    hive = Registry.Users;
                    break;
                default:
                    hive = null;
                    break;
            }
            // A path naming only a hive returns the hive itself.
            return hive == null || parts.Length < 2 ? hive : hive.OpenSubKey(parts[1], writable);
        }
    }
}
