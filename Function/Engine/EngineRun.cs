using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FunctionCore;
using Microsoft.Win32;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function.Xml;

namespace QUALERIO.Function.Engine
{
    /// <summary>
    /// One run of the marked tasks: the method, the cancel request, the errors, the log rows and
    /// the report entries of each task.
    /// </summary>
    internal sealed class EngineRun
    {
        private readonly Dictionary<BaseTask, List<XmlReportDeletedObject>> _entries = new Dictionary<BaseTask, List<XmlReportDeletedObject>>();
        private readonly Action<EngineProgressEventArgs.EngineProgress> _progress;
        // The targets of all tasks, those done, and the part of the one in hand.
        private readonly int _objectCount;
        private int _objectsDone;
        private double _targetPart;
        // Set by Stop on the GUI's thread, read by the run's.
        private volatile bool _cancelled;

        /// <summary>
        /// A run with the method's passes over objectCount targets; progress hears of each row.
        /// </summary>
        internal EngineRun(NativeMethods.ESafeEraseMethode method, int objectCount, Action<EngineProgressEventArgs.EngineProgress> progress)
        {
            Method = method;
            Passes = ErasePasses.For(method);
            _objectCount = Math.Max(objectCount, 1);
            _progress = progress;
        }

        internal NativeMethods.ESafeEraseMethode Method { get; }

        internal IReadOnlyList<byte[]> Passes { get; }

        internal int ErrorCount { get; private set; }

        /// <summary>
        /// True once the user stopped the run: every step ends after the piece it writes.
        /// </summary>
        internal bool Cancelled => _cancelled;

        internal void Cancel() => _cancelled = true;

        /// <summary>
        /// The report entries of a task, made on first use.
        /// </summary>
        internal List<XmlReportDeletedObject> EntriesOf(BaseTask task)
        {
            if (!_entries.TryGetValue(task, out List<XmlReportDeletedObject> entries))
            {
                entries = new List<XmlReportDeletedObject>();
                _entries[task] = entries;
            }
            return entries;
        }

        /// <summary>
        /// One object is done: an entry of the report and a row of the log.
        /// </summary>
        internal void Report(BaseTask task, string objectName, bool ok, string message)
        {
            EntriesOf(task).Add(new XmlReportDeletedObject
            {
                ObjectName = XmlReportHeader.ObjectName(objectName),
                AdditionalMessage = message
            });
            if (!ok)
            {
                ErrorCount++;
            }
            ServiceInterface.WriteToEngineLog(task.Name + ": " + objectName + ": " + message);
            Progress(task, objectName + ": " + message, ok, true);
        }

        /// <summary>
        /// An error that is no object of the report, e.g. a file whose cluster tip could not be
        /// written: a row of the log.
        /// </summary>
        internal void Fail(BaseTask task, string message)
        {
            ErrorCount++;
            ServiceInterface.WriteToEngineLog(task.Name + ": " + message);
            Progress(task, message, false, true);
        }

        /// <summary>
        /// A row of the log. newRow is false for a step of a long object, which a later row ends.
        /// </summary>
        internal void Progress(BaseTask task, string message, bool ok, bool newRow)
        {
            _progress?.Invoke(new EngineProgressEventArgs.EngineProgress
            {
                DataGridLogMessage = message,
                DataGridNextRowIsNewRow = newRow,
                ErrorCount = ErrorCount,
                Result = ok,
                Task = task,
                ProgressInPercent = Percent
            });
        }

        /// <summary>
        /// How much of the run is done: the targets done and the part of the one in hand.
        /// </summary>
        private int Percent => Math.Min(100, (int)((_objectsDone + _targetPart) * 100 / _objectCount));

        /// <summary>
        /// The part of the target in hand that is written, from 0 to 1, for a target that takes
        /// long (a disk, the free space of a volume). Where the percent moves, the bar hears of it
        /// without a row of the log (an empty message).
        /// </summary>
        private void TargetProgress(BaseTask task, double part)
        {
            int before = Percent;
            _targetPart = Math.Min(part, 1);
            if (Percent != before)
            {
                Progress(task, string.Empty, true, false);
            }
        }

        /// <summary>
        /// Counts the bytes written of a target that takes long, total bytes in all, into the run's
        /// progress.
        /// </summary>
        internal Action<long> ProgressByBytes(BaseTask task, double total)
        {
            long done = 0;
            return count => TargetProgress(task, (done += count) / total);
        }

