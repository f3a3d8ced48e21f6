using System;
using System.Xml.Serialization;

namespace QUALERIO.Function.Xml
{
    public enum XmlAnalyserReportTaskType
    {
        /// <summary>Traces that can be deleted.</summary>
        Information,

        /// <summary>Deleted files that can still be recovered.</summary>
        Error
    }

    /// <summary>
    /// The report of an analysis: what was found, grouped by what would delete it.
    /// </summary>
    public class XmlAnalyserReport : XmlReportHeader
    {
        [XmlElement]
        public XmlAnalyserReportTask[] XmlAnalyserReportTask { get; set; }

        /// <summary>
        /// Writes the report into the folder as Analysis_[start time].xml and returns its path.
        /// </summary>
        internal string Save(string folder) => XmlReport.SaveXml(this, folder, "Analysis_", StartTime);
    }

    public class XmlAnalyserReportTask
    {
        public string Name { get; set; }

        public XmlAnalyserReportTaskType XmlAnalyserReportTaskType { get; set; }

        [XmlElement]
        public string[] XMLAnalyserReportObject { get; set; }
    }
}
