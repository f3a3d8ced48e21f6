using System;
using FunctionCore;

namespace QUALERIO.Function.Task
{
    /// <summary>
    /// Erases the files and folders the user chose.
    /// </summary>
    public sealed class DeleteFilesFoldersTask : BaseTask
    {
        private DeleteFilesFoldersTask()
            : base(new Guid("0E5F4B7A-3C2D-4F1E-9A8B-6D7C5E4F3A21"), Strings.DeleteFilesFoldersTaskName, Strings.DeleteFilesFoldersTaskDescription)
        {
        }

        public static DeleteFilesFoldersTask Instance { get; } = new DeleteFilesFoldersTask();

        /// <summary>
        /// Adds files and folders by their paths. A list from the shell is a new command: it
        /// replaces what was chosen before.
        /// </summary>
        public void AddObjectNamesToSelectedObjects(string[] objectNames, bool shellCommand)
        {
            if (shellCommand)
            {
                UserSelectedFileSystemObjects.Clear();
            }
            AddObjectNamesToSelectedObjects(objectNames);
        }
    }
}
