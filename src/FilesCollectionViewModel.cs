/*
 * Keeps the observable list of files and folders chosen for deletion and adds entries after
 * several checks. Each add method returns without a message when the path does not exist or
 * already appears in the list. It then asks an XmlFileSystemObject whether the object can be
 * deleted safely and shows an ErrorForm with the returned message when it cannot. Otherwise it
 * builds a row, formats its size and appends it. The list is registered for cross-thread binding
 * with a lock object shared by all instances.
 */
using QUALERIO.Services;
using QUALERIO.Function;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;

namespace QUALERIO
{
    /// <summary>
    /// Das ViewModel für die ListBox, welche alle zu löschenden Dateien und Verzeichnisse enthält.
    /// </summary>
    class FilesCollectionViewModel
    {
        /// <summary>
        /// Static, so every instance registers its collection with the same lock object.
        /// </summary>
        private static readonly object _syncLock = new object();

        public FilesCollectionViewModel()
        {
            this.Files = new ObservableCollection<FileSystemObjectDataGridViewRow>();
            // Registering the collection lets WPF bindings read it under _syncLock while it is
            // changed from other threads.
            BindingOperations.EnableCollectionSynchronization(this.Files, _syncLock);
        }
        public ObservableCollection<FileSystemObjectDataGridViewRow> Files { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Fügt ein neues Dateiobjekt in die ListBox mit den zu löschenden Dateien hinzu.</summary>
        /// <param name="fileName">Volle Pfad und Dateiname.</param>
        public void AddFileToList(string fileName)
        {
            // A missing file is ignored silently, with no error form.
            if (!System.IO.File.Exists(fileName)) return;

            // The duplicate test rebuilds the full path from directory and name, for example
            // "C:\Temp" and "a.txt". It is an exact, case-sensitive string match, so the same
            // file written with different casing is added again.
            if (this.Files != null)
                foreach (FileSystemObjectDataGridViewRow item in this.Files)
                    if (Path.Combine(item.FileSystemObjectPath, item.FileSystemObjectName) == fileName)
                    {
                        return;
                    }
            FileInfo fi = new FileInfo(fileName);
            FunctionCore.XmlFileSystemObject fso = new FunctionCore.XmlFileSystemObject();
            fso.ObjectType = FunctionCore.XmlFileSystemObjectType.File;
            // FullName normalises the given path, so the row's name and directory come from the
            // normalised form, while the duplicate test above used the raw argument.
            fso.ObjectPath = fi.FullName;
            FunctionCore.Result res = fso.CanBeSafelyDeleted();
            // On a failed check the file is not added, and the reason is shown in a non-modal
            // window so the caller continues at once.
            if (res.CheckResult == false)
            {
                QUALERIO.ErrorForm form = new ErrorForm(res.Message);
                form.Show();
                return;
            }
            FileSystemObjectDataGridViewRow item2 = new FileSystemObjectDataGridViewRow(System.IO.Path.GetFileName(fso.ObjectPath), fi.Length, Strings.File, System.IO.Path.GetDirectoryName(fso.ObjectPath), fso.ObjectType);
            setSize(item2);
            this.Files.Add(item2);
        }

        /// <summary>Fügt ein neues Dateiobjekt in die ListBox mit den zu löschenden Dateien hinzu.</summary>
        /// <param name="filePath">Voller Pfad.</param>
        public void AddFolderToList(string filePath)
        {
            if (!System.IO.Directory.Exists(filePath)) return;

            // The duplicate test uses the same exact string match as for files, so a folder path
            // given with a trailing separator does not equal the stored parent joined with the
            // name.
            if (this.Files != null)
                foreach (FileSystemObjectDataGridViewRow item in this.Files)
                    if (Path.Combine(item.FileSystemObjectPath, item.FileSystemObjectName) == filePath)
                    {
                        return;
                    }
            DirectoryInfo di = new DirectoryInfo(filePath);
            // A root directory such as "C:\" has no parent and is rejected before the safety check
            // is ever run.
            if (di.Parent == null) return;
            FunctionCore.XmlFileSystemObject fso = new FunctionCore.XmlFileSystemObject();
            fso.ObjectType = FunctionCore.XmlFileSystemObjectType.Folder;
            fso.ObjectPath = filePath;
            FunctionCore.Result res = fso.CanBeSafelyDeleted();
            if (res.CheckResult == false)
            {
                QUALERIO.ErrorForm form = new ErrorForm(res.Message);
                form.Show();
                return;
            }
            DirectoryInfo newdi = new DirectoryInfo(fso.ObjectPath);
            string parent = string.Empty;
            if (newdi.Parent != null) parent = newdi.Parent.FullName;
            // The folder's size comes from FunctionCore.Helper.GetDirectorySize, so building the
            // row may walk the whole directory tree.
            FileSystemObjectDataGridViewRow item2 = new FileSystemObjectDataGridViewRow(di.Name, FunctionCore.Helper.GetDirectorySize(fso.ObjectPath, false), Strings.Folder, parent, fso.ObjectType);
            setSize(item2);
            this.Files.Add(item2);
        }

        /// <summary>
        /// Picks the largest unit whose integer quotient is not zero. For example, 5,000,000 bytes
        /// gives 0 at the GB step and 4 at the MB step, so the MB branch formats it through
        /// Helper.ConvertSize. A value of 1023 bytes falls through to "1023 B".
        /// </summary>
        private void setSize(FileSystemObjectDataGridViewRow item)
        {
            string readableSz;
            if (item.FileSystemObjectSize / 1024 / 1024 / 1024 != 0)
            {
                readableSz = Helper.ConvertSize(item.FileSystemObjectSize, "GB") + " GB";
            }
            else if (item.FileSystemObjectSize / 1024 / 1024 != 0)
            {
                readableSz = Helper.ConvertSize(item.FileSystemObjectSize, "MB") + " MB";
            }
            else if (item.FileSystemObjectSize / 1024 != 0)
            {
                readableSz = Helper.ConvertSize(item.FileSystemObjectSize, "KB") + " KB";
            }
            else
            {
                readableSz = item.FileSystemObjectSize + " B";
            }
            item.ReadableSize = readableSz;
        }
    }
}
