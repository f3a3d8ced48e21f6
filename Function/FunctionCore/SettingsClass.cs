using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using Microsoft.Win32;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;

namespace FunctionCore
{
    /// <summary>
    /// The machine-wide settings and policies, kept in the registry below
    /// HKCU\Software\[publisher]\[major version]. Where there is no registry they live for the run.
    /// </summary>
    public static class SettingsClass
    {
        private static readonly Dictionary<string, string> _withoutRegistry = new Dictionary<string, string>();

        private static string SettingsPath => string.Format(CultureInfo.InvariantCulture, @"HKEY_CURRENT_USER\Software\{0}\{1}", Constants.PublisherRegistryPath, Constants.MajorAssemblyVersion);

        private static string PoliciesPath => string.Format(CultureInfo.InvariantCulture, @"HKEY_CURRENT_USER\Software\Policies\{0}\{1}.0\Settings", Constants.PublisherRegistryPath, Constants.MajorAssemblyVersion);

        /// <summary>
        /// An administrator's policy may forbid erasing whole drives; without a policy it is allowed.
        /// </summary>
        public static bool Policy_AllowDriveErase => ReadFromRegistry(SettingsPath, "AllowDriveErase", true) != "0";

        public static bool Policy_AllowVolumeErase => ReadFromRegistry(SettingsPath, "AllowVolumeErase", true) != "0";

        /// <summary>
        /// The method the method chooser preselects.
        /// </summary>
        public static NativeMethods.ESafeEraseMethode StdMethod
        {
            get => Enum.TryParse(ReadFromRegistry(SettingsPath, "StdMethod", false), out NativeMethods.ESafeEraseMethode method) ? method : NativeMethods.ESafeEraseMethode.Gutmann;
            set => WriteToRegistry("StdMethod", value.ToString());
        }

        /// <summary>
        /// Whether the program writes its log files.
        /// </summary>
        public static bool LogGui
        {
            get => ReadFromRegistry(SettingsPath, "LogGui", false) == "1";
            set => WriteToRegistry("LogGui", value ? "1" : "0");
        }

        public static string LogDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.PublisherRegistryPath, "Logs");

        /// <summary>
        /// The two-letter code of the user interface's language, e.g. "de".
        /// </summary>
        public static string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        /// <summary>
        /// Reads a value as text; a missing key or value, or one that cannot be read, gives "".
        /// With readFromPoliciesKey the policies key is read instead of the given path.
        /// </summary>
        public static string ReadFromRegistry(string path, string valueName, bool readFromPoliciesKey)
        {
            string key = readFromPoliciesKey ? PoliciesPath : path;
            if (!OperatingSystem.IsWindows())
            {
                return _withoutRegistry.TryGetValue(key + "\\" + valueName, out string value) ? value : string.Empty;
            }
            try
            {
                return Registry.GetValue(key, valueName, string.Empty)?.ToString() ?? string.Empty;
            }
            catch (SecurityException ex)
            {
                Helper.LogException(ex);
                return string.Empty;
            }
            catch (IOException ex)
            {
                Helper.LogException(ex);
                return string.Empty;
            }
            catch (ArgumentException ex)
            {
                Helper.LogException(ex);
                return string.Empty;
            }
        }

        private static void WriteToRegistry(string valueName, string valueData)
        {
            if (!OperatingSystem.IsWindows())
            {
                _withoutRegistry[SettingsPath + "\\" + valueName] = valueData;
                return;
            }
            try
            {
                Registry.SetValue(SettingsPath, valueName, valueData);
            }
            catch (SecurityException ex)
            {
                Helper.LogException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Helper.LogException(ex);
            }
            catch (ArgumentException ex)
            {
                Helper.LogException(ex);
            }
        }

        /// <summary>
        /// What the analysis looks at for files that were deleted without being overwritten: the
        /// free-space options, or null when the free space is not to be scanned. As on the start
        /// page's free-space tile, only an administrator wipes it, and only with a part chosen.
        /// </summary>
        public static FreeSpaceWipingParameter GetAnalyseSettingForUnsafeDeletedFiles()
        {
            if (!Settings.Default.ScanFreeSpace || !Helper.UserIsAdministrator
                || !(Settings.Default.EraseFreeSpace || Settings.Default.EraseClusterTips || Settings.Default.EraseMFT))
            {
                return null;
            }
            return new FreeSpaceWipingParameter
            {
                EraseFreeSpace = Settings.Default.EraseFreeSpace,
                EraseClusterTips = Settings.Default.EraseClusterTips,
                EraseMFTRecords = Settings.Default.EraseMFT
            };
        }
    }
}
