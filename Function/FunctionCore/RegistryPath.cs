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
            string[] parts = path.TrimEnd('\\').Split(new[] { '\\' }, 2);
            RegistryKey hive = parts[0].ToUpperInvariant() switch
            {
                "HKEY_CURRENT_USER" or "HKCU" => Registry.CurrentUser,
                "HKEY_LOCAL_MACHINE" or "HKLM" => Registry.LocalMachine,
                "HKEY_CLASSES_ROOT" or "HKCR" => Registry.ClassesRoot,
                "HKEY_USERS" or "HKU" => Registry.Users,
                _ => null
            };
            return hive == null || parts.Length < 2 ? hive : hive.OpenSubKey(parts[1], writable);
        }
    }
}
