/*
 * Turns each report file in the reports folder into a small summary for the report list.
 * GetAllReports reads the folder setting, calls Read for every .xml file and keeps whatever comes
 * back. Read looks at the root element's name to choose between the analysis type and XmlReport,
 * deserializes with XmlSerializer, and copies the start time, status, flags and task names. A file
 * that fails with one of the three caught exception types is logged and skipped; any other
 * exception leaves GetAllReports and ends the whole listing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QUALERIO.Function.Properties;

namespace QUALERIO.Function.Xml
{
    /// <summary>
    /// What the report list shows of a report file.
    /// </summary>
    public class XmlReportLite
    {
        public string FileName { get; private set; }

        public DateTime CreationDate { get; private set; }

        public XmlReportStatus ReportStatus { get; private set; }

        public bool IsAnalyse { get; private set; }

        public bool IsClean { get; private set; }

        public string[] XmlReportTasks { get; private set; }

        /// <summary>
        /// One entry for each report in the reports folder; a file that is no report is skipped.
        /// </summary>
        public static List<XmlReportLite> GetAllReports()
        {
            var reports = new List<XmlReportLite>();
            string folder = Settings.Default.ReportsFolder;
            if (!Directory.Exists(folder))
            {
                // A missing or unset folder gives an empty list, so the report list shows nothing
                // instead of failing.
                return reports;
            }
            // Only the folder's own .xml files are read, not those in subfolders.
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                // XmlSerializer reports a wrong root or bad content as InvalidOperationException,
                // a broken file as XmlException, and a locked or vanished file as IOException;
                // each one only drops that file.
                try
                {
                    reports.Add(Read(file));
                }
                catch (InvalidOperationException ex)
                {
                    FunctionCore.ServiceInterface.WriteToLog("No report: " + file + ": " + ex.Message);
                }
                catch (XmlException ex)
                {
                    FunctionCore.ServiceInterface.WriteToLog("No report: " + file + ": " + ex.Message);
                }
                catch (IOException ex)
                {
                    FunctionCore.ServiceInterface.WriteToLog("No report: " + file + ": " + ex.Message);
                }
            }
            return reports;
        }

        /// <summary>
        /// What a report file holds; InvalidOperationException or XmlException when it is no report.
        /// </summary>
        public static XmlReportLite Read(string file)
        {
            using (var reader = XmlReader.Create(file))
            {
                // MoveToContent skips the declaration, whitespace and comments, so LocalName is
                // the root element's name and the serializer starts on that element.
                reader.MoveToContent();
                // The root of an analysis report carries the class name XmlAnalyserReport, which
                // is XmlSerializer's default root name for that type.
                if (reader.LocalName == nameof(XmlAnalyserReport))
                {
                    var analysis = (XmlAnalyserReport)new XmlSerializer(typeof(XmlAnalyserReport)).Deserialize(reader);
                    // An analysis always lists as Completed with IsClean false; a null task array
                    // becomes an empty list of names.
                    return new XmlReportLite
                    {
                        FileName = file,
                        CreationDate = analysis.StartTime,
                        ReportStatus = XmlReportStatus.Completed,
                        IsAnalyse = true,
                        XmlReportTasks = (analysis.XmlAnalyserReportTask ?? Array.Empty<XmlAnalyserReportTask>()).Select(task => task.Name).ToArray()
                    };
                }
                // Any other root is read as XmlReport; a root that matches neither type throws
                // InvalidOperationException here.
                var report = (XmlReport)new XmlSerializer(typeof(XmlReport)).Deserialize(reader);
                return new XmlReportLite
                {
                    FileName = file,
                    CreationDate = report.StartTime,
                    ReportStatus = report.Status,
                    IsClean = report.IsClean,
                    XmlReportTasks = (report.XmlReportTask ?? Array.Empty<XmlReportTask>()).Select(task => task.Name).ToArray()
                };
            }
        }
    }
}
