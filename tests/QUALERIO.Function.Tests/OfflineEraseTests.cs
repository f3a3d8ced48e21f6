/*
 * Checks the offline path for a system partition: erasing one marked IsOnlyDestructableOffline
 * leaves its bytes untouched and reports it as erased after restart, the selection is saved as a
 * deletion list for Windows PE, and loading that list back restores the task, the selected object
 * and the PE method while skipping a task this computer does not have.
 */
using System.Xml.Linq;
using FunctionCore;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;
using Xunit;

namespace QUALERIO.Function.Tests
{
    public class OfflineEraseTests : EngineFixture
    {
        [Fact]
        public void WhatWindowsRunsFromIsLeftToWindowsPEThroughTheDeletionList()
        {
            string image = Path.Combine(Work.Path, "system.img");
            // 64 KiB of one byte value, matching Size below, so any write to the image would show
            // in the byte check after the run.
            File.WriteAllBytes(image, Enumerable.Repeat((byte)0x5A, 1 << 16).ToArray());
            var system = new XmlFileSystemObject(image, XmlFileSystemObjectType.Partition)
            {
                DiskId = 0,
                Offset = 0,
                Size = 1 << 16,
                ObjectName = "C:",
                ObjectMnemonicName = @"C:\",
                IsSystemDrive = true,
                IsOnlyDestructableOffline = true
            };
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Add(system);
            Assert.True(TasksToExecute.Add(DiskEraseTask.Instance));
            // Stored before the list is written so the list carries it; it is changed before
            // loading, so the last check proves the load restored it.
            Settings.Default.MethodForPE = nameof(NativeMethods.ESafeEraseMethode.GermanBSI);

            var report = Read<XmlReport>(Controller.ExecuteTasks(NativeMethods.ESafeEraseMethode.GermanBSI, false));
            using var driveRoot = new TempFolder();
            string list = ActionSerializable.SaveOfflineDeleteList(driveRoot.Path, true);

            Assert.All(File.ReadAllBytes(image), b => Assert.Equal(0x5A, b));
            Assert.Equal(Strings.ErasedAfterRestart, Entries(report)["C:"]);
            Assert.Equal(Path.Combine(driveRoot.Path, "PEDeleteList" + Constants.DeleteListExtention()), list);

            // A list may name the browser data of Edge, which this computer lacks: it is left out.
            XDocument written = XDocument.Load(list);
            // Placed first, so the loader must pass over the unknown task before it reaches the
            // real one.
            written.Root.AddFirst(new XElement("Task", new XAttribute("Id", "F2451503-CF67-401c-B6EB-1B933781939A")));
            written.Save(list);

            // As MainWindow's branch for Windows PE loads it.
            TasksToExecute.Clear();
            DiskEraseTask.Instance.UserSelectedFileSystemObjects.Clear();
            Settings.Default.MethodForPE = nameof(NativeMethods.ESafeEraseMethode.Pseudorandom);
            Assert.True(ActionSerializable.LoadDeleteListFromFile(list));
            Assert.True(ActionSerializable.SaveReport);
            Assert.Same(DiskEraseTask.Instance, Assert.Single(TasksToExecute.MarkedForExecution));
            XmlFileSystemObject loaded = Assert.Single(DiskEraseTask.Instance.UserSelectedFileSystemObjects);
            Assert.Equal(system, loaded);
            Assert.True(loaded.IsOnlyDestructableOffline);
            Assert.Equal(nameof(NativeMethods.ESafeEraseMethode.GermanBSI), Settings.Default.MethodForPE);
        }
    }
}
