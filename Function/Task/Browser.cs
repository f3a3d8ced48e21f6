using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FunctionCore;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// A browser: where its program is registered, where the current user's profiles lie, and which
    /// version it is.
    /// </summary>
    internal sealed class Browser
    {
        private readonly string _executable;
        private readonly string[][] _profileFolders;
        private readonly int _oldestSupportedMajorVersion;

        /// <param name="profileFolders">The folders that hold the profiles, below the roaming or the
        /// local application data; "*" stands for every profile.</param>
        internal Browser(string name, string executable, string[] processNames, int oldestSupportedMajorVersion, params string[][] profileFolders)
        {
            Name = name;
            _executable = executable;
            ProcessNames = processNames;
            _oldestSupportedMajorVersion = oldestSupportedMajorVersion;
            _profileFolders = profileFolders;
        }

        internal static readonly Browser Chrome = new Browser("Google Chrome", "chrome.exe", new[] { "chrome" }, 60,
            new[] { "Google", "Chrome", "User Data", "*" });

        internal static readonly Browser Firefox = new Browser("Mozilla Firefox", "firefox.exe", new[] { "firefox" }, 60,
            new[] { "Mozilla", "Firefox", "Profiles", "*" });

        internal static readonly Browser Edge = new Browser("Microsoft Edge", "msedge.exe", new[] { "msedge", "MicrosoftEdge", "iexplore" }, 79,
            new[] { "Microsoft", "Edge", "User Data", "*" });

        internal string Name { get; }

        internal string[] ProcessNames { get; }

        /// <summary>
        /// The program as Windows registers it (App Paths), or null.
        /// </summary>
        private string ProgramPath
        {
            get
            {
                string path = SettingsClass.ReadFromRegistry(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + _executable, string.Empty, false).Trim('"');
                return File.Exists(path) ? path : null;
            }
        }

        /// <summary>
        /// The folders of every profile of the current user, in the roaming and in the local
        /// application data.
        /// </summary>
        internal IEnumerable<string> Profiles()
        {
            var roots = new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) }
                .Where(root => root.Length > 0).Distinct();
            return roots.SelectMany(root => _profileFolders.Select(folder => Path.Combine(root, Path.Combine(folder))))
                .SelectMany(path => new XmlFileSystemObject(path, XmlFileSystemObjectType.Directory).Expand())
                .Where(path => !Path.GetFileName(path).Equals("System Profile", StringComparison.OrdinalIgnoreCase))
                .Distinct().ToList();
        }

        /// <summary>
        /// Installed means registered with Windows, or leaving a profile of the current user.
        /// </summary>
        internal bool IsInstalled => ProgramPath != null || Profiles().Any();

        /// <summary>
        /// The version of the registered program, else the last one that wrote a profile.
        /// </summary>
        internal string Version
        {
            get
            {
                string program = ProgramPath;
                if (program != null)
                {
                    return FileVersionInfo.GetVersionInfo(program).ProductVersion ?? string.Empty;
                }
                foreach (string profile in Profiles())
                {
                    string lastVersion = Path.Combine(Path.GetDirectoryName(profile), "Last Version");
                    if (File.Exists(lastVersion))
                    {
                        return File.ReadAllText(lastVersion).Trim();
                    }
                    string compatibility = Path.Combine(profile, "compatibility.ini");
                    if (File.Exists(compatibility))
                    {
                        string line = File.ReadLines(compatibility).FirstOrDefault(l => l.StartsWith("LastVersion=", StringComparison.Ordinal));
                        if (line != null)
                        {
                            return line.Substring("LastVersion=".Length).Split('_')[0];
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Where the version is unknown, the profiles' layout is what counts, and it is supported.
        /// </summary>
        internal bool MajorVersionIsSupported => !int.TryParse(Version.Split('.')[0], out int major) || major >= _oldestSupportedMajorVersion;
    }
}
