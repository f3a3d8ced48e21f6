using System.Runtime.InteropServices;

// Every test reaches static state of the engine (the queue, the settings, the log), so they run one
// after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// A folder of its own for one test, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = Directory.CreateTempSubdirectory("qualerio-test-").FullName;
        }

        public string Path { get; }

        public string File(string relativePath, string content)
        {
            string file = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            System.IO.File.WriteAllText(file, content);
            return file;
        }

        public void Dispose()
        {
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int link(string oldPath, string newPath);

        /// <summary>
        /// A second name for the same file, which still shows its content after the first name is
        /// gone.
        /// </summary>
        public static void HardLink(string existing, string newName)
        {
            if (link(existing, newName) != 0)
            {
                throw new IOException("link failed: " + Marshal.GetLastWin32Error());
            }
        }
    }
}
