/*
 * Provides the one free-space-wiping navigation action. It is built lazily on first access and
 * takes its name, description and task object from the FreeSpaceWipingTask singleton, with
 * DelFreeSpacePage as the page type to show.
 */
using FunctionCore;
using QUALERIO.Function.Task;
using QUALERIO.Pages;

namespace QUALERIO.NavigationAction
{
    internal class FreeSpaceWiping : NavigationBase
    {
        private static FreeSpaceWiping _instance;
        internal static FreeSpaceWiping Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Constructing it already registers the instance in
                    // NavigationBase.AllNavigationActions, before its fields are filled.
                    _instance = new FreeSpaceWiping();
                    _instance.Name = QUALERIO.Function.Task.FreeSpaceWipingTask.Instance.Name;
                    _instance.Description = QUALERIO.Function.Task.FreeSpaceWipingTask.Instance.Description;
                    _instance.NavigationControlType = typeof (DelFreeSpacePage);
                    _instance.EngineTask = QUALERIO.Function.Task.FreeSpaceWipingTask.Instance;
                }
                return _instance;
            }
        }
    }
}
