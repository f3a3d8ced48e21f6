/*
 * Registers one child task for each browser and kind of data. Each child knows which names to look
 * for in every profile of its browser and, for some, one folder under LocalApplicationData.
 * ChildTasks hands out only the children whose browser reports itself installed, checking each
 * browser name once per call. A child works out its targets only when they are enumerated: each
 * profile folder is joined with each name, the LocalApplicationData folder is added last, and only
 * paths that exist come back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionCore;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Groups the browser data: one child for each kind of data of each browser. Only the
    /// children of installed browsers are offered, grouped by browser.
    /// </summary>
    public sealed class DeleteInternetFilesTask : BaseTask
    {
        /// <summary>
        /// The Browser.Chrome and Browser.Edge children share these arrays. Each entry is relative
        /// to a profile folder and may be a file or a folder; which one is decided only when the
        /// targets are enumerated, and an entry that is neither is skipped.
        /// </summary>
        private static readonly string[] ChromiumHistory = { "History", "History-journal", "Visited Links", "Top Sites", "Top Sites-journal", "Shortcuts", "Shortcuts-journal" };
        private static readonly string[] ChromiumCookies = { "Cookies", "Cookies-journal", Path.Combine("Network", "Cookies"), Path.Combine("Network", "Cookies-journal") };
        private static readonly string[] ChromiumCache = { "Cache", "Code Cache", "GPUCache" };
        private static readonly string[] ChromiumPasswords = { "Login Data", "Login Data-journal", "Login Data For Account", "Login Data For Account-journal" };
        private static readonly string[] ChromiumBookmarks = { "Bookmarks", "Bookmarks.bak" };

        private DeleteInternetFilesTask()
            : base(new Guid("5D2C9E1B-7A4F-4E3D-8C6B-2F1A0E9D8C7B"), Strings.DeleteInternetFilesTaskName, Strings.DeleteInternetFilesTaskDescription)
        {
            // The params overload takes either a ready array, as here, or loose names, as on the
            // downloads lines, and passes null as the LocalApplicationData path.
            Child("AF431905-235A-4337-9175-ED96F73A6BDB", Strings.BrowserHistory, Browser.Chrome, ChromiumHistory);
            Child("53aa5d82-1204-4d1b-b640-13a11f6096ba", Strings.BrowserDownloads, Browser.Chrome, "DownloadMetadata");
            Child("3FA42A6B-496E-41c9-ABF4-BA5CDCCF5093", Strings.BrowserCookies, Browser.Chrome, ChromiumCookies);
            Child("1EEDD796-26D4-4f08-9170-968BAFFBE85A", Strings.BrowserCache, Browser.Chrome, ChromiumCache);
            Child("B3D6ACA9-81E2-4aa1-9EEB-D6555A93457B", Strings.BrowserPasswords, Browser.Chrome, ChromiumPasswords);
            Child("A39BFB92-6A82-43f2-9F9E-8A8052BA29DA", Strings.BrowserBookmarks, Browser.Chrome, ChromiumBookmarks);

            Child("5114AE58-3E65-45c5-BE99-41CB93D631F8", Strings.BrowserHistory, Browser.Firefox, "places.sqlite", "places.sqlite-wal", "places.sqlite-shm", "formhistory.sqlite", "sessionstore.jsonlz4", "sessionstore-backups");
            Child("375760D8-9BBC-4697-9CA4-E28777FEE656", Strings.BrowserDownloads, Browser.Firefox, "downloads.sqlite", "downloads.json");
            Child("45232718-1422-4edf-83BC-A431C6C8AE34", Strings.BrowserCookies, Browser.Firefox, "cookies.sqlite", "cookies.sqlite-wal", "cookies.sqlite-shm");
            Child("6B1D499B-CB60-4f23-A5DD-AC8CA0630AB3", Strings.BrowserCache, Browser.Firefox, "cache2", "startupCache", "thumbnails");
            Child("4FC76DA0-6A89-4a3e-83C4-D4DF05DE22BF", Strings.BrowserPasswords, Browser.Firefox, "logins.json", "key4.db", "key3.db", "signons.sqlite");
            Child("DD9D585D-18FE-4BEA-9EDB-1FB004A82417", Strings.BrowserBookmarks, Browser.Firefox, "bookmarkbackups", "bookmarks.html");

            Child("F2451503-CF67-401c-B6EB-1B933781939A", Strings.BrowserHistory, Browser.Edge, ChromiumHistory);
            // Internet Explorer's history, which the old Edge shares.
            Child("68C8094D-92B2-4664-9328-D733016DA2AB", Strings.BrowserHistoryInternetExplorer, Browser.Edge, Array.Empty<string>(), Path.Combine("Microsoft", "Windows", "History"));
            Child("452BA196-319E-4AE4-BB10-CB1118838062", Strings.BrowserDownloads, Browser.Edge, "DownloadMetadata");
            // This child targets both the per-profile cookie names and one folder under
            // LocalApplicationData, which is appended after all profile paths.
            Child("512FFC26-3417-496a-9D04-9E7BCD20DE09", Strings.BrowserCookies, Browser.Edge, ChromiumCookies, Path.Combine("Microsoft", "Windows", "INetCookies"));
            Child("CE1A1A48-1109-4852-9B63-D1BE6AE07DF9", Strings.BrowserCache, Browser.Edge, ChromiumCache, Path.Combine("Microsoft", "Windows", "INetCache"));
            Child("DE666B05-ED4B-4bea-A16A-50B3B6A3ADC3", Strings.BrowserPasswords, Browser.Edge, ChromiumPasswords);
            Child("0914DC01-88C1-4821-80C2-9E4BBF1C3363", Strings.BrowserBookmarks, Browser.Edge, ChromiumBookmarks);
        }

        public static DeleteInternetFilesTask Instance { get; } = new DeleteInternetFilesTask();

        /// <summary>
        /// Each browser is looked up once, not once for each of its children.
        /// </summary>
        public override List<BaseTask> ChildTasks
        {
            get
            {
                // The cache lives only for this call, so a browser installed or removed since the
                // last read shows up on the next one. Because it is keyed by ProgramName, if
                // base.ChildTasks holds the 19 children registered above for three browsers, one
                // call reads ProgramIsInstalled three times.
                var installed = new Dictionary<string, bool>();
                var children = new List<BaseTask>();
                foreach (BaseTask child in base.ChildTasks)
                {
                    if (!installed.TryGetValue(child.ProgramName, out bool isInstalled))
                    {
                        isInstalled = child.ProgramIsInstalled;
                        installed[child.ProgramName] = isInstalled;
                    }
                    if (isInstalled)
                    {
                        children.Add(child);
                    }
                }
                // A new list on every call, in the order base.ChildTasks gives, so a caller can
                // change it without touching the registered children.
                return children;
            }
        }

        private void Child(string id, string name, Browser browser, params string[] inEveryProfile) => Child(id, name, browser, inEveryProfile, null);

        /// <summary>
        /// The GUID text must parse, or new Guid throws FormatException and the constructor, and
        /// with it Instance, fails.
        /// </summary>
        private void Child(string id, string name, Browser browser, string[] inEveryProfile, string inLocalApplicationData)
        {
            AddChildTask(new BrowserDataTask(new Guid(id), name, browser, inEveryProfile, inLocalApplicationData));
        }

        /// <summary>
        /// One kind of data of one browser: files, or folders whose content goes, in every profile.
        /// </summary>
        private sealed class BrowserDataTask : BaseTask
        {
            private readonly Browser _browser;
            private readonly string[] _inEveryProfile;
            private readonly string _inLocalApplicationData;

            /// <summary>
            /// The description appends the browser name in parentheses: name N for a browser named
            /// B gives "N (B)", which tells the same data kind of different browsers apart.
            /// </summary>
            internal BrowserDataTask(Guid id, string name, Browser browser, string[] inEveryProfile, string inLocalApplicationData)
                : base(id, name, name + " (" + browser.Name + ")")
            {
                _browser = browser;
                _inEveryProfile = inEveryProfile;
                _inLocalApplicationData = inLocalApplicationData;
            }

            /// <summary>
            /// All program facts forward to the Browser object, so every child of one browser gives
            /// the same answers to the ChildTasks filter and to version checks.
            /// </summary>
            public override string ProgramName => _browser.Name;

            public override string[] ProcessNames => _browser.ProcessNames;

            public override bool ProgramIsInstalled => _browser.IsInstalled;

            public override string DisplayProgramVersion => _browser.Version;

            public override bool InstalledProgramMajorVersionIsSupported => _browser.MajorVersionIsSupported;

            protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects
            {
                get
                {
                    // This is lazy and rebuilt on each enumeration, so the profiles are listed
                    // anew each time and every profile is paired with every name. With profiles P1
                    // and P2 and ChromiumBookmarks it gives P1\Bookmarks, P1\Bookmarks.bak,
                    // P2\Bookmarks and P2\Bookmarks.bak.
                    IEnumerable<string> paths = _browser.Profiles().SelectMany(profile => _inEveryProfile.Select(name => Path.Combine(profile, name)));
                    if (_inLocalApplicationData != null)
                    {
                        paths = paths.Append(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _inLocalApplicationData));
                    }
                    foreach (string path in paths)
                    {
                        // The directory test comes first, so a folder is never offered as a file.
                        // A path that is neither is dropped without a report.
                        if (Directory.Exists(path))
                        {
                            // Folders take the flag true, matching the folders whose content goes,
                            // while files use the two-argument form.
                            yield return new XmlFileSystemObject(path, XmlFileSystemObjectType.Directory, true);
                        }
                        else if (File.Exists(path))
                        {
                            yield return new XmlFileSystemObject(path, XmlFileSystemObjectType.File);
                        }
                    }
                }
            }
        }
    }
}
