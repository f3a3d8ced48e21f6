/*
 * Scans for deletable traces on a background thread and turns what it finds into a report and
 * queued tasks. StartAnalysis resets the shared state and starts Analyse. Analyse steps first
 * through the child tasks of the chosen trace kinds, then through each ready fixed volume, posting
 * progress back to the starting thread. At the end it saves the report unless the scan was
 * cancelled, then posts one callback that queues the found tasks, sets the result and
 * cachedReport, raises the finished event and can start the erase. CancelAnalyzeProcess sets a
 * flag that the loop checks before each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;

namespace QUALERIO.Function
{
    public delegate void AnalyserReportingProgress(object sender, Analyser.AnalyserProgressEventArgs e);

    public delegate void AnalyserFinishedWorking(object sender, Analyser.AnalyserFinishedEventArgs e);

    public enum AnalyserState
    {
        NotStarted,
        Running,
        ScanCompleted,
        ScanCancelled
    }

    public class AnalyserResult
    {
        public AnalyserState State { get; internal set; }

        public string ResultDisplayString { get; internal set; }
    }

    /// <summary>
    /// The report of the last analysis, a file in the reports folder.
    /// </summary>
    public class CachedReportInfo
    {
        public string FileNameOfReport { get; internal set; }
    }

    /// <summary>
    /// What the analysis looks at: a kind of trace (CurrentObjectGUID, the task's Id) or a volume
    /// (CurrentObjectName, its root folder).
    /// </summary>
    public class ScanProgressInfo
    {
        public string CurrentTaskText { get; internal set; }

        public string CurrentObjectName { get; internal set; }

        public Guid CurrentObjectGUID { get; internal set; }
    }

    /// <summary>
    /// Looks for traces that can be deleted, writes what it found into a report and queues the
    /// tasks that delete it.
    /// </summary>
    public static class Analyser
    {
        /// <summary>
        /// When Settings.Max10000Files is on, at most 10001 object names are taken per trace task.
        /// </summary>
        private const int MaxListedObjects = 10000;
        /// <summary>
        /// Written by CancelAnalyzeProcess on another thread and read by the analyser thread, so it
        /// is volatile; a step that has already begun runs to its end.
        /// </summary>
        private static volatile bool _cancel;

        public class AnalyserParameter
        {
            public bool AnalyseForUndeletedInternetFiles { get; set; }

            public bool AnalyseForUndeletedWindowsAndAppFiles { get; set; }

            /// <summary>
            /// How the free space of the volumes is looked at; null when it is not.
            /// </summary>
            public FreeSpaceWipingParameter AnalyseSettingForUnsafeDeletedFiles { get; set; }

            public bool AutomaticSaveReport { get; set; }

            /// <summary>
            /// Where the report goes; empty means the reports folder of the settings.
            /// </summary>
            public string SaveReportFolder { get; set; }

            /// <summary>
            /// Deletes what was found with the standard method right away.
            /// </summary>
            public bool DoCleanAfterAnalyse { get; set; }
        }

        public class AnalyserProgressEventArgs : EventArgs
        {
            public int ProgressInPercent { get; internal set; }

            public ScanProgressInfo ScanProgress { get; internal set; }
        }

        public class AnalyserFinishedEventArgs : EventArgs
        {
            public AnalyserResult Result { get; internal set; }
        }

        /// <summary>
        /// Raised on the thread that started the analysis.
        /// </summary>
        public static event AnalyserReportingProgress AnalyserReportingProgress;

        public static event AnalyserFinishedWorking AnalyserFinishedWorking;

        /// <summary>
        /// Replaced with a Running result when a scan starts, and again on the starting thread when
        /// the scan ends.
        /// </summary>
        public static AnalyserResult _currentAnalyserResult { get; private set; } = new AnalyserResult();

        public static CachedReportInfo cachedReport { get; private set; }

        /// <summary>
        /// Starts the analysis in the background.
        /// </summary>
        public static void StartAnalysis(AnalyserParameter parameter)
        {
            // Reset before the thread starts, so a cancel left over from an earlier scan doesn't
            // stop this one.
            _cancel = false;
            _currentAnalyserResult = new AnalyserResult { State = AnalyserState.Running };
            // The last scan's report is the user's now: what leaves this scan deletes none.
            cachedReport = null;
            // Captured on the calling thread. It is null on a thread without a context, and then
            // every callback runs on the analyser thread.
            SynchronizationContext starter = SynchronizationContext.Current;
            var thread = new Thread(() => Analyse(parameter, action => OnStarter(starter, action)));
            thread.IsBackground = true;
            thread.Name = "Analyser";
            thread.Start();
        }

        /// <summary>
        /// Runs the action on the thread that started the analysis, where it has a context;
        /// else at once.
        /// </summary>
        private static void OnStarter(SynchronizationContext starter, Action action)
        {
            if (starter != null)
            {
                // Post queues the callback without waiting, so progress and the final callback
                // reach the starting thread in the order they were posted.
                starter.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        public static void CancelAnalyzeProcess() => _cancel = true;

        private static void Analyse(AnalyserParameter parameter, Action<Action> onStarter)
        {
            DateTime start = DateTime.Now;
            // The steps: first each kind of trace, then the free space of each fixed volume.
            var traces = new List<BaseTask>();
            if (parameter.AnalyseForUndeletedInternetFiles)
            {
                traces.AddRange(DeleteInternetFilesTask.Instance.ChildTasks);
            }
            if (parameter.AnalyseForUndeletedWindowsAndAppFiles)
            {
                traces.AddRange(DeleteWindowsAndAppFilesTask.Instance.ChildTasks);
            }
            var fixedVolumes = new List<string>();
            if (parameter.AnalyseSettingForUnsafeDeletedFiles != null)
            {
                fixedVolumes.AddRange(DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady).Select(drive => drive.Name));
            }
            // For example, 3 trace tasks and 2 volumes give 5 steps: steps 0 to 2 are the tasks
            // and steps 3 and 4 are the volumes, with progress 0, 20, 40, 60 and 80 percent. With
            // 0 steps the loop body never runs, so nothing is divided by zero.
            int steps = traces.Count + fixedVolumes.Count;
            var found = new List<XmlAnalyserReportTask>();
            var foundTasks = new List<BaseTask>();
            var volumes = new List<XmlFileSystemObject>();
            for (int step = 0; step < steps && !_cancel; step++)
            {
                // Steps past the traces map to volumes: with 3 traces, step 3 uses fixedVolumes[0]
                // with the free-space task.
                BaseTask task = step < traces.Count ? traces[step] : FreeSpaceWipingTask.Instance;
                string volume = step < traces.Count ? null : fixedVolumes[step - traces.Count];
                var progress = new AnalyserProgressEventArgs
                {
                    ProgressInPercent = step * 100 / steps,
                    ScanProgress = new ScanProgressInfo
                    {
                        CurrentTaskText = task.Description,
                        CurrentObjectName = volume ?? string.Empty,
                        CurrentObjectGUID = volume == null ? task.Id : Guid.Empty
                    }
                };
                // A new progress object is built on each step, so a posted callback still sees its
                // own step's values.
                onStarter(() => AnalyserReportingProgress?.Invoke(null, progress));
                string[] objects;
                if (volume == null)
                {
                    // With Max10000Files one object more than the limit shows that the list is cut.
                    IEnumerable<string> all = task.PredefinedAndUserTargetObjects.SelectMany(target => target.ContainedObjects());
                    // The 10001st name, if present, shows the list was cut; it is also counted in
                    // the report's total.
                    objects = (Settings.Default.Max10000Files ? all.Take(MaxListedObjects + 1) : all).Select(XmlReportHeader.ObjectName).ToArray();
                }
                else
                {
                    long free = new DriveInfo(volume).AvailableFreeSpace;
                    // A volume is reported as a single entry holding its free byte count; a volume
                    // with no free space adds no entry and no wiping target.
                    objects = free > 0 ? new[] { string.Format(Strings.UnsafeDeletedFilesIn, volume, free) } : Array.Empty<string>();
                    if (objects.Length > 0)
                    {
                        volumes.Add(new XmlFileSystemObject
                        {
                            ObjectType = XmlFileSystemObjectType.Partition,
                            ObjectName = volume.TrimEnd('\\', '/'),
                            ObjectMnemonicName = volume,
                            Size = free
                        });
                    }
                }
                if (objects.Length > 0)
                {
                    found.Add(new XmlAnalyserReportTask
                    {
                        Name = volume == null ? Controller.ReportName(task) : volume,
                        XmlAnalyserReportTaskType = volume == null ? XmlAnalyserReportTaskType.Information : XmlAnalyserReportTaskType.Error,
                        XMLAnalyserReportObject = objects
                    });
                    // Only trace tasks are queued directly; volumes reach the queue through
                    // FreeSpaceWipingTask later.
                    if (volume == null)
                    {
                        foundTasks.Add(task);
                    }
                }
            }
            // Read once, so the report, the file name and the final state all agree even if a
            // cancel arrives afterward.
            bool cancelled = _cancel;
            var report = new XmlAnalyserReport { XmlAnalyserReportTask = found.ToArray() };
            report.Describe(start);
            int count = found.Sum(task => task.XMLAnalyserReportObject.Length);
            report.StatusString = cancelled ? Strings.AnalysisCancelled : count == 0 ? Strings.AnalysisFoundNothing : string.Format(Strings.AnalysisFound, count, found.Count);
            string folder = string.IsNullOrEmpty(parameter.SaveReportFolder) ? Settings.Default.ReportsFolder : parameter.SaveReportFolder;
            // A cancelled scan writes no report; it only gets a file name built from its start
            // time, such as "Analysis_20240101_093000.xml".
            string file = cancelled ? Path.Combine(folder, "Analysis_" + start.ToString("yyyyMMdd_HHmmss") + ".xml") : report.Save(folder);
            // Changes to the task queue and the result are made on the starting thread, together
            // with the finished event.
            onStarter(() =>
            {
                if (!cancelled)
                {
                    foundTasks.ForEach(task => TasksToExecute.Add(task));
                    if (volumes.Count > 0)
                    {
                        // The wiping task's earlier selection is replaced by the volumes found in
                        // this scan.
                        FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Clear();
                        volumes.ForEach(FreeSpaceWipingTask.Instance.UserSelectedFileSystemObjects.Add);
                        TasksToExecute.Add(FreeSpaceWipingTask.Instance);
                    }
                    // Controller copies this flag into the execution report's IsClean.
                    TasksToExecute.IsAutomaticCreatedCollection = true;
                }
                // Only the file name is kept, not the folder it was saved to.
                cachedReport = new CachedReportInfo { FileNameOfReport = Path.GetFileName(file) };
                _currentAnalyserResult = new AnalyserResult
                {
                    State = cancelled ? AnalyserState.ScanCancelled : AnalyserState.ScanCompleted,
                    ResultDisplayString = report.StatusString
                };
                AnalyserFinishedWorking?.Invoke(null, new AnalyserFinishedEventArgs { Result = _currentAnalyserResult });
                // The erase runs inside this posted callback, after the finished event, using the
                // standard method and with analyseOnly false.
                if (!cancelled && parameter.DoCleanAfterAnalyse && TasksToExecute.Count > 0)
                {
                    Controller.ExecuteTasks(SettingsClass.StdMethod, false);
                }
            });
        }
    }
}
