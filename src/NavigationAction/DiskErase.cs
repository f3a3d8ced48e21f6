/*
 * Lazily builds one navigation entry for drive erasing, copying name and description from the
 * erase task and linking the drives page and that task.
 */
using QUALERIO.Function.Task;

namespace QUALERIO.NavigationAction {
	class DiskErase : NavigationBase {
		private static DiskErase _instance;
		internal static DiskErase Instance {
			get {
				if (_instance == null) {
					_instance = new DiskErase();
					_instance.Name = DiskEraseTask.Instance.Name;
					_instance.Description = DiskEraseTask.Instance.Description;
					_instance.NavigationControlType = typeof(DelDrivesPage);
					_instance.EngineTask = DiskEraseTask.Instance;
				}

				return _instance;
			}
		}
	}
}
