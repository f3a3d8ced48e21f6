using System;
using System.IO;
using FunctionCore;
using QUALERIO.Function.Engine.Commands;
using QUALERIO.Function.Xml;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Erases reports the user no longer wants.
    /// </summary>
    public sealed class DeleteReportsTask : BaseTask
    {
        private DeleteReportsTask()
            : base(new Guid("B4C5D6E7-F809-4A1B-8C2D-3E4F5A6B7C8D"), Strings.DeleteReportsTaskName, Strings.DeleteReportsTaskName)
        {
        }

        public static DeleteReportsTask Instance { get; } = new DeleteReportsTask();

        /// <summary>
        /// Erases the report's file as files are erased, with the standard method; false when it
        /// can't.
        /// </summary>
        public bool DeleteReportList(XmlReportLite toDelete)
        {
            try
            {
                return EraseFile.Erase(toDelete.FileName, ErasePasses.For(SettingsClass.StdMethod), () => false);
            }
            catch (IOException ex)
            {
                Helper.LogException(ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Helper.LogException(ex);
                return false;
            }
        }
    }
}
