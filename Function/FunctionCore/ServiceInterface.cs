using System;
using System.IO;

namespace FunctionCore
{
    /// <summary>
    /// The engine's services to the GUI: logging, drives, copies.
    /// </summary>
    public static partial class ServiceInterface
    {
        private static readonly object _logLock = new object();
        private static bool _loggingOn;
        private static string _logDirectory;
        private static string _applicationLog;
        private static string _diskImageBaseLog;
        private static string _engineLog;

        /// <summary>
        /// Turns logging on or off. While it is on, WriteToLog appends to
        /// "applicationName.log" in the log directory.
        /// </summary>
        public static void SetLogging(bool enabled, string logDirectory, string applicationName)
        {
            lock (_logLock)
            {
                _loggingOn = enabled;
                _logDirectory = logDirectory;
                _applicationLog = Path.Combine(logDirectory, (string.IsNullOrEmpty(applicationName) ? "QUALERIO" : applicationName) + ".log");
            }
            WriteToLog("Logging " + (enabled ? "started" : "stopped"));
        }

        public static void WriteToLog(string message) => Append(_applicationLog, message);

        /// <summary>
        /// Starts the log of the device layer (disk erase) in the log directory.
        /// </summary>
        public static void InitDiskImageBaseLog() => InitDiskImageBaseLog2(_logDirectory);

        public static void InitDiskImageBaseLog2(string logDirectory)
        {
            _diskImageBaseLog = Path.Combine(logDirectory, "DiskImageBase.log");
            WriteToDiskImageBaseLog("DiskImageBase log started");
        }

        /// <summary>
        /// Starts the log of the erase engine in the log directory.
        /// </summary>
        public static void InitQUALERIOEngineLog() => InitQUALERIOEngineLog2(_logDirectory);

        public static void InitQUALERIOEngineLog2(string logDirectory)
        {
            _engineLog = Path.Combine(logDirectory, "QUALERIOEngine.log");
            WriteToEngineLog("Engine log started");
        }

        internal static void WriteToDiskImageBaseLog(string message) => Append(_diskImageBaseLog, message);

        internal static void WriteToEngineLog(string message) => Append(_engineLog, message);

        private static void Append(string file, string message)
        {
            lock (_logLock)
            {
                if (!_loggingOn || file == null)
                {
                    return;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
