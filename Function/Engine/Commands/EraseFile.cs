using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace QUALERIO.Function.Engine.Commands
{
    /// <summary>
    /// Overwrites files and device ranges with the passes of a method, and removes files and
    /// folders under names that tell nothing.
    /// </summary>
    public static class EraseFile
    {
        /// <summary>
        /// A multiple of every pattern length (1 and 3) and of the sector size: the bytes of one write.
        /// </summary>
        internal const int ChunkSize = 3 * 65536;

        /// <summary>
        /// Writes every pass over length bytes from start on, each pass flushed to the disk.
        /// passDone hears of each finished pass, written of the bytes of each write. Returns false
        /// when it was cancelled.
        /// </summary>
        internal static bool Overwrite(Stream stream, long start, long length, IReadOnlyList<byte[]> passes, Func<bool> cancelled, Action<int> passDone = null, Action<long> written = null)
        {
            var buffer = new byte[ChunkSize];
            for (int pass = 0; pass < passes.Count; pass++)
            {
                byte[] pattern = passes[pass];
                if (pattern != null)
                {
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = pattern[i % pattern.Length];
                    }
                }
                stream.Position = start;
                for (long remaining = length; remaining > 0;)
                {
                    if (cancelled())
                    {
                        return false;
                    }
                    int count = (int)Math.Min(buffer.Length, remaining);
                    if (pattern == null)
                    {
                        RandomNumberGenerator.Fill(buffer.AsSpan(0, count));
                    }
                    stream.Write(buffer, 0, count);
                    remaining -= count;
                    written?.Invoke(count);
                }
                if (stream is FileStream file)
                {
                    file.Flush(true);
                }
                else
                {
                    stream.Flush();
                }
                passDone?.Invoke(pass + 1);
            }
            return true;
        }

        /// <summary>
        /// Overwrites a file with every pass, then renames and deletes it. Returns false when it
        /// was cancelled; the file then stays.
        /// </summary>
        internal static bool Erase(string path, IReadOnlyList<byte[]> passes, Func<bool> cancelled)
        {
            var info = new FileInfo(path);
            if (info.Attributes.HasFlag(FileAttributes.ReadOnly))
            {
                info.Attributes &= ~FileAttributes.ReadOnly;
            }
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                if (!Overwrite(stream, 0, stream.Length, passes, cancelled))
                {
                    return false;
                }
            }
            File.Delete(Rename(path, File.Move));
            return true;
        }

        /// <summary>
        /// Removes an empty folder after giving it a name that tells nothing.
        /// </summary>
        internal static void RemoveFolder(string path)
        {
            Directory.Delete(Rename(path, Directory.Move));
        }

        private static string Rename(string path, Action<string, string> move)
        {
            string name = Path.GetFileName(path);
            string renamed;
            do
            {
                char[] random = new char[Math.Max(name.Length, 1)];
                for (int i = 0; i < random.Length; i++)
                {
                    random[i] = (char)('a' + RandomNumberGenerator.GetInt32(26));
                }
                renamed = Path.Combine(Path.GetDirectoryName(path), new string(random));
            }
            while (File.Exists(renamed) || Directory.Exists(renamed));
            move(path, renamed);
            return renamed;
        }
    }
}
