/*
 * Builds a bootable Windows PE image under the system drive and arranges for the machine to start
 * it once. Prepare runs its stages in a fixed order: make sure the ADK is present, let copype lay
 * out a fresh working tree, mount boot.wim, add packages, copy the .NET runtime and this program
 * in, unmount with commit, and only then add the boot entry, since that entry points at the
 * committed boot.wim. All host programs go through Run, which logs each call and throws on a
 * non-zero exit code. Prepare catches any exception, logs it, and returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QUALERIO.Pages;

namespace QUALERIO.Services
{
    /// <summary>
    /// Prepares the restart into Windows PE that erases the PE deletion list: a WinPE image made
    /// with the Windows ADK (installed through ADKHelper where it is missing), holding this program
    /// and the .NET runtime it runs on, started once by the boot manager. The ADK's tools, DISM
    /// and bcdedit are host programs.
    /// </summary>
    internal static class PEBoot
    {
        /// <summary>
        /// With SystemDrive "C:" this gives "C:\"; if the variable is unset, the null concatenates
        /// away and leaves a lone backslash.
        /// </summary>
        private static string SystemDrive => Environment.GetEnvironmentVariable("SystemDrive") + "\\";

        /// <summary>
        /// AddBootEntry writes the same \QUALERIO_PE path into the boot entry by hand, so a change
        /// here must be made there too.
        /// </summary>
        private static string Folder => Path.Combine(SystemDrive, "QUALERIO_PE");

        /// <summary>
        /// Builds the image and the boot entry; step shows each step. False when it failed.
        /// </summary>
        internal static bool Prepare(Action<string> step)
        {
            try
            {
                ADKHelper.WindowsVersion version = ADKHelper.GetWindowsVersion();
                if (!ADKHelper.IsAikAdkInstalled(version))
                {
                    step(PageStrings.NoADK + " " + PageStrings.installADK);
                    // When installation fails, nothing is built and no boot entry is touched.
                    if (!ADKHelper.InstallAIKADK(version))
                    {
                        return false;
                    }
                }
                // A version with no known root throws here, and the catch below turns that into
                // false.
                string adk = ADKHelper.GetAikAdkRoots()[version];
                // The same name serves as the copype argument and as the WinPE_OCs subfolder.
                string architecture = Environment.Is64BitOperatingSystem ? "amd64" : "x86";
                step(PageStrings.PrepareBoot);
                // The previous tree is removed so copype starts from a fresh layout.
                if (Directory.Exists(Folder))
                {
                    Directory.Delete(Folder, true);
                }
                // The environment script and copype run in one cmd so the variables the script
                // sets are there for copype; the outer quote pair keeps cmd /c from stripping the
                // inner quoted paths.
                Run("cmd.exe", "/c \"\"" + Path.Combine(adk, "Deployment Tools", "DandISetEnv.bat") + "\" && copype " + architecture + " \"" + Folder + "\"\"");
                string mount = Path.Combine(Folder, "mount"), image = Path.Combine(Folder, "media", "sources", "boot.wim");
                step(PageStrings.LoadBoot);
                // Until the unmount below, every change is made to this mounted folder, not to
                // boot.wim itself.
                Run("dism.exe", "/Mount-Image /ImageFile:\"" + image + "\" /Index:1 /MountDir:\"" + mount + "\"");
                // WinPE-NetFx depends on WinPE-WMI, so the WMI packages are added first.
                foreach (string package in new[] { "WinPE-WMI", "WinPE-StorageWMI", "WinPE-NetFx" })
                {
                    Run("dism.exe", "/Image:\"" + mount + "\" /Add-Package /PackagePath:\"" + Path.Combine(adk, "Windows Preinstallation Environment", architecture, "WinPE_OCs", package + ".cab") + "\"");
                }
                step(PageStrings.ImportNET);
                // CoreLib sits in shared\Microsoft.NETCore.App\<version>, so three levels up is
                // the dotnet root, e.g. C:\Program Files\dotnet.
                string dotnet = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "..", "..", ".."));
                Copy(Path.Combine(dotnet, "host"), Path.Combine(mount, "Program Files", "dotnet", "host"));
                Copy(Path.Combine(dotnet, "shared"), Path.Combine(mount, "Program Files", "dotnet", "shared"));
                Copy(AppContext.BaseDirectory, Path.Combine(mount, "Program Files", "QUALERIO"));
                // startnet.cmd runs when PE starts; the leading line break keeps the new command
                // off any last line, and X: is the drive PE gives its RAM disk, where the mount
                // folder's contents appear.
                File.AppendAllText(Path.Combine(mount, "Windows", "System32", "startnet.cmd"), "\r\n\"X:\\Program Files\\QUALERIO\\QUALERIO.exe\"\r\n");
                step(PageStrings.UnloadBoot);
                // Without /Commit, the packages and copies would be discarded.
                Run("dism.exe", "/Unmount-Image /MountDir:\"" + mount + "\" /Commit");
                AddBootEntry();
                step(PageStrings.FinishedBoot);
                return true;
            }
            catch (Exception ex)
            {
                Helper.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// A boot entry that starts the image from a RAM disk, for the next start only.
        /// </summary>
        private static void AddBootEntry()
        {
            string drive = SystemDrive.TrimEnd('\\');
            // UEFI systems boot through winload.efi, BIOS systems through winload.exe, judged from
            // the current entry.
            string loader = Run("bcdedit.exe", "/enum {current}").Contains("winload.efi") ? "winload.efi" : "winload.exe";
            // This may fail because the entry already exists from an earlier run; the /set calls
            // then reuse it.
            Run("bcdedit.exe", "/create {ramdiskoptions} /d QUALERIO", false);
            Run("bcdedit.exe", "/set {ramdiskoptions} ramdisksdidevice partition=" + drive);
            Run("bcdedit.exe", "/set {ramdiskoptions} ramdisksdipath \\QUALERIO_PE\\media\\boot\\boot.sdi");
            // bcdedit reports the new entry's GUID in its output; without a match, Value is empty.
            string entry = Regex.Match(Run("bcdedit.exe", "/create /d QUALERIO /application osloader"), @"\{[0-9a-fA-F-]+\}").Value;
            string ramdisk = "ramdisk=[" + drive + "]\\QUALERIO_PE\\media\\sources\\boot.wim,{ramdiskoptions}";
            foreach (string setting in new[] { "device " + ramdisk, "osdevice " + ramdisk, "path \\windows\\system32\\boot\\" + loader, "systemroot \\windows", "winpe yes", "detecthal yes" })
            {
                Run("bcdedit.exe", "/set " + entry + " " + setting);
            }
            // Sets only the next start; the default entry stays as it was.
            Run("bcdedit.exe", "/bootsequence " + entry);
        }

        private static string Run(string program, string arguments, bool mustSucceed = true)
        {
            var start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before waiting, so a full pipe cannot block
                // the child while this waits.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                FunctionCore.ServiceInterface.WriteToLog(program + " " + arguments + ": " + process.ExitCode + " " + output);
                if (mustSucceed && process.ExitCode != 0)
                {
                    throw new InvalidOperationException(program + " " + arguments + ": " + output);
                }
                return output;
            }
        }

        private static void Copy(string from, string to)
        {
            // Relative paths keep the folder tree, each file's folder is created first, and
            // existing files are overwritten.
            foreach (string file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories).ToList())
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
