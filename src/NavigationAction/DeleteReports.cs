/*
 * Lazily builds one navigation entry for report deletion, taking name, description and engine task
 * from the report deletion task, and passes each report list deletion straight to that task.
 */
using QUALERIO.Function.Task;
using QUALERIO.Function.Xml;

namespace QUALERIO.NavigationAction {
	class DeleteReports : NavigationBase {
		private static DeleteReports _instance;
		internal static DeleteReports Instance {
			get {
				if (_instance == null) {
					_instance = new DeleteReports();
					_instance.Name = DeleteReportsTask.Instance.Name;
					_instance.Description = DeleteReportsTask.Instance.Description;
					_instance.EngineTask = DeleteReportsTask.Instance;

				}

				return _instance;
			}
		}

		internal static bool DeleteReportsList(XmlReportLite toDelete) {
			return DeleteReportsTask.Instance.DeleteReportList(toDelete);
		}
	}
}
