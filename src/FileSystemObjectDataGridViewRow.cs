/*
 * One row describing a file or folder queued for deletion. The constructor fixes the name,
 * containing directory, byte size and object type. ReadableSize stays publicly settable so the
 * view model can fill in a formatted size after construction.
 */
using System.Windows.Controls.Primitives;

namespace QUALERIO
{
    /// <summary>
    /// Implementiert die Row für die zu löschenden Dateien und Verzeichnisse
    /// </summary>
    class FileSystemObjectDataGridViewRow
    {
        private readonly string _fileType;

        /// <summary>
        /// The path argument is the containing directory without the name; callers rebuild the full
        /// path with Path.Combine of path and name.
        /// </summary>
        public FileSystemObjectDataGridViewRow(string filename, long filesize, string filetype, string path, FunctionCore.XmlFileSystemObjectType objectType)
        {
            this.FileSystemObjectName = filename;
            this.FileSystemObjectSize = filesize;
            this._fileType = filetype;
            this.FileSystemObjectPath = path;
            this.ObjectType = objectType;
        }
        public string FileSystemObjectName
        {
            get;
            private set;
        }
        /// <summary>
        /// Null until FilesCollectionViewModel.setSize writes the formatted size.
        /// </summary>
        public string ReadableSize
        {
            get;
            set;
        }
        public string FileSystemObjectPath
        {
            get;
            private set;
        }
        public long FileSystemObjectSize
        {
            get;
            private set;
        }

        public FunctionCore.XmlFileSystemObjectType ObjectType
        {
            get;
            private set;
        }
    }
}
