namespace QUALERIO.Services {
    using System;
    using System.Security;
    using System.IO;
    using System.Globalization;
    using Microsoft.Win32;
    using FunctionCore;

    /// <summary>
    /// Per-user registry access for the GUI. Every read and write is wrapped so registry failures
    /// are logged and never reach the caller.
    /// </summary>
    public static class SettingsClassGUI {

        /// <summary>
        /// Path where the default application settings are stored in HKCU
        /// </summary>
        private static string HKCURegistryPath { get => string.Format(CultureInfo.CurrentCulture, @"{0}\{1}\{2}\{3}", Registry.CurrentUser, "Software", Constants.PublisherRegistryPath, Constants.MajorAssemblyVersion); }

        /// <summary>
        /// Path where the policy settings are stored in HKCU
        /// </summary>
        private static string RegistryPoliciesPath { get => string.Format(CultureInfo.CurrentCulture, @"{0}\{1}\{2}\{3}\{4}.0\{5}", Registry.CurrentUser, "Software", "Policies", Constants.PublisherRegistryPath, Constants.MajorAssemblyVersion, "Settings"); }

        /// <summary>
        ///  Reads the value with the given name from the registry and returns it.
        /// </summary>
        /// <param name="valueName"> Name of the value to read.</param>

        private static string ReadFromRegistry(string valueName, bool readFromPoliciesKey) => ReadFromRegistry(HKCURegistryPath, valueName, readFromPoliciesKey);

        /// <summary>
        ///  Reads the value with the given name from the registry and returns it.
        /// </summary>
        /// <param name="path"> Path to the value</param>
        /// <param name="valueName"> Name of the value to read.</param>
        /// <param name="readFromPoliciesKey"> If set to true the value will be read from the policies key instead of the given path.</param>
        private static string ReadFromRegistry(string path, string valueName, bool readFromPoliciesKey) {

            // Any failure yields an empty string, so callers cannot tell a missing value from an
            // unreadable key.
            try {
                // When readFromPoliciesKey is true the given path is ignored; Registry.GetValue
                // returns null if the key does not exist and the empty-string default if only the
                // value is absent.
                var obj = readFromPoliciesKey ? Registry.GetValue(RegistryPoliciesPath, valueName, string.Empty) : Registry.GetValue(path, valueName, string.Empty);
                // A null from a missing key is folded into the empty string, so the result is
                // never null.
                return obj == null ? string.Empty : obj.ToString();
            }
            catch (SecurityException sec) {
                Helper.LogException(sec);
                return string.Empty;
            }
            catch (IOException io) {
                Helper.LogException(io);
                return string.Empty;
            }
            catch (ArgumentException ar) {
                Helper.LogException(ar);
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes or changes a value in the registry
        /// </summary>
        /// <param name="valueName"> Name of the value to change</param>
        /// <param name="valueData"> New Data the value should contain</param>
        private static void WriteToRegistry(string valueName, string valueData) {

            // Always writes under the default settings path, never the policies path, so a policy
            // value with the same name is left untouched; SetValue creates the key if it is
            // missing and stores the data as a string value.
            try {
                Registry.SetValue(HKCURegistryPath, valueName, valueData);
            }
            catch (ArgumentException ar) {
                Helper.LogException(ar);
            }
            catch (System.Security.SecurityException sec) {
                Helper.LogException(sec);
            }
            catch (UnauthorizedAccessException ae) {
                Helper.LogException(ae);
            }
        }
    }
}
