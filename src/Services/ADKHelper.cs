/*
 * Detects which Windows AIK/ADK kits are installed and installs a missing one. Kit roots come from
 * registry values under Windows Kits\Installed Roots, and from the ComponentStudio key for the
 * Windows 7 AIK. Each candidate is checked on disk by looking for copype.cmd and by reading the
 * product version of the kit's dism.exe, which GetWindowsVersionFromExecutable maps to a
 * WindowsVersion. GetAikAdkRoots gathers these results into a dictionary that both
 * IsAikAdkInstalled overloads and InstallAIKADK read. InstallAIKADK downloads a setup executable
 * from a resource link, runs it, and re-checks the roots to decide success, showing ErrorForm
 * dialogs on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using FunctionCore;
using Microsoft.Win32;
using QUALERIO.Pages;
using QUALERIO.Properties;

namespace QUALERIO.Services
{
    internal class ADKHelper
    {
        /// <summary>
        /// Kit versions are named by the Windows release they match; LowerThan7 and Unknown come
        /// only from version detection, and AllAdk lets IsAdkFolder and GetAdk10Root accept any
        /// dism.exe version.
        /// </summary>
        public enum WindowsVersion
        {
            Windows7,
            Windows8,
            Windows81,
            Windows10_1507,
            Windows10_1607,
            Windows10_1703,
            Windows10_1709,
            Windows10_1803,
            Windows10_1809,
            Windows10_1903,
            LowerThan7,
            Unknown,
            All,
            AllAdk
        }
        /// <summary>
        /// Finds the Windows 8 ADK from the KitsRoot value, joined with Path.Combine, and returns
        /// it only when IsAdkFolder confirms a Windows 8 dism.exe and copype.cmd; otherwise it
        /// yields string.Empty.
        /// </summary>
        private static string GetAdk8Root()
        {
            string result = "";
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows Kits\Installed Roots");
            RegistryKey key32 = localKey.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows Kits\Installed Roots");
            if (key != null)
            {
                result = key.GetValue("KitsRoot") as string;
            }
            // When both the native and the Wow6432Node key exist, the Wow6432Node value replaces
            // the first one, even when it is absent and GetValue yields null.
            if (key32 != null)
            {
                result = key32.GetValue("KitsRoot") as string;
            }
            // A missing or empty root stops the lookup before any disk check.
            if (string.IsNullOrEmpty(result)) return string.Empty;
            result = Path.Combine(result, "Assessment and Deployment Kit");
            if (IsAdkFolder(result, WindowsVersion.Windows8))
            {
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same lookup for Windows 8.1, using KitsRoot81.
        /// </summary>
        private static string GetAdk81Root()
        {
            string result = "";
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows Kits\Installed Roots");
            RegistryKey key32 = localKey.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows Kits\Installed Roots");
            if (key != null)
            {
                result = key.GetValue("KitsRoot81") as string;
            }
            if (key32 != null)
            {
                result = key32.GetValue("KitsRoot81") as string;
            }
            if (string.IsNullOrEmpty(result)) return string.Empty;
            // This is plain concatenation, so the stored root has to end in a path separator for
            // the folder name to land inside it.
            result += "Assessment and Deployment Kit";
            if (IsAdkFolder(result, WindowsVersion.Windows81))
            {
                return result;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// All Windows 10 kits share the KitsRoot10 value, so the release is told apart by
        /// dism.exe. With build 17763, for example, only the Windows10_1809 call returns a path and
        /// the other Windows 10 calls return empty.
        /// </summary>
        private static string GetAdk10Root(WindowsVersion windowsVersion)
        {
            string result = "";
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            RegistryKey key = localKey.OpenSubKey(@"Software\Microsoft\Windows Kits\Installed Roots");
            RegistryKey key32 = localKey.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows Kits\Installed Roots");
            if (key != null)
            {
                result = key.GetValue("KitsRoot10") as string;
            }
            if (key32 != null)
            {
                result = key32.GetValue("KitsRoot10") as string;
            }
            if (string.IsNullOrEmpty(result)) return string.Empty;
            result += "Assessment and Deployment Kit";
            // For 1809 and 1903, Windows PE is a separate add-on. A root with Deployment Tools and
            // a matching dism.exe but no copype.cmd returns the marker text AddOnNeeded instead of
            // a path, and callers compare against that exact text.
            if (windowsVersion == WindowsVersion.Windows10_1809 || windowsVersion == WindowsVersion.Windows10_1903)
            {
                var rootFolderExists = !string.IsNullOrEmpty(result);
                var peAddOn = File.Exists(Path.Combine(result, @"Windows Preinstallation Environment\copype.cmd"));
                var deploymentTools = Directory.Exists(Path.Combine(result, "Deployment Tools"));
                // The x86 dism.exe version must match the requested release; it is checked here
                // directly rather than through IsAdkFolder, so that a missing add-on can be
                // reported separately.
                var version = GetWindowsVersionFromExecutable(Path.Combine(result, @"Deployment Tools\x86\DISM\dism.exe"));
                var versionCorrect = version == windowsVersion || windowsVersion == WindowsVersion.AllAdk;
                if (rootFolderExists && versionCorrect && deploymentTools && !peAddOn)
                {
                    return "AddOnNeeded";
                }
                if (versionCorrect && peAddOn && deploymentTools)
                {
                    return result;
                }
                return string.Empty;
            }
            if (IsAdkFolder(result, windowsVersion))
            {
                return result;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds a map from kit version to root folder, with an entry only where a root was found;
        /// for 1809 and 1903 the value may be the AddOnNeeded marker instead of a folder.
        /// </summary>
        public static Dictionary<WindowsVersion, string> GetAikAdkRoots()
        {
            var result = new Dictionary<WindowsVersion, string>();

            // The Windows 7 AIK is located through the servicing path stored under its
            // ComponentStudio entry.
            var foundAik = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\ComponentStudio\6.1.7600.16385", "ServicingPath",
                                 null);
            string windows8ADK = GetAdk8Root();
            string windows81ADK = GetAdk81Root();
            string windows10_1507ADK = GetAdk10Root(WindowsVersion.Windows10_1507);
            string windows10_1607ADK = GetAdk10Root(WindowsVersion.Windows10_1607);
            string windows10_1703ADK = GetAdk10Root(WindowsVersion.Windows10_1703);
            string windows10_1709ADK = GetAdk10Root(WindowsVersion.Windows10_1709);
            string windows10_1803ADK = GetAdk10Root(WindowsVersion.Windows10_1803);
            string windows10_1809ADK = GetAdk10Root(WindowsVersion.Windows10_1809);
            string windows10_1903ADK = GetAdk10Root(WindowsVersion.Windows10_1903);
            if (foundAik != null && foundAik is string)
            {
                // Goes two folders up from the servicing path to reach the kit root; this result
                // is not checked on disk.
                result[WindowsVersion.Windows7] = Path.Combine(foundAik as string, @"..\..\");
            }
            if (!string.IsNullOrWhiteSpace(windows8ADK)) result.Add(WindowsVersion.Windows8, windows8ADK);
            if (!string.IsNullOrWhiteSpace(windows81ADK)) result.Add(WindowsVersion.Windows81, windows81ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1507ADK)) result.Add(WindowsVersion.Windows10_1507, windows10_1507ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1607ADK)) result.Add(WindowsVersion.Windows10_1607, windows10_1607ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1703ADK)) result.Add(WindowsVersion.Windows10_1703, windows10_1703ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1709ADK)) result.Add(WindowsVersion.Windows10_1709, windows10_1709ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1803ADK)) result.Add(WindowsVersion.Windows10_1803, windows10_1803ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1809ADK)) result.Add(WindowsVersion.Windows10_1809, windows10_1809ADK);
            if (!string.IsNullOrWhiteSpace(windows10_1903ADK)) result.Add(WindowsVersion.Windows10_1903, windows10_1903ADK);

            return result;
        }

        /// <summary>
        /// A folder counts as a kit only when it is non-empty, contains Windows Preinstallation
        /// Environment\copype.cmd, and its x86 dism.exe maps to the requested version (any version
        /// for AllAdk).
        /// </summary>
        public static bool IsAdkFolder(string folder, WindowsVersion windowsVersion)
        {
            var rootFolderExists = !string.IsNullOrEmpty(folder);
            var peAddOn = File.Exists(Path.Combine(folder, @"Windows Preinstallation Environment\copype.cmd"));
            var version = GetWindowsVersionFromExecutable(Path.Combine(folder, @"Deployment Tools\x86\DISM\dism.exe"));
            var versionCorrect = version == windowsVersion || windowsVersion == WindowsVersion.AllAdk;
            return rootFolderExists && peAddOn && versionCorrect;
        }

        /// <summary>
        /// Returns true only when IsAikAdkInstalled(version) is true after setup. Any download,
        /// setup or exception failure returns false, and exceptions are logged and shown in a
        /// dialog instead of being thrown.
        /// </summary>
        public static bool InstallAIKADK(WindowsVersion version)
        {
            try
            {
                string arguments = "";
                string aikAdkLink = getLink(version);
                ServiceInterface.WriteToLog("aikadklink is " + aikAdkLink);
                long timeStamp = DateTime.Now.ToFileTime();
                // The file-time stamp gives each run its own file name in the temp folder.
                string adkPath = Path.GetTempPath() + "\\adk" + timeStamp + ".exe";

                // If the kit is present but flagged AddOnNeeded, only the Windows PE add-on is
                // downloaded and run. When the re-check then passes, the method returns early;
                // otherwise it goes on to the full install below.
                foreach (KeyValuePair<WindowsVersion, string> item in GetAikAdkRoots())
                {
                    if (item.Key == version && item.Value.ToString() == "AddOnNeeded")
                    {
                        ServiceInterface.WriteToLog("Only install addon");
                        switch (version)
                        {
                            case WindowsVersion.Windows10_1809:
                                aikAdkLink = Resources.ADK10_1809_ADDON;
                                adkPath = Path.GetTempPath() + "\\adkADDON" + timeStamp + ".exe";
                                arguments = "/features OptionId.WindowsPreinstallationEnvironment";
                                if (!installADK(adkPath, aikAdkLink, arguments))
                                {
                                    ServiceInterface.WriteToLog("addon installation failed");
                                    return false;
                                }
                                break;
                            case WindowsVersion.Windows10_1903:
                                aikAdkLink = Resources.ADK10_1903_ADDON;
                                adkPath = Path.GetTempPath() + "\\adkADDON" + timeStamp + ".exe";
                                arguments = "/features OptionId.WindowsPreinstallationEnvironment";
                                if (!installADK(adkPath, aikAdkLink, arguments))
                                {
                                    ServiceInterface.WriteToLog("addon installation failed");
                                    return false;
                                }
                                break;
                        }
                        if (IsAikAdkInstalled(version))
                        {
                            ServiceInterface.WriteToLog("ADK installed correctly");
                            return true;
                        }
                    }
                }

                // For 1809 and 1903 the main setup installs Deployment Tools only, and Windows PE
                // is installed by the separate add-on setup below; older kits get both features in
                // one run.
                if (version == WindowsVersion.Windows10_1809 || version == WindowsVersion.Windows10_1903)
                {
                    arguments = "/features OptionId.DeploymentTools";
                    ServiceInterface.WriteToLog("windows 10 1809 or windows 10 1903 detected");
                }
                else
                {
                    arguments = "/features OptionId.DeploymentTools OptionId.WindowsPreinstallationEnvironment";
                }

                if (!installADK(adkPath, aikAdkLink, arguments))
                {
                    ServiceInterface.WriteToLog("installation failed");
                    return false;
                }

                // When the main setup leaves 1809 or 1903 without Windows PE, the user is told
                // first and then the add-on is installed. Dispatcher.Invoke blocks until the
                // dialog is closed, so the download starts only after that.
                if (!IsAikAdkInstalled(version))
                {
                    ServiceInterface.WriteToLog("addon needs to be installed");
                    if (version == WindowsVersion.Windows10_1809)
                    {
                        bool? res = false;
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                        {
                            var errorForm = new ErrorForm(PageStrings.ADKAddOnNeeded);
                            errorForm.ShowDialog();
                        }));
                        ServiceInterface.WriteToLog("res ist " + res.ToString());
                        aikAdkLink = Resources.ADK10_1809_ADDON;
                        adkPath = Path.GetTempPath() + "\\adkADDON" + timeStamp + ".exe";
                        arguments = "/features OptionId.WindowsPreinstallationEnvironment";
                        if (!installADK(adkPath, aikAdkLink, arguments))
                        {
                            ServiceInterface.WriteToLog("addon installation failed");
                            return false;
                        }
                    }
                    else if (version == WindowsVersion.Windows10_1903)
                    {
                        bool? res = false;
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                        {
                            var errorForm = new ErrorForm(PageStrings.ADKAddOnNeeded);
                            errorForm.ShowDialog();
                        }));
                        ServiceInterface.WriteToLog("res ist " + res.ToString());
                        aikAdkLink = Resources.ADK10_1903_ADDON;
                        adkPath = Path.GetTempPath() + "\\adkADDON" + timeStamp + ".exe";
                        arguments = "/features OptionId.WindowsPreinstallationEnvironment";
                        if (!installADK(adkPath, aikAdkLink, arguments))
                        {
                            ServiceInterface.WriteToLog("addon installation failed");
                            return false;
                        }
                    }
                }

                // This final check decides the result for every path that reaches it. The failure
                // dialog is posted with BeginInvoke, so this method returns without waiting for
                // it.
                if (IsAikAdkInstalled(version))
                {
                    ServiceInterface.WriteToLog("adk installed correctly and complete");
                    return true;
                }

                ServiceInterface.WriteToLog("adk could not be installed correctly");
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    var errorForm = new ErrorForm("AIK/ADK was not installed correctly");
                    errorForm.ShowDialog();
                }));
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from starting setup or from registry access also end up here, since
                // installADK only guards the delete and download steps.
                Helper.LogException(ex);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    var errorForm = new ErrorForm("unable to install AIK/ADK " + Environment.NewLine + ex.Message);
                    errorForm.ShowDialog();
                }));
                return false;
            }
        }

        /// <summary>
        /// Maps a version to its download link resource; versions without a case leave the link
        /// empty.
        /// </summary>
        private static string getLink(WindowsVersion version)
        {
            string adkAikPath = "";
            switch (version)
            {
                case WindowsVersion.Windows7:
                    adkAikPath = Resources.AIK3;
                    break;
                case WindowsVersion.Windows8:
                    adkAikPath = Resources.ADK8;
                    break;
                case WindowsVersion.Windows81:
                    adkAikPath = Resources.ADK81;
                    break;
                case WindowsVersion.Windows10_1507:
                    adkAikPath = Resources.ADK10_1507;
                    break;
                case WindowsVersion.Windows10_1607:
                    adkAikPath = Resources.ADK10_1607;
                    break;
                case WindowsVersion.Windows10_1703:
                    adkAikPath = Resources.ADK10_1703;
                    break;
                case WindowsVersion.Windows10_1709:
                    adkAikPath = Resources.ADK10_1709;
                    break;
                case WindowsVersion.Windows10_1803:
                    adkAikPath = Resources.ADK10_1803;
                    break;
                case WindowsVersion.Windows10_1809:
                    adkAikPath = Resources.ADK10_1809;
                    break;
                case WindowsVersion.Windows10_1903:
                    adkAikPath = Resources.ADK10_1903;
                    break;
                default:
                    break;
            }
            return adkAikPath;
        }

        /// <summary>
        /// Replaces any earlier file at adkPath, downloads GoLinkBase plus the link into it, then
        /// runs it with the given feature arguments and waits. A download failure or a non-zero
        /// exit code gives false.
        /// </summary>
        private static bool installADK(string adkPath, string aikAdkLink, string arguments)
        {
            try
            {
                if (File.Exists(adkPath))
                {
                    ServiceInterface.WriteToLog("try deleting adk.exe");
                    File.Delete(adkPath);
                }

                ServiceInterface.WriteToLog("try downloading file");
                using (var wc = new System.Net.WebClient())
                {
                    wc.DownloadFile(Resources.GoLinkBase + aikAdkLink, adkPath);
                }
            }
            catch (Exception e)
            {
                Helper.LogException(e);
                return false;
            }
            ServiceInterface.WriteToLog("arguments are " + arguments.ToString());
            var wp = new ProcessStartInfo(adkPath)
            {
                UseShellExecute = true
            };
            wp.Arguments = arguments;
            // Blocks the calling thread until setup exits.
            Process p = Process.Start(wp);
            p.WaitForExit();
            // A non-zero exit code shows the error dialog directly on the calling thread before
            // returning false.
            if (p.ExitCode != 0)
            {
                var errorForm = new ErrorForm("AIK/ADK was not installed correctly");
                errorForm.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a file's product version to a kit version: 6.1, 6.2 and 6.3 give Windows 7, 8 and
        /// 8.1, and 10.0 is matched by build (for example, 10.0.17763 gives Windows10_1809). A
        /// missing file gives Unknown.
        /// </summary>
        private static WindowsVersion GetWindowsVersionFromExecutable(string executable)
        {
            if (!File.Exists(executable))
            {
                return WindowsVersion.Unknown;
            }
            FileVersionInfo fv = FileVersionInfo.GetVersionInfo(executable);
            // Catches major versions up to 6 with minor 0; a version such as 5.1 fails this test
            // because its minor part is 1, and it ends as Unknown.
            if (fv.ProductMajorPart <= 6 && fv.ProductMinorPart < 1)
            {
                return WindowsVersion.LowerThan7;
            }
            if (fv.ProductMajorPart == 6)
            {
                if (fv.ProductMinorPart == 1)
                {
                    return WindowsVersion.Windows7;
                }
                if (fv.ProductMinorPart == 2)
                {
                    return WindowsVersion.Windows8;
                }
                if (fv.ProductMinorPart == 3)
                {
                    return WindowsVersion.Windows81;
                }
            }
            // Windows 10 kits all report 10.0, so only the build number separates them.
            if (fv.ProductMajorPart == 10 && fv.ProductMinorPart == 0)
            {
                switch (fv.ProductBuildPart)
                {
                    case 10240:
                        return WindowsVersion.Windows10_1507;
                    case 14393:
                        return WindowsVersion.Windows10_1607;
                    case 15063:
                        return WindowsVersion.Windows10_1703;
                    case 16299:
                        return WindowsVersion.Windows10_1709;
                    case 17134:
                        return WindowsVersion.Windows10_1803;
                    case 17763:
                        return WindowsVersion.Windows10_1809;
                    case 18362:
                        return WindowsVersion.Windows10_1903;
                    // Any other 10.0 build, older or newer, is treated as Windows10_1903.
                    default:
                        return WindowsVersion.Windows10_1903;
                }
            }
            return WindowsVersion.Unknown;
        }

        /// <summary>
        /// Reads the running system's version from ntdll.dll in the system directory, using the
        /// same mapping.
        /// </summary>
        public static WindowsVersion GetWindowsVersion()
        {
            return GetWindowsVersionFromExecutable(Path.Combine(Environment.SystemDirectory, @"ntdll.dll"));
        }

        /// <summary>
        /// True when any entry exists, including entries that hold only the AddOnNeeded marker.
        /// </summary>
        public static bool IsAikAdkInstalled()
        {
            return GetAikAdkRoots().Count > 0;
        }

        /// <summary>
        /// True only for an entry of the given version that holds a folder rather than the
        /// AddOnNeeded marker; each call rebuilds the roots from the registry and disk.
        /// </summary>
        public static bool IsAikAdkInstalled(WindowsVersion version)
        {
            if (GetAikAdkRoots().Count <= 0)
            {
                return false;
            }
            else
            {
                foreach (KeyValuePair<WindowsVersion, string> item in GetAikAdkRoots())
                {
                    if (item.Key == version && item.Value.ToString() != "AddOnNeeded")
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
