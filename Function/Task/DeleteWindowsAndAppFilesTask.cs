/*
 * Groups eight trace-cleaning tasks under one parent singleton, which creates them in its
 * constructor. Each child's Instance finds that same object again by type in the parent's
 * ChildTasks, so reaching any child builds the parent first. Every child except DeleteRecyclerTask
 * derives candidate paths from special folders, environment variables or registry values and
 * passes them through Existing. Existing drops null or empty paths and exact duplicates and keeps
 * only targets whose ObjectExists is true. Targets are computed anew on each read of
 * PredefinedTargetObjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionCore;
using Microsoft.Win32;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Groups the traces Windows and programs leave; its children are what the user chooses.
    /// </summary>
    public sealed class DeleteWindowsAndAppFilesTask : BaseTask
    {
        /// <summary>
        /// Each child type is added exactly once, which Child&lt;T&gt; requires.
        /// </summary>
        private DeleteWindowsAndAppFilesTask()
            : base(new Guid("9B3E7C1D-2A5F-4B8E-A6D4-1C0F3E5B7A92"), Strings.DeleteWindowsAndAppFilesTaskName, Strings.DeleteWindowsAndAppFilesTaskDescription)
        {
            AddChildTask(new DeleteLastOpenedFilesTask());
            AddChildTask(new DeletePicturePreviewCacheTask());
            AddChildTask(new DeleteTempWindowsFilesTask());
            AddChildTask(new DeleteRecyclerTask());
            AddChildTask(new DeleteAdobeFlashTask());
            AddChildTask(new DeleteDumpsTask());
            AddChildTask(new DeleteCheckDiskFilesTask());
            AddChildTask(new DeleteFTPAccountsTask());
        }

        public static DeleteWindowsAndAppFilesTask Instance { get; } = new DeleteWindowsAndAppFilesTask();

        /// <summary>
        /// Single throws InvalidOperationException when ChildTasks holds no child of type T or more
        /// than one, so each child's Instance works only while exactly one such child is
        /// registered.
        /// </summary>
        internal T Child<T>() where T : BaseTask => ChildTasks.OfType<T>().Single();

        /// <summary>
        /// The targets that exist: content-only folders and keys, and files.
        /// </summary>
        internal static IEnumerable<XmlFileSystemObject> Existing(XmlFileSystemObjectType type, params string[] paths) =>
            paths.Where(path => !string.IsNullOrEmpty(path)).Distinct().Select(path => new XmlFileSystemObject(path, type, true)).Where(target => target.ObjectExists);

        /// <summary>
        /// Joins the special folder with the relative parts. For example, Folder(ApplicationData,
        /// "Adobe", "Flash Player") gives the roaming application data folder followed by
        /// \Adobe\Flash Player.
        /// </summary>
        internal static string Folder(Environment.SpecialFolder folder, params string[] below) => Path.Combine(Environment.GetFolderPath(folder), Path.Combine(below));
    }

    /// <summary>The shortcuts of recently opened files.</summary>
    public sealed class DeleteLastOpenedFilesTask : BaseTask
    {
        internal DeleteLastOpenedFilesTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A61"), Strings.DeleteLastOpenedFilesTaskName, Strings.DeleteLastOpenedFilesTaskName)
        {
        }

        /// <summary>
        /// Nothing is cached here: each read goes through the parent singleton and searches its
        /// ChildTasks, returning the object the parent registered rather than a new one. The
        /// sibling Instance properties work the same way.
        /// </summary>
        public static DeleteLastOpenedFilesTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteLastOpenedFilesTask>();

        /// <summary>
        /// The Recent folder becomes a Directory target whose content goes. Existing drops it when
        /// GetFolderPath gives an empty string.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.Directory, Environment.GetFolderPath(Environment.SpecialFolder.Recent));
    }

    /// <summary>The thumbnails Explorer keeps of pictures.</summary>
    public sealed class DeletePicturePreviewCacheTask : BaseTask
    {
        internal DeletePicturePreviewCacheTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A62"), Strings.DeletePicturePreviewCacheTaskName, Strings.DeletePicturePreviewCacheTaskName)
        {
        }

        public static DeletePicturePreviewCacheTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeletePicturePreviewCacheTask>();

        /// <summary>
        /// One File target whose name carries the wildcard thumbcache_*.db. Whether it matches is
        /// left to XmlFileSystemObject and ObjectExists.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.File, DeleteWindowsAndAppFilesTask.Folder(Environment.SpecialFolder.LocalApplicationData, "Microsoft", "Windows", "Explorer", "thumbcache_*.db"));
    }

    /// <summary>What the temp folders of the user and of the machine hold.</summary>
    public sealed class DeleteTempWindowsFilesTask : BaseTask
    {
        internal DeleteTempWindowsFilesTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A63"), Strings.DeleteTempWindowsFilesTaskName, Strings.DeleteTempWindowsFilesTaskName)
        {
        }

        public static DeleteTempWindowsFilesTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteTempWindowsFilesTask>();

        /// <summary>
        /// GetTempPath ends with a separator, so it is trimmed to match the form of the TEMP
        /// values. A temp path of C:\T\ becomes C:\T, and if the user TEMP value is also C:\T,
        /// Distinct keeps one target. Distinct compares exactly, so values that differ only in case
        /// stay separate.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.Directory, Path.TrimEndingDirectorySeparator(Path.GetTempPath()),
                Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine));
    }

    /// <summary>The recycle bin of every drive.</summary>
    public sealed class DeleteRecyclerTask : BaseTask
    {
        internal DeleteRecyclerTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A64"), Strings.DeleteRecyclerTaskName, Strings.DeleteRecyclerTaskName)
        {
        }

        public static DeleteRecyclerTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteRecyclerTask>();

        /// <summary>
        /// Unlike its siblings, this skips Existing. Every path from ListTrashFiles becomes a
        /// target, typed Directory if a folder exists there and File otherwise, without the third
        /// argument the siblings pass as true.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            ManagedMethods.ListTrashFiles(true).Select(path => new XmlFileSystemObject(path, Directory.Exists(path) ? XmlFileSystemObjectType.Directory : XmlFileSystemObjectType.File));
    }

    /// <summary>The data Flash Player keeps of web sites.</summary>
    public sealed class DeleteAdobeFlashTask : BaseTask
    {
        internal DeleteAdobeFlashTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A65"), Strings.DeleteAdobeFlashTaskName, Strings.DeleteAdobeFlashTaskName)
        {
        }

        public static DeleteAdobeFlashTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteAdobeFlashTask>();

        /// <summary>
        /// Two candidate folders; Existing keeps whichever of them exist: both, one or none.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.Directory, DeleteWindowsAndAppFilesTask.Folder(Environment.SpecialFolder.ApplicationData, "Adobe", "Flash Player"),
                DeleteWindowsAndAppFilesTask.Folder(Environment.SpecialFolder.ApplicationData, "Macromedia", "Flash Player"));
    }

    /// <summary>The memory dumps Windows writes when it crashes, where its settings put them.</summary>
    public sealed class DeleteDumpsTask : BaseTask
    {
        /// <summary>
        /// MinidumpDir and DumpFile are read under this key. Their values are passed through
        /// ExpandEnvironmentVariables so that a value such as %SystemRoot%\MEMORY.DMP becomes a
        /// real path before Existing checks it.
        /// </summary>
        private const string CrashControl = @"HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Control\CrashControl";

        internal DeleteDumpsTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A66"), Strings.DeleteDumpsTaskName, Strings.DeleteDumpsTaskName)
        {
        }

        public static DeleteDumpsTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteDumpsTask>();

        /// <summary>
        /// The folder of the small dumps, and the file of the full one.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.Directory, Environment.ExpandEnvironmentVariables(SettingsClass.ReadFromRegistry(CrashControl, "MinidumpDir", false)))
                .Concat(DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.File, Environment.ExpandEnvironmentVariables(SettingsClass.ReadFromRegistry(CrashControl, "DumpFile", false))));
    }

    /// <summary>The pieces of files check disk recovers, X:\FOUND.nnn\*.chk on the system drive.</summary>
    public sealed class DeleteCheckDiskFilesTask : BaseTask
    {
        internal DeleteCheckDiskFilesTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A67"), Strings.DeleteCheckDiskFilesTaskName, Strings.DeleteCheckDiskFilesTaskName)
        {
        }

        public static DeleteCheckDiskFilesTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteCheckDiskFilesTask>();

        /// <summary>
        /// With SystemDrive "C:" the pattern is C:\FOUND.*\*.chk, with wildcards in both the folder
        /// and the file name. A missing or empty variable yields no targets instead of a pattern
        /// that starts with a bare backslash.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            Environment.GetEnvironmentVariable("SystemDrive") is string drive && drive.Length > 0
                ? DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.File, drive + @"\FOUND.*\*.chk")
                : Enumerable.Empty<XmlFileSystemObject>();
    }

    /// <summary>The FTP sites and accounts Windows remembers, a registry key whose content goes.</summary>
    public sealed class DeleteFTPAccountsTask : BaseTask
    {
        internal DeleteFTPAccountsTask()
            : base(new Guid("C1E2A3B4-5D6F-4781-9A0B-1C2D3E4F5A68"), Strings.DeleteFTPAccountsTaskName, Strings.DeleteFTPAccountsTaskName)
        {
        }

        public static DeleteFTPAccountsTask Instance => DeleteWindowsAndAppFilesTask.Instance.Child<DeleteFTPAccountsTask>();

        /// <summary>
        /// A Registry target; through Existing it takes the flag true, so the key's content goes.
        /// It is offered only when ObjectExists finds the key.
        /// </summary>
        protected override IEnumerable<XmlFileSystemObject> PredefinedTargetObjects =>
            DeleteWindowsAndAppFilesTask.Existing(XmlFileSystemObjectType.Registry, @"HKEY_CURRENT_USER\Software\Microsoft\FTP");
    }
}
