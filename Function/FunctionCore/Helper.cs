using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace FunctionCore
{
    /// <summary>
    /// Checks of the environment the program runs in, shared by the engine and the GUI (whose own
    /// helper derives from this class).
    /// </summary>
    public class Helper
    {
        protected Helper()
        {
        }

        /// <summary>
        /// True when the program runs in Windows PE, which marks itself with the MiniNT key.
        /// </summary>
        public static bool AmIPE()
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\MiniNT"))
            {
                return key != null;
            }
        }

        /// <summary>
        /// True on the rescue system, which starts Windows from drive X: and brings its own browser
        /// there (the help opens it).
        /// </summary>
        public static bool AmIBlueCon()
        {
            return OperatingSystem.IsWindows()
                && string.Equals(Environment.GetEnvironmentVariable("SystemDrive"), "X:", StringComparison.OrdinalIgnoreCase)
                && File.Exists(@"X:\Program Files\Mozilla Firefox\firefox.exe");
        }

        /// <summary>
        /// True when the user's token holds the administrators' group; elsewhere when the process
        /// acts as root now.
        /// </summary>
        public static bool UserIsAdministrator
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                {
                    return geteuid() == 0;
                }
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }

        /// <summary>
        /// True when the process runs elevated.
        /// </summary>
        public static bool IsStartedAsAdministrator => Environment.IsPrivilegedProcess;

        /// <summary>
        /// A path as this system writes it; the pages join paths with "\".
        /// </summary>
        internal static string ToLocalPath(string path) => Path.DirectorySeparatorChar == '/' && path != null ? path.Replace('\\', '/') : path;

        [DllImport("libc")]
        private static extern uint geteuid();

        public static void LogException(Exception ex)
        {
            ServiceInterface.WriteToLog("Exception: " + ex);
        }

        /// <summary>
        /// The bytes of all files below the folder, or only of those directly in it. Folders that
        /// cannot be read add nothing.
        /// </summary>
        public static long GetDirectorySize(string path, bool onlyTopLevel)
        {
            try
            {
                var options = new EnumerationOptions
                {
                    RecurseSubdirectories = !onlyTopLevel,
                    IgnoreInaccessible = true,
                    AttributesToSkip = 0
                };
                return new DirectoryInfo(path).EnumerateFiles("*", options).Sum(file => file.Length);
            }
            catch (IOException)
            {
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        /// <summary>
        /// True when one of the named programs runs.
        /// </summary>
        public static bool ProcessesFound(string[] processNames)
        {
            return processNames != null && processNames.Any(name => Process.GetProcessesByName(name).Length > 0);
        }
    }
}
