using System.Collections.Generic;
using FunctionCore;

namespace QUALERIO.Function
{
    /// <summary>
    /// The queue of the tasks the next run executes.
    /// </summary>
    public static class TasksToExecute
    {
        public static List<BaseTask> MarkedForExecution { get; } = new List<BaseTask>();

        public static int Count => MarkedForExecution.Count;

        /// <summary>
        /// True when an analysis filled the queue with what it found.
        /// </summary>
        public static bool IsAutomaticCreatedCollection { get; set; }

        /// <summary>
        /// The next run erases nothing and lists what it would erase. A cleared queue clears it.
        /// </summary>
        public static bool AnalyseOnly { get; set; }

        /// <summary>
        /// Queues a task once. A task with a target that must not be erased is refused: false.
        /// </summary>
        public static bool Add(BaseTask task)
        {
            Result result = task.CanBeSecurelyDeleted;
            if (!result.CheckResult)
            {
                ServiceInterface.WriteToLog("TasksToExecute refuses " + task.Name + ": " + result.Message);
                return false;
            }
            if (!MarkedForExecution.Contains(task))
            {
                MarkedForExecution.Add(task);
            }
            return true;
        }

        /// <summary>
        /// Queues every task it accepts; false when it refused one.
        /// </summary>
        public static bool Add(BaseTask[] tasks)
        {
            bool all = true;
            foreach (BaseTask task in tasks)
            {
                all &= Add(task);
            }
            return all;
        }

        public static void Remove(BaseTask task) => MarkedForExecution.Remove(task);

        public static void Clear()
        {
            MarkedForExecution.Clear();
            IsAutomaticCreatedCollection = false;
            AnalyseOnly = false;
        }
    }
}
