using System.Xml.Linq;
using System.Xml.Serialization;
using FunctionCore;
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
            DateTime before = DateTime.Now.AddSeconds(-1);
            string reportFile = Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.Pseudorandom, false);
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
            using (var reader = new StreamReader(listed.FileName, true))
            {
                xml = XDocument.Load(reader);
            }
            Assert.Equal("XmlReport", xml.Root.Name.LocalName);
            var report = (XmlReport)new XmlSerializer(typeof(XmlReport)).Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(Strings.SecurelyDeleted, report.XmlReportTask.Single().XmlReportDeletedObject.Single().AdditionalMessage);

            // As ReportPage imports a report file.
            string imported = Path.Combine(Work.Path, "imported.xml");
            File.Copy(reportFile, imported);
            Assert.True(ServiceInterface.CopyTempfileToTarget(imported, Reports.Path + "\\" + Path.GetFileName(imported)));
            Assert.Equal(2, XmlReportLite.GetAllReports().Count);

            Assert.True(DeleteReportsTask.Instance.DeleteReportList(listed));
            Assert.False(File.Exists(reportFile));
            Assert.Equal(Path.Combine(Reports.Path, "imported.xml"), Assert.Single(XmlReportLite.GetAllReports()).FileName);
        }
    }
}
