using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;

namespace QUALERIO.NavigationAction {
	/// <summary>
	/// Task for file/folder deletion in the processing queue
	/// </summary>
	class DeleteFilesFolders : NavigationBase {
		private static DeleteFilesFolders _instance;
		/// <summary>
		/// Singleton for the FileFolderDeleteAction because is can only exist one time
		/// </summary>
		public static DeleteFilesFolders Instance {
			// Name, description and engine task are copied from the engine singleton, so both
			// share one task object.
			get {
				if(_instance == null) {
					_instance = new DeleteFilesFolders();
					_instance.Name = DeleteFilesFoldersTask.Instance.Name;
					_instance.Description = DeleteFilesFoldersTask.Instance.Description;
					// Selecting this task navigates to the file and folder deletion page.
					_instance.NavigationControlType = typeof(DelFilesPage);
					_instance.EngineTask = DeleteFilesFoldersTask.Instance;
				}

				return _instance;
			}
		}
	}
}
