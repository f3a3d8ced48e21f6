using System;
using System.Threading;
using System.Windows;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.Pages;
using QUALERIO.Services;

namespace QUALERIO
{
    /// <summary>
    /// The start: splash, command line, logging, licence, one instance, the tasks, the actions the
    /// command line asked for, then the main window.
    /// </summary>
    public partial class App : Application
    {
        private static Mutex _oneInstance;

        public static Splash splash { get; private set; }

        /// <summary>
        /// True while the tasks are created in the background; the start page waits for it.
        /// </summary>
        public static volatile bool creatingInstances;

        /// <summary>
        /// Switches: /SILENT runs the queued tasks without the pages before the method chooser,
        /// /SHREDDER takes the paths of the last argument (separated by |), /RECYCLER wipes the
        /// recycle bin, /SHELL takes the shell's command; a deletion-list file is loaded.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            splash = new Splash();
            splash.Show();
            bool wipeRecycler = false, fromShell = false, fileShredder = false;
            string deleteList = null;
            foreach (string argument in e.Args)
            {
                switch (argument.ToUpperInvariant())
                {
                    case "/SILENT":
                        Constants.CommandLineArgs.StartInSilentMode = true;
                        break;
                    case "/SHREDDER":
                        Constants.CommandLineArgs.StartedFromFileShredder = fileShredder = true;
                        break;
                    case "/RECYCLER":
                        wipeRecycler = true;
                        break;
                    case "/SHELL":
                        fromShell = true;
                        break;
                    default:
                        if (argument.EndsWith(Constants.DeleteListExtention(), StringComparison.OrdinalIgnoreCase))
                        {
                            deleteList = argument;
                        }
                        break;
                }
            }
            // The shredder's last argument lists what it shreds, a deletion list among them maybe.
            if (fileShredder && deleteList == e.Args[e.Args.Length - 1])
            {
                deleteList = null;
            }
            ServiceInterface.SetLogging(SettingsClass.LogGui, SettingsClass.LogDirectory, "QUALERIO");
            ServiceInterface.InitDiskImageBaseLog();
            ServiceInterface.InitQUALERIOEngineLog();
            if (!ProgramInitAndShutdown.CheckRegistration())
            {
                // The program ends once the message why, if there is one, is closed.
                splash.Close();
                ShutdownMode = ShutdownMode.OnLastWindowClose;
                if (Windows.Count == 0)
                {
                    Shutdown();
                }
                return;
            }
            _oneInstance = new Mutex(true, "QUALERIO_OneInstance", out bool onlyInstance);
            if (!onlyInstance)
            {
                splash.Close();
                new ErrorForm(PageStrings.OtherInstanceOpen).ShowDialog();
                Shutdown();
                return;
            }
            creatingInstances = true;
            System.Threading.Tasks.Task.Run(() =>
            {
                Controller.InitAllTasks();
                creatingInstances = false;
            });
            if (wipeRecycler || fromShell || deleteList != null || fileShredder)
            {
                // A command the shell handed over badly ends no start: the main window follows.
                try
                {
                    ProgramInitAndShutdown.InitActionsFromCommandLine(wipeRecycler, fromShell, deleteList, fileShredder);
                }
                catch (Exception ex)
                {
                    Helper.LogException(ex);
                }
            }
            if (QUALERIO.Function.Properties.Settings.Default.StartLiveUpdateOnStart && ManagedMethods.CheckForUpdates(1, true, out bool update, out _) && update)
            {
                ManagedMethods.CheckForUpdates(0, false, out _, out _);
            }
            // Started by the file shredder or silently, the program ends when the run is finished.
            MainWindow = new MainWindow { CloseMeWhenFinishClicked = Constants.CommandLineArgs.StartInSilentMode || Constants.CommandLineArgs.StartedFromFileShredder };
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }
    }
}
