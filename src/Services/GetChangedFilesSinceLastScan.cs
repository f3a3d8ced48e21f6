/*
 * Collects locations that may hold private traces into the shared FoundObjects list: browser
 * profile folders, temp and crash dump locations, Flash Player folders, thumbnail cache files, the
 * Recent folder, recycle bin entries and an FTP registry key. It then copies into ChangedObjects
 * only the file or directory entries written more than an hour after the last analysis time.
 * FindObjects is the entry point: it clears both static lists, runs the probes enabled in
 * settings, filters them, counts the result and publishes the count to the main window.
 * GetFreeSpaceAmount works on its own, comparing current free space on fixed drives with the
 * amount stored in settings. The two methods share state only through Settings.Default and
 * MainWindow.main.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FunctionCore;
using Microsoft.Win32;
using QUALERIO.NavigationAction;
using QUALERIO.Function;
using QUALERIO.Function.Task;
using QUALERIO.Function.Engine;
using QUALERIO.Pages;
using QUALERIO.Function.Properties;
using QUALERIO.Services;

namespace QUALERIO.Services
{
    /// <summary>
    /// This Class collect all different Possible privacy breaker and store it into the iternal List: Found objects
    /// The Objects are collected in different Areas on the disk.
    /// </summary>
    class GetChangedFilesSinceLastScan
    {
        /// <summary>
        /// Filled by FindBrowserData and FindTempData. The list is static and shared by every
        /// caller, so FindObjects clears it before each run; otherwise entries would pile up across
        /// calls.
        /// </summary>
        public static List<XmlFileSystemObject> FoundObjects = new List<XmlFileSystemObject>();
        /// <summary>
        /// Subset of FoundObjects chosen by checkChanged. Its Count is the base of the total that
        /// FindObjects returns.
        /// </summary>
        public static List<XmlFileSystemObject> ChangedObjects = new List<XmlFileSystemObject>();
        /// <summary>
        /// find the all objects and store it into the FoundObjects list
        /// </summary>
        public static int FindObjects()
        {
            var retVal = 0;
            // Both lists are cleared before any probe runs, so checkChanged only sees objects
            // found in this call.
            ChangedObjects.Clear();
            FoundObjects.Clear();
            // Each area is gated by its own setting and wrapped in a catch-all. An exception ends
            // that area's probes early but keeps whatever had already been added, and the other
            // area and the filter still run.
            if (Settings.Default.AnalyseBrowserData)
            {
                try
                {
                    FindBrowserData();
                }
                catch (Exception) { }
            }
            if (Settings.Default.AnalyseTempWinData)
            {
                try
                {
                    FindTempData();
                }
                catch { }
            }
            // Must come after both probe methods, because it reads FoundObjects to fill
            // ChangedObjects.
            checkChanged();
            retVal = ChangedObjects.Count;
            // The total counts each changed object once, plus the direct files and subdirectories
            // of each changed directory, without recursing. Example: three changed objects, one of
            // them a folder with 4 files and 2 subfolders, give 3 + 4 + 2 = 9.
            foreach (var fso in ChangedObjects)
            {
                try
                {
                    if (fso.ObjectType == XmlFileSystemObjectType.Directory)
                    {
                        // A directory that can't be listed throws here and is skipped by the
                        // catch, but it still counts once in the base count.
                        var dirInfo = new DirectoryInfo(fso.ObjectPath);
                        retVal += dirInfo.GetFiles().Length;
                        retVal += dirInfo.GetDirectories().Length;
                    }
                }
                catch { }
            }
            // The count is pushed to the main window as well as returned, so MainWindow.main must
            // already be set when this runs.
            MainWindow.main.objects = retVal;
            return retVal;
        }

        /// <summary>
        /// Returns the growth in free space on ready fixed drives since the stored
        /// LastFreeSpaceAmount. It returns -1 when there is no growth or when the last analysis was
        /// within the past hour.
        /// </summary>
        public static Int64 GetFreeSpaceAmount()
        {
            // With ScanFreeSpace off it stays -1, and the check below then returns -1 for any
            // non-negative stored amount; otherwise the sum starts at 0.
            Int64 returnval = -1;
            if (Settings.Default.ScanFreeSpace)
            {
                returnval = 0;
                // Only drives that are ready and of type Fixed count, so removable, network and
                // optical drives are skipped. IsReady is checked first because TotalFreeSpace
                // throws on a drive that isn't ready.
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (d.IsReady == true && d.DriveType == DriveType.Fixed)
                    {
                        returnval += d.TotalFreeSpace;
                    }
                }
            }
            //calculate is there was any change in the free disk space?
            if (returnval - Settings.Default.LastFreeSpaceAmount > 0)
            {
                // Growth is only reported once more than an hour has passed since
                // LastAnalysisDateTime. Example: stored 50 GB, now 60 GB, last analysis 2 hours
                // ago gives 10 GB; the same numbers 30 minutes after the analysis give -1.
                if ((DateTime.Now - Settings.Default.LastAnalysisDateTime).TotalHours > 1)
                {
                    //compare wtih last analysis -result there is a change - value is displayed
                    returnval -= Settings.Default.LastFreeSpaceAmount;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Equal or lower free space also gives -1, so callers can't tell a decrease from
                // the disabled setting.
                return -1;
            }
            // Only the positive-difference path reaches this line, so MainWindow.main.amount is
            // left unchanged whenever -1 is returned.
            MainWindow.main.amount = returnval;
            return returnval;
        }

        /// <summary>
        /// Adds each known browser data folder that exists. Where both are listed, the same
        /// relative path is probed under the roaming (ApplicationData) and the local
        /// (LocalApplicationData) profile roots.
        /// </summary>
        private static void FindBrowserData()
        {
            //find only known directories/objects verified on real systems - see known issues

            //FireFox
            try
            {
                // Each probe builds one XmlFileSystemObject only to test ObjectExists and a second
                // one to store. Each probe has its own try, so a missing folder doesn't stop the
                // probes after it.
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Mozilla\Firefox\Profiles");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Mozilla\Firefox\Profiles");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            //Chrome
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Google\Chrome\User Data\Default");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome\User Data\Default");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            //Chrome-Beta
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Google\Chrome Beta\User Data\Default");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome Beta\User Data\Default");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //MSEdge
            try
            {
                // The question marks stay in the path handed to XmlFileSystemObject as written;
                // whether they match a folder depends on how that type resolves the path.
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\Microsoft.MicrosoftEdge_?????????????");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            // MS IE 11 Win10Def
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\windows_ie_ac_001");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //IE WinXPDef
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Internet Explorer");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            // MS IE 11 Win7Def
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Packages\windows_ie_ac_001");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            //IE WinXPDef
            try
            {
                string sThisUsersDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer");
                if (new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(sThisUsersDir, XmlFileSystemObjectType.Directory));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            // Opera 10
            //could not verify Opera Directories on systems
        }

        /// <summary>
        /// Adds temporary and trace locations in a fixed order: the FTP registry key, *.chk files
        /// one folder level below the SystemDrive root, crash dump locations read from the
        /// registry, user and machine TEMP, the Flash Player folders, the thumbnail cache files,
        /// the Recent folder and the recycle bin entries.
        /// </summary>
        private static void FindTempData()
        {
            // This probe and the .chk probe below have no try of their own. An exception in either
            // ends FindTempData inside the catch in FindObjects, and none of the later locations
            // are collected.
            if (new XmlFileSystemObject(@"HKEY_CURRENT_USER\Software\Microsoft\FTP\", XmlFileSystemObjectType.Registry, true).ObjectExists)
            {
                FoundObjects.Add(new XmlFileSystemObject(@"HKEY_CURRENT_USER\Software\Microsoft\FTP\", XmlFileSystemObjectType.Registry, true));
            }

            //delete Chkdsk - sure? => verified on real PC - you can get a lot of files
            if (new XmlFileSystemObject(Environment.GetEnvironmentVariable("SystemDrive") + "\\*\\*.chk", XmlFileSystemObjectType.File, true).ObjectExists == true)
            {
                FoundObjects.Add(new XmlFileSystemObject(Environment.GetEnvironmentVariable("SystemDrive") + "\\*\\*.chk", XmlFileSystemObjectType.File, true));
            }

            //windows crash dumps
            try
            {
                // Registry.LocalMachine formats as its key name, so both values come from
                // HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Control\CrashControl. Both values are
                // read before either one is checked.
                var dumpFile = SettingsClass.ReadFromRegistry(string.Format(System.Globalization.CultureInfo.CurrentCulture, @"{0}\{1}", Registry.LocalMachine, @"SYSTEM\ControlSet001\Control\CrashControl"), "DumpFile", false);
                var minDumpdir = SettingsClass.ReadFromRegistry(string.Format(System.Globalization.CultureInfo.CurrentCulture, @"{0}\{1}", Registry.LocalMachine, @"SYSTEM\ControlSet001\Control\CrashControl"), "MinidumpDir", false);
                if (new XmlFileSystemObject(minDumpdir, XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(minDumpdir, XmlFileSystemObjectType.Directory, true));
                }
                if (new XmlFileSystemObject(dumpFile, XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(dumpFile, XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }


            //Windows Temp Path %TEMP%
            try
            {
                // The User and Machine targets read the per-user and the system-wide TEMP setting
                // separately, and each one is probed and added on its own.
                if (new XmlFileSystemObject(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //Windows Temp Path %TEMP%
            try
            { 
                if (new XmlFileSystemObject(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine), XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine), XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //Flash Cookies
            try
            {
                if (new XmlFileSystemObject(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Adobe\Flash Player"), XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Adobe\Flash Player"), XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                if (new XmlFileSystemObject(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Macromedia\Flash Player"), XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Macromedia\Flash Player"), XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //Thumbnail
            try
            {
                // Only these five named cache files are probed; other files in the same Explorer
                // folder are not collected.
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_1024.db", XmlFileSystemObjectType.File).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_1024.db", XmlFileSystemObjectType.File));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_256.db", XmlFileSystemObjectType.File).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_256.db", XmlFileSystemObjectType.File));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_32.db", XmlFileSystemObjectType.File).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_32.db", XmlFileSystemObjectType.File));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_idx.db", XmlFileSystemObjectType.File).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_idx.db", XmlFileSystemObjectType.File));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            try
            {
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_sr.db", XmlFileSystemObjectType.File).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\Windows\Explorer\thumbcache_sr.db", XmlFileSystemObjectType.File));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }
            //Last used documents
            try
            {
                // The Recent folder is added as a whole Directory object, so checkChanged judges
                // it by the folder's own timestamp.
                if (new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.Recent), XmlFileSystemObjectType.Directory, true).ObjectExists == true)
                {
                    FoundObjects.Add(new XmlFileSystemObject(Environment.GetFolderPath(Environment.SpecialFolder.Recent), XmlFileSystemObjectType.Directory, true));
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (FileNotFoundException) { }

            //Recycle Bin (Trash)
            string[] strTrashdirs = ManagedMethods.ListTrashFiles(true);

            // Every path the recycle bin listing returns is added as a File-type object without an
            // existence check; an empty array adds nothing.
            if (strTrashdirs.Length > 0)
            {
                foreach (string d in strTrashdirs)
                {
                    FoundObjects.Add(new XmlFileSystemObject(d, XmlFileSystemObjectType.File));
                }
            }

        }

        /// <summary>
        /// Filter all FoundObjects if they are older than the Last scan date
        /// </summary>
        private static void checkChanged()
        {
            // Registry objects fail the type test and so never count as changed.
            foreach (var fso in FoundObjects)
            {
                if (fso.ObjectType == XmlFileSystemObjectType.File || fso.ObjectType == XmlFileSystemObjectType.Directory)
                {
                    // FileInfo is also used for directory paths; its LastWriteTime then gives the
                    // directory entry's own timestamp.
                    FileInfo fil = new FileInfo(fso.ObjectPath);
                    // An object is kept only if it was written more than an hour after the last
                    // analysis. Example: last analysis at 10:00, a write at 10:40 gives 0.67 hours
                    // and is skipped, while a write at 11:30 gives 1.5 and is kept.
                    if ((fil.LastWriteTime - Settings.Default.LastAnalysisDateTime).TotalHours > 1)
                    {
                        ChangedObjects.Add(fso);
                    }
                }
            }
        }
    }
}
