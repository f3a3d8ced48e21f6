/*
 * Lazily builds one navigation entry for Windows and application file deletion, copying name and
 * description from the matching engine task and linking its page and that task.
 */
using QUALERIO.Function.Task;

namespace QUALERIO.NavigationAction {
	class DeleteWindowsAndAppFiles : NavigationBase {
		private static DeleteWindowsAndAppFiles _instance;
		internal static DeleteWindowsAndAppFiles Instance {
			get {
				if (_instance == null) {
					_instance = new DeleteWindowsAndAppFiles();
					_instance.Name = DeleteWindowsAndAppFilesTask.Instance.Name;
					_instance.Description = DeleteWindowsAndAppFilesTask.Instance.Description;
					_instance.NavigationControlType = typeof(DelWinProgDataPage);
					_instance.EngineTask = DeleteWindowsAndAppFilesTask.Instance;
				}

				return _instance;
			}
		}
	}
}
