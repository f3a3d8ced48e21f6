using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace FunctionCore
{
    public static partial class ManagedMethods
    {
        /// <summary>
        /// The shell extension hands its command over in the shared memory of this name (where
        /// there is no named shared memory, the file of this name in /dev/shm): an Int32 command
        /// (1 delete files and folders, 2 recycle bin, 3 disk erase, 4 free space, 5 secure move),
        /// an Int32 count of UTF-16 characters, and that text: the move target, then each path,
        /// every one ending with a line feed.
        /// </summary>
        public const string SharedMemoryName = "QUALERIO_ShellCommand";

        /// <summary>
        /// The command the shell handed over; 0 when it handed over none.
        /// </summary>
        public static int GetSharedMemoryCommand() => ReadSharedMemory(out _);

        public static string[] GetSharedMemoryFileList()
        {
            ReadSharedMemory(out string[] lines);
            return lines.Skip(1).ToArray();
        }

        public static string GetMoveTarget()
        {
            ReadSharedMemory(out string[] lines);
            return lines.FirstOrDefault() ?? string.Empty;
        }

        private static int ReadSharedMemory(out string[] lines)
        {
            lines = Array.Empty<string>();
            try
            {
                using (MemoryMappedFile map = OperatingSystem.IsWindows()
                    ? MemoryMappedFile.OpenExisting(SharedMemoryName, MemoryMappedFileRights.Read)
                    : MemoryMappedFile.CreateFromFile(Path.Combine("/dev/shm", SharedMemoryName), FileMode.Open, null, 0, MemoryMappedFileAccess.Read))
                using (MemoryMappedViewAccessor view = map.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
                {
                    var text = new char[view.ReadInt32(4)];
                    view.ReadArray(8, text, 0, text.Length);
                    lines = new string(text).Split('\n').SkipLast(1).ToArray();
                    return view.ReadInt32(0);
                }
            }
            catch (IOException)
            {
                return 0;
            }
        }

        /// <summary>
        /// The volume whose root folder (such as "E:\") a path names, as the drive list has it.
        /// </summary>
        internal static XmlFileSystemObject VolumeOf(string path)
        {
            string root = Path.GetPathRoot(path);
            XmlFileSystemObject listed = GetDrivesAndRegions(false, true, false, false).FirstOrDefault(o => string.Equals(o.ObjectMnemonicName, root, StringComparison.OrdinalIgnoreCase));
            if (listed != null)
            {
                return listed;
            }
            return new XmlFileSystemObject(@"\\.\" + root.TrimEnd('\\'), XmlFileSystemObjectType.Volume)
            {
                ObjectName = root.TrimEnd('\\'),
                ObjectMnemonicName = root
            };
        }
    }
}
