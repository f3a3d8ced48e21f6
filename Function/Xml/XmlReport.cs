using System;
using System.IO;
using System.Xml.Serialization;

namespace QUALERIO.Function.Xml
{
    public enum XmlReportStatus
    {
        Completed,
        CompletedWithWarnings,
        Canceled,
        Aborted,
        Success,
        FAILED,
        NotAllAction
    }

    /// <summary>
    /// The report of a run, written into the reports folder and read back by the report window.
    /// Every property but the task list is a line of its header.
    /// </summary>
    public class XmlReport : XmlReportHeader
    {
        public string DeleteMethod { get; set; }

        public XmlReportStatus Status { get; set; }

        /// <summary>
        /// True when the run cleaned what an analysis had found.
        /// </summary>
        public bool IsClean { get; set; }

        [XmlElement]
        public XmlReportTask[] XmlReportTask { get; set; }

        /// <summary>
        /// Writes the report into the folder as Report_[start time].xml and returns its path.
        /// </summary>
        internal string Save(string folder) => SaveXml(this, folder, "Report_", StartTime);

        internal static string SaveXml(object report, string folder, string prefix, DateTime time)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, prefix + time.ToString("yyyyMMdd_HHmmss") + ".xml");
            for (int i = 2; File.Exists(file); i++)
            {
                file = Path.Combine(folder, prefix + time.ToString("yyyyMMdd_HHmmss") + "_" + i + ".xml");
            }
            using (var writer = new StreamWriter(file))
            {
                new XmlSerializer(report.GetType()).Serialize(writer, report);
            }
            return file;
        }
    }

    public class XmlReportTask
    {
        public string Name { get; set; }

        [XmlElement]
        public XmlReportDeletedObject[] XmlReportDeletedObject { get; set; }
    }

    public class XmlReportDeletedObject
    {
        public string ObjectName { get; set; }

        /// <summary>
        /// How it went: Strings.SecurelyDeleted, Successful or FreeSpaceErased when it went well,
        /// else the error.
        /// </summary>
        public string AdditionalMessage { get; set; }
    }
}
