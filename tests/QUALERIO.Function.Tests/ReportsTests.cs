/*
 * Runs a pseudorandom delete to produce a report, then follows it through the reports screens:
 * listing skips XML files that are not readable reports, the file is read and deserialized as the
 * viewer does, an imported copy is listed beside it, and deleting one leaves the other. A second
 * test fills the Excel template with the report's Location and Signature and reads the sheet back.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using ClosedXML.Excel;
using ClosedXML.Report;
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class ReportsTests : EngineFixture
    {
        [Fact]
        public void AReportIsListedReadImportedAndDeleted()
        {
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(Work.File("a.txt", "a"), XmlFileSystemObjectType.File));
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));
            // One second of slack lets the stored creation date lie slightly before this point.
            DateTime before = DateTime.Now.AddSeconds(-1);
            string reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);
            // One file has a root other than XmlReport and the other is cut off, yet only the real
            // report may be listed.
            File.WriteAllText(Path.Combine(Reports.Path, "notes.xml"), "<notes>no report</notes>");
            File.WriteAllText(Path.Combine(Reports.Path, "broken.xml"), "<XmlReport><Status>");

            XmlReportLite listed = Assert.Single(XmlReportLite.GetAllReports());
            Assert.Equal(reportFile, listed.FileName);
            Assert.Equal(XmlReportStatus.Completed, listed.ReportStatus);
            Assert.Equal(new[] { DeleteFilesFoldersTask.Instance.Name }, listed.XmlReportTasks);
            Assert.InRange(listed.CreationDate, before, DateTime.Now);
            Assert.False(listed.IsAnalyse);

            // As ReportViewModel.ReadXml reads it.
            XDocument xml;
            // The true argument lets the reader detect the encoding from a byte order mark.
            using (var reader = new StreamReader(listed.FileName, true))
            {
                xml = XDocument.Load(reader);
            }
            Assert.Equal("XmlReport", xml.Root.Name.LocalName);
            // The serializer reads the text of the document already parsed, so the encoding is
            // settled by the reader above.
            var report = (XmlReport)new XmlSerializer(typeof(XmlReport)).Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(Strings.SecurelyDeleted, report.XmlReportTask.Single().XmlReportDeletedObject.Single().AdditionalMessage);

            // As ReportPage imports a report file.
            string imported = Path.Combine(Work.Path, "imported.xml");
            File.Copy(reportFile, imported);
            Assert.True(ServiceInterface.CopyTempfileToTarget(imported, Reports.Path + "\\" + Path.GetFileName(imported)));
            Assert.Equal(2, XmlReportLite.GetAllReports().Count);

            // DeleteReportList takes the listed entry and removes its file; only the import should
            // remain.
            Assert.True(DeleteReportsTask.Instance.DeleteReportList(listed));
            Assert.False(File.Exists(reportFile));
            Assert.Equal(Path.Combine(Reports.Path, "imported.xml"), Assert.Single(XmlReportLite.GetAllReports()).FileName);
        }

        [Fact]
        public void AnExportShowsTheLocationAndSignatureThatTheSettingsAskFor()
        {
            Settings.Default.ShowLocationAndSignatureOnReports = true;
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Clear();
            DeleteFilesFoldersTask.Instance.UserSelectedFileSystemObjects.Add(new XmlFileSystemObject(Work.File("a.txt", "a"), XmlFileSystemObjectType.File));
            Assert.True(TasksToExecute.Add(DeleteFilesFoldersTask.Instance));
            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false));

            // As the report window's export fills the template with the report's header rows.
            string export = Path.Combine(Work.Path, "report.xlsx");
            // The template is read from the test output folder, so ReportTemplate.xlsx must be
            // copied there with the build.
            using (var template = new XLTemplate(Path.Combine(AppContext.BaseDirectory, "ReportTemplate.xlsx")))
            {
                template.AddVariable("Location", report.Location);
                template.AddVariable("Signature", report.Signature);
                template.Generate();
                template.SaveAs(export);
            }

            using var workbook = new XLWorkbook(export);
            List<string> cells = workbook.Worksheets.Single().CellsUsed().Select(cell => cell.GetString()).ToList();
            Assert.Contains(report.Location, cells);
            // The signature cell is compared with the SignatureLine resource, not with
            // report.Signature.
            Assert.Contains(Strings.SignatureLine, cells);
        }
    }
}
