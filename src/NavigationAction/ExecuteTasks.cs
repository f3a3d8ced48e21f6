/*
 * Holds one navigation entry for the method chooser page with a Finish flag: starting or a change
 * clears it, and stopping sets it after the base handling.
 */
namespace QUALERIO.NavigationAction {
	class ExecuteTasks : NavigationBase {
		private static ExecuteTasks _instance;

		internal static ExecuteTasks Instance {
			get {
				if (_instance == null) {
					_instance = new ExecuteTasks();
					_instance.NavigationControlType = typeof(MethodChooserPage);
				}

				return _instance;
			}
		}


		internal override void OnStarted() {
			base.OnStarted();
			Finish = false;
		}

		internal override void OnStopped() {
			base.OnStopped();
			Finish = true;
		}

		internal override void OnChange() {
			Finish = false;
		}

		internal bool Finish = false;
	}
}
