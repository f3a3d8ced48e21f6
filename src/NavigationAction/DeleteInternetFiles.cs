/*
 * Lazily builds one navigation entry for browser data deletion, copying name and description from
 * that engine task's single instance and linking the browser data page and that task.
 */
using QUALERIO.Function.Properties;
using QUALERIO.Function.Task;

namespace QUALERIO.NavigationAction {
	class DeleteInternetFiles : NavigationBase {
		private static DeleteInternetFiles _instance;
		public static DeleteInternetFiles Instance { 
			get {
				if (_instance == null) {
					_instance = new DeleteInternetFiles();
					_instance.Name = DeleteInternetFilesTask.Instance.Name;
					_instance.Description = DeleteInternetFilesTask.Instance.Description;
					_instance.NavigationControlType = typeof(DelBrowserDataPage);
					_instance.EngineTask = DeleteInternetFilesTask.Instance;
				}

				return _instance;
			}
		}
	}
}
