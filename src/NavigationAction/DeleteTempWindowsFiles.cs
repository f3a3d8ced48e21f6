/*
 * Lazily builds one navigation entry for temporary Windows file deletion, taking name, description
 * and engine task from that task's single instance, with no page type set.
 */
using QUALERIO.Function.Task;

namespace QUALERIO.NavigationAction {
	class DeleteTempWindowsFiles : NavigationBase {
		private static DeleteTempWindowsFiles _instance;
		internal static DeleteTempWindowsFiles Instance {
			get {
				if (_instance == null) {
					_instance = new DeleteTempWindowsFiles();
					_instance.Name = DeleteTempWindowsFilesTask.Instance.Name;
					_instance.Description = DeleteTempWindowsFilesTask.Instance.Description;
					_instance.EngineTask = DeleteTempWindowsFilesTask.Instance;
				}

				return _instance;
			}
		}
	}
}
