using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using FunctionCore;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;

namespace QUALERIO.Function
{
    /// <summary>
    /// Deletion lists: the queued tasks with the objects the user chose, the method and whether a
    /// report is wanted, in a file (extension Constants.DeleteListExtention()). The Windows PE
    /// erase runs from one.
    /// </summary>
    public static class ActionSerializable
    {
        /// <summary>
        /// Whether the last list loaded asked for a report.
        /// </summary>
        public static bool SaveReport { get; private set; }

        /// <summary>
        /// Writes what only Windows PE can erase, the disk-erase task's objects that Windows runs
        /// from, as the PE deletion list into the root of a drive. Returns the list's path, or null
        /// when there is nothing of that kind.
        /// </summary>
        public static string SaveOfflineDeleteList(string driveRoot, bool saveReport)
        {
            XmlFileSystemObject[] offline = DiskEraseTask.Instance.UserSelectedFileSystemObjects.Where(o => o.IsOnlyDestructableOffline).ToArray();
            if (offline.Length == 0)
            {
                return null;
            }
            string path = Path.Combine(driveRoot, "PEDeleteList" + Constants.DeleteListExtention());
            var task = new DeleteListTask
            {
                Id = DiskEraseTask.Instance.Id,
                Objects = offline
            };
            Write(path, saveReport, new[] { task });
            return path;
        }

        /// <summary>
        /// The root of a fixed drive the queued tasks do not erase, for the PE deletion list; the
        /// system drive where every one is erased (Windows PE reads the list before it erases).
        /// </summary>
        public static string DeleteListDrive() =>
            EraseDisk.RootsOutside(TasksToExecute.MarkedForExecution).Where(o => o.BusType != XmlBusType.USB).Select(o => o.ObjectMnemonicName).FirstOrDefault()
            ?? Environment.GetEnvironmentVariable("SystemDrive") + "\\";

        private static void Write(string path, bool saveReport, IEnumerable<DeleteListTask> tasks)
        {
            var list = new DeleteList
            {
                SaveReport = saveReport,
                Method = Settings.Default.MethodForPE,
                Tasks = tasks.ToArray()
            };
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(DeleteList)).Serialize(writer, list);
            }
        }

        /// <summary>
        /// Queues the tasks of a list with its objects, and takes its method into
        /// Settings.MethodForPE. False when the file can't be read.
        /// </summary>
        public static bool LoadDeleteListFromFile(string path)
        {
            DeleteList list;
            try
            {
                using (var reader = new StreamReader(path))
                {
                    list = (DeleteList)new XmlSerializer(typeof(DeleteList)).Deserialize(reader);
                }
            }
            catch (IOException ex)
            {
                Helper.LogException(ex);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                Helper.LogException(ex);
                return false;
            }
            catch (XmlException ex)
            {
                Helper.LogException(ex);
                return false;
            }
            Dictionary<Guid, BaseTask> tasks = Controller.AllTasks().ToDictionary(task => task.Id);
            foreach (DeleteListTask entry in list.Tasks ?? Array.Empty<DeleteListTask>())
            {
                // A browser's tasks exist only where the browser is installed.
                if (!tasks.TryGetValue(entry.Id, out BaseTask task))
                {
                    ServiceInterface.WriteToLog("The deletion list " + path + " names a task this computer lacks: " + entry.Id);
                    continue;
                }
                task.UserSelectedFileSystemObjects.Clear();
                foreach (XmlFileSystemObject target in entry.Objects ?? Array.Empty<XmlFileSystemObject>())
                {
                    task.UserSelectedFileSystemObjects.Add(target);
                }
                TasksToExecute.Add(task);
            }
            SaveReport = list.SaveReport;
            Settings.Default.MethodForPE = list.Method;
            return true;
        }

        public class DeleteList
        {
            [XmlAttribute]
            public bool SaveReport { get; set; }

            [XmlAttribute]
            public string Method { get; set; }

            [XmlElement("Task")]
            public DeleteListTask[] Tasks { get; set; }
        }

        public class DeleteListTask
        {
            [XmlAttribute]
            public Guid Id { get; set; }

            [XmlElement("Object")]
            public XmlFileSystemObject[] Objects { get; set; }
        }
    }
}
