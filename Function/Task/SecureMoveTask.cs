/*
 * Moves each chosen item to TargetForFileMove by copying it, reading the copy back and only then
 * passing the original to run.EraseObject. A failed copy or comparison raises IOException or
 * UnauthorizedAccessException, which Execute reports before skipping the erase for that item.
 */
using System;
using System.IO;
using System.Linq;
using FunctionCore;
using QUALERIO.Function.Engine;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Moves files and folders: copies them to the target, checks the copy, then erases the
    /// originals as files are erased.
    /// </summary>
    public sealed class SecureMoveTask : BaseTask
    {
        private SecureMoveTask()
            : base(new Guid("D8E9FA0B-1C2D-4E3F-9A4B-5C6D7E8F9012"), Strings.SecureMoveTaskName, Strings.SecureMoveTaskDescription)
        {
        }

        public static SecureMoveTask Instance { get; } = new SecureMoveTask();

        public string TargetForFileMove { get; set; }

        /// <summary>
        /// Without a target nothing is moved, so nothing may be erased.
        /// </summary>
        public override Result CanBeSecurelyDeleted => string.IsNullOrEmpty(TargetForFileMove) ? new Result(false, Strings.NoMoveTarget) : base.CanBeSecurelyDeleted;

        internal override void Execute(EngineRun run)
        {
            foreach (XmlFileSystemObject source in UserSelectedFileSystemObjects.TakeWhile(_ => !run.Cancelled))
            {
                // Trimming matters for GetFileName: "D:\Docs\" gives an empty name, while
                // "D:\Docs" gives "Docs". With the target "E:\Backup", the copy then goes to
                // "E:\Backup\Docs".
                string from = Path.TrimEndingDirectorySeparator(source.LocalPath);
                try
                {
                    Copy(from, Path.Combine(Helper.ToLocalPath(TargetForFileMove), Path.GetFileName(from)));
                }
                catch (IOException ex)
                {
                    run.Report(this, from, false, ex.Message);
                    continue;
                }
                catch (UnauthorizedAccessException ex)
                {
                    run.Report(this, from, false, ex.Message);
                    continue;
                }
                run.EraseObject(this, source);
            }
        }

        /// <summary>
        /// Copies a file, or a folder with all it holds, and reads every copy back.
        /// </summary>
        private static void Copy(string from, string to)
        {
            if (Directory.Exists(from))
            {
                Directory.CreateDirectory(to);
                foreach (string entry in Directory.GetFileSystemEntries(from))
                {
                    Copy(entry, Path.Combine(to, Path.GetFileName(entry)));
                }
                return;
            }
            // File.Copy without overwrite throws IOException when the destination exists, which
            // stops the move of the whole item.
            File.Copy(from, to);
            using (FileStream original = File.OpenRead(from), copy = File.OpenRead(to))
            {
                byte[] a = new byte[1 << 16], b = new byte[1 << 16];
                for (int read = -1; read != 0;)
                {
                    read = original.ReadAtLeast(a, a.Length, false);
                    // Each round reads up to 64 KiB from both streams; ReadAtLeast with false
                    // returns a shorter count at the end instead of throwing. A 100,000-byte file
                    // reads 65,536, then 34,464, then 0 on both sides, which ends the loop. A copy
                    // of a different length differs in some count and throws.
                    if (copy.ReadAtLeast(b, a.Length, false) != read || !a.AsSpan(0, read).SequenceEqual(b.AsSpan(0, read)))
                    {
                        throw new IOException(string.Format(Strings.CopyDiffers, to));
                    }
                }
            }
        }
    }
}