        /// <summary>
        /// The target in hand is done.
        /// </summary>
        internal void TargetDone()
        {
            _objectsDone++;
            _targetPart = 0;
        }

        /// <summary>
        /// Erases one target of a task: a file or every file a pattern matches, a folder with all it
        /// holds, a registry key.
        /// </summary>
        internal void EraseObject(BaseTask task, XmlFileSystemObject target)
        {
            try
            {
                switch (target.ObjectType)
                {
                    case XmlFileSystemObjectType.File:
                    case XmlFileSystemObjectType.Directory:
                        List<string> paths = target.Expand().ToList();
                        if (paths.Count == 0)
                        {
                            Report(task, target.LocalPath, false, Strings.ObjectNotFound);
                        }
                        foreach (string path in paths.TakeWhile(path => !Cancelled))
                        {
                            if (Directory.Exists(path) && !File.GetAttributes(path).HasFlag(FileAttributes.ReparsePoint))
                            {
                                EraseFolder(task, path, target.OnlyContent);
                            }
                            else
                            {
                                EraseFileReported(task, path);
                            }
                        }
                        break;
                    case XmlFileSystemObjectType.Registry:
                        DeleteRegistryKey(task, target);
                        break;
                    default:
                        Report(task, target.ObjectPath, false, Strings.ObjectNotFound);
                        break;
                }
            }
            finally
            {
                TargetDone();
            }
        }

        /// <summary>
        /// Erases one file, with its entry of the report.
        /// </summary>
        private void EraseFileReported(BaseTask task, string path)
        {
            try
            {
                if (File.GetAttributes(path).HasFlag(FileAttributes.ReparsePoint))
                {
                    // A link is removed; what it points to is not the user's choice.
                    File.Delete(path);
                    Report(task, path, true, Strings.Successful);
                }
                else if (EraseFile.Erase(path, Passes, () => Cancelled))
                {
                    Report(task, path, true, Strings.SecurelyDeleted);
                }
            }
            catch (IOException ex)
            {
                Report(task, path, false, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Report(task, path, false, ex.Message);
            }
        }

        /// <summary>
        /// Erases every file below the folder, then removes its folders, and the folder itself
        /// unless only its content is to go.
        /// </summary>
        private void EraseFolder(BaseTask task, string folder, bool keepFolder)
        {
            try
            {
                foreach (string entry in Directory.GetFileSystemEntries(folder))
                {
                    if (Cancelled)
                    {
                        return;
                    }
                    if (Directory.Exists(entry) && !File.GetAttributes(entry).HasFlag(FileAttributes.ReparsePoint))
                    {
                        EraseFolder(task, entry, false);
                    }
                    else if (Directory.Exists(entry))
                    {
                        // A link to a folder goes; what it points to stays.
                        Directory.Delete(entry);
                    }
                    else
                    {
                        EraseFileReported(task, entry);
                    }
                }
                if (!keepFolder && !Cancelled)
                {
                    EraseFile.RemoveFolder(folder);
                    Report(task, folder, true, Strings.SecurelyDeleted);
                }
            }
            catch (IOException ex)
            {
                Report(task, folder, false, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                Report(task, folder, false, ex.Message);
            }
        }

        /// <summary>
        /// Deletes a registry key, or only its values and subkeys where the key itself stays.
        /// </summary>
        private void DeleteRegistryKey(BaseTask task, XmlFileSystemObject target)
        {
            string path = target.ObjectPath.TrimEnd('\\');
            using (RegistryKey key = RegistryPath.Open(path, true))
            {
                if (key == null)
                {
                    Report(task, target.ObjectPath, false, Strings.ObjectNotFound);
                    return;
                }
                if (target.OnlyContent)
                {
                    key.GetValueNames().ToList().ForEach(name => key.DeleteValue(name));
                    key.GetSubKeyNames().ToList().ForEach(name => key.DeleteSubKeyTree(name));
                }
            }
            if (!target.OnlyContent)
            {
                int split = path.LastIndexOf('\\');
                using (RegistryKey parent = RegistryPath.Open(path.Substring(0, split), true))
                {
                    parent.DeleteSubKeyTree(path.Substring(split + 1));
                }
            }
            Report(task, target.ObjectPath, true, Strings.Successful);
        }
    }
}
