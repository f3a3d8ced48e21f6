/*
 * Base class for the engine tests. xUnit creates one instance per test: the constructor empties
 * the shared queue, points the reports at a temp folder and subscribes to progress events, and
 * Dispose undoes each of these steps. Read and Entries parse the XML report that ExecuteTasks
 * returns.
 */
using System.Xml.Serialization;
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Xml;

namespace QUALERIO.Function.Tests
{
    /// <summary>
    /// A run of the controller as a page starts it: an empty queue before, the reports in a folder
    /// of the test's own, the log rows collected.
    /// </summary>
    public abstract class EngineFixture : IDisposable
    {
        protected EngineFixture()
        {
            TasksToExecute.Clear();
            Settings.Default.ReportsFolder = Reports.Path;
            // From here on, every progress row the controller raises during the test lands in
            // Rows.
            Controller.EngineProgressChanged += Collect;
        }

        protected TempFolder Work { get; } = new TempFolder();

        protected TempFolder Reports { get; } = new TempFolder();

        protected List<EngineProgressEventArgs.EngineProgress> Rows { get; } = new List<EngineProgressEventArgs.EngineProgress>();

        private void Collect(object sender, EngineProgressEventArgs e) => Rows.Add(e.Progress);

        protected static T Read<T>(string file)
        {
            using var reader = new StreamReader(file);
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        protected static Dictionary<string, string> Entries(XmlReport report) =>
            report.XmlReportTask.SelectMany(task => task.XmlReportDeletedObject ?? Array.Empty<XmlReportDeletedObject>()).ToDictionary(o => o.ObjectName, o => o.AdditionalMessage);

        public virtual void Dispose()
        {
            Controller.EngineProgressChanged -= Collect;
            TasksToExecute.Clear();
            // Reload throws away in-memory changes such as ReportsFolder or TotalErase.
            Settings.Default.Reload();
            Work.Dispose();
            Reports.Dispose();
        }
    }
}
