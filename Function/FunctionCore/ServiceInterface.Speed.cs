using System;
using System.Diagnostics;
using System.IO;
using QUALERIO.Function.Engine.Commands;

namespace FunctionCore
{
    public static partial class ServiceInterface
    {
        private const int MeasuredBytes = 64 << 20;

        /// <summary>
        /// Writes a test file of 64 MB at the path, straight to the disk, and gives the
        /// milliseconds that a gigabyte would take; -1 when it can't be written there.
        /// </summary>
        public static long GetMillisecondsForGigabyteDeletion(string tempFilePath)
        {
            tempFilePath = Helper.ToLocalPath(tempFilePath);
            try
            {
                var watch = Stopwatch.StartNew();
                using (var stream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 1, FileOptions.WriteThrough))
                {
                    EraseFile.Overwrite(stream, 0, MeasuredBytes, new byte[][] { null }, () => false);
                }
                return watch.ElapsedMilliseconds * (1L << 30) / MeasuredBytes;
            }
            catch (IOException ex)
            {
                Helper.LogException(ex);
                return -1;
            }
            catch (UnauthorizedAccessException ex)
            {
                Helper.LogException(ex);
                return -1;
            }
            finally
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }
    }
}
