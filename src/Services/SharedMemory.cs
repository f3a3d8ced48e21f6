/*
 * Turns a command number and a file list, both read from shared memory through ManagedMethods,
 * into a task singleton. ReadFromSharedMemory resolves the command first, then adds the file list
 * to that task's selected objects, so the returned task already carries its targets.
 */
namespace QUALERIO.Services {
    using FunctionCore;
    using QUALERIO.Function.Task;

    internal class SharedMemory {
        private static BaseTask GetActionToDoFromSharedMem() {

            var command = ManagedMethods.GetSharedMemoryCommand();

            // A command of 0 counts as none supplied and is logged and thrown, as is any value
            // with no case below.
            if (command == 0) {
                ServiceInterface.WriteToLog("Shared Memory Command not provided");
                throw new System.ArgumentNullException("Shared Memory Command not provided");
            }

            ServiceInterface.WriteToLog("Got SharedCommand: " + command);

            switch (command) {
                case 1:
                    return DeleteFilesFoldersTask.Instance;
                case 2:
                    return DeleteRecyclerTask.Instance;
                case 3:
                    return DiskEraseTask.Instance;
                case 4:
                    return FreeSpaceWipingTask.Instance;
                case 5:
                    // Only the move task needs extra input, so its target is read before the
                    // singleton is returned.
                    SecureMoveTask.Instance.TargetForFileMove = ManagedMethods.GetMoveTarget();
                    ServiceInterface.WriteToLog("Move Target: " + SecureMoveTask.Instance.TargetForFileMove);
                    return SecureMoveTask.Instance;
                default:
                    throw new System.ArgumentNullException("No command with id " + command + " found");
            }
        }
        /// <summary>
        /// Gets the selected files/folders from the "shell/context menu" executeable by using shared memory 
        /// </summary>
        /// <returns> the list containing the selected files/folders</returns>
        internal static BaseTask ReadFromSharedMemory() {
            var task = GetActionToDoFromSharedMem();
            var fileList = ManagedMethods.GetSharedMemoryFileList();
            // The delete-files task takes the list through its own call with shellCommand set, and
            // every other task uses the base method.
            if (task is DeleteFilesFoldersTask) { 
                DeleteFilesFoldersTask.Instance.AddObjectNamesToSelectedObjects(fileList, shellCommand: true);
            } else {
                task.AddObjectNamesToSelectedObjects(fileList);
            }
            return task;
        }


    }
}
