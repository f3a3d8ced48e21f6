using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FunctionCore;
using QUALERIO.Function.Engine;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Xml;

namespace QUALERIO.Function
{
    /// <summary>
    /// Creates the tasks and runs those marked for execution.
    /// </summary>
    public static class Controller
    {
        private static EngineRun _current;

        /// <summary>
        /// A row of the log of the running run, raised on the thread that runs it.
        /// </summary>
        public static event EventHandler<EngineProgressEventArgs> EngineProgressChanged;

        /// <summary>
        /// Creates every task singleton, so their names are read in the language of the start.
        /// </summary>
        public static void InitAllTasks() => AllTasks();

        /// <summary>
        /// Every task singleton, the children included.
        /// </summary>
        internal static List<BaseTask> AllTasks()
        {
            var tasks = new List<BaseTask>();
            foreach (Type type in typeof(Controller).Assembly.GetTypes())
            {
                if (!typeof(BaseTask).IsAssignableFrom(type) || type.IsAbstract)
                {
                    continue;
                }
                // Each task class offers its singleton as Instance.
                var task = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as BaseTask;
                if (task == null)
                {
                    continue;
                }
                foreach (BaseTask each in task.ChildTasks.Prepend(task))
                {
                    if (!tasks.Contains(each))
                    {
                        tasks.Add(each);
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// Runs the tasks marked for execution with the method, one log row per object, and writes
        /// the report into the reports folder; with analyseOnly it erases nothing and lists what
        /// it would erase. Returns the report's path, or null when no report
        /// was written.
        /// </summary>
        public static string ExecuteTasks(NativeMethods.ESafeEraseMethode method, bool analyseOnly)
        {
            List<BaseTask> tasks = TasksToExecute.MarkedForExecution.ToList();
            if (analyseOnly)
            {
                return ListTasks(tasks);
            }
            var run = new EngineRun(method, tasks.Sum(task => task.PredefinedAndUserTargetObjects.Count),
                progress => EngineProgressChanged?.Invoke(null, new EngineProgressEventArgs(progress)));
            _current = run;
            DateTime start = DateTime.Now;
            ServiceInterface.WriteToEngineLog("Run of " + string.Join(", ", tasks) + " with " + method);
            XmlReportStatus status;
            try
            {
                foreach (BaseTask task in tasks.TakeWhile(task => !run.Cancelled))
                {
                    run.EntriesOf(task);
                    task.Execute(run);
                }
                status = run.Cancelled ? XmlReportStatus.Canceled : run.ErrorCount > 0 ? XmlReportStatus.CompletedWithWarnings : XmlReportStatus.Completed;
            }
            catch (Exception ex)
            {
                Helper.LogException(ex);
                run.Progress(null, ex.Message, false, true);
                status = XmlReportStatus.Aborted;
            }
            finally
            {
                _current = null;
            }
            var report = new XmlReport
            {
                DeleteMethod = new Constants.TMethod(method).ToString(),
                Status = status,
                StatusString = Strings.ResourceManager.GetString("Status" + status, Strings.Culture),
                IsClean = TasksToExecute.IsAutomaticCreatedCollection,
                XmlReportTask = tasks.Select(task => new XmlReportTask
                {
                    Name = ReportName(task),
                    XmlReportDeletedObject = run.EntriesOf(task).ToArray()
                }).ToArray()
            };
            report.Describe(start);
            // The report of a total erase goes to a drive that was not erased, if it is wanted.
            string folder = !Settings.Default.TotalErase ? Settings.Default.ReportsFolder
                : tasks.All(task => task.SaveTotalEraseReport) ? EraseDisk.FolderOutside(tasks) : null;
            return folder == null ? null : report.Save(folder);
        }

        /// <summary>
        /// The run that erases nothing: what the tasks would erase, in an analyser report.
        /// </summary>
        private static string ListTasks(List<BaseTask> tasks)
        {
            DateTime start = DateTime.Now;
            var report = new XmlAnalyserReport
            {
                XmlAnalyserReportTask = tasks.Select(task => new XmlAnalyserReportTask
                {
                    Name = ReportName(task),
                    XMLAnalyserReportObject = task.PredefinedAndUserTargetObjects.SelectMany(target => target.ContainedObjects()).Select(XmlReportHeader.ObjectName).ToArray()
                }).ToArray()
            };
            foreach (XmlAnalyserReportTask task in report.XmlAnalyserReportTask)
            {
                EngineProgressChanged?.Invoke(null, new EngineProgressEventArgs(new EngineProgressEventArgs.EngineProgress
                {
                    DataGridLogMessage = string.Format(Strings.WouldBeDeleted, task.Name, task.XMLAnalyserReportObject.Length),
                    DataGridNextRowIsNewRow = true,
                    Result = true,
                    ProgressInPercent = 100
                }));
            }
            report.StatusString = string.Format(Strings.AnalysisFound, report.XmlAnalyserReportTask.Sum(task => task.XMLAnalyserReportObject.Length), report.XmlAnalyserReportTask.Length);
            report.Describe(start);
            return report.Save(Settings.Default.ReportsFolder);
        }

        /// <summary>
        /// Asks the running run to stop after the piece it writes.
        /// </summary>
        public static void Stop() => _current?.Cancel();

        /// <summary>
        /// A task's name in a report; a program's data names the program too.
        /// </summary>
        internal static string ReportName(BaseTask task) => string.IsNullOrEmpty(task.ProgramName) ? task.Name : task.ProgramName + ": " + task.Name;
    }
}
