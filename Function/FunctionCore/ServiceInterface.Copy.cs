using System;
using System.IO;

namespace FunctionCore
{
    public static partial class ServiceInterface
    {
        /// <summary>
        /// Copies a file to the target, which may exist already; false when it can't.
        /// </summary>
        public static bool CopyTempfileToTarget(string source, string target)
        {
            target = Helper.ToLocalPath(target);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
                return true;
            }
            catch (IOException ex)
            {
                Helper.LogException(ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Helper.LogException(ex);
                return false;
            }
        }
    }
}
