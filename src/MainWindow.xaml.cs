/*
 * Hosts the application's single main window: the constructor picks the first page from the
 * command-line flags, the edition name (the assembly title) or, when FunctionCore.Helper.AmIPE()
 * is true, a delete list found on a fixed drive. The window's buttons and keys then act on
 * whichever page the frame holds, either by checking page names in the frame's journal or by
 * calling a page method by name through reflection. IsDirty and TasksToExecute together mark
 * unsaved work; the leave-the-page handlers ask before discarding it. Window position, free-space
 * figures and report locations are kept in the function library's Settings.Default and saved right
 * after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using QUALERIO.Function;
using QUALERIO.Function.Properties;
using QUALERIO.NavigationAction;
using QUALERIO.Pages;
using QUALERIO.Properties;
using QUALERIO.Services;
using Settings = QUALERIO.Function.Properties.Settings;

// ReSharper disable AssignNullToNotNullAttribute

namespace QUALERIO
{
    public partial class MainWindow
    {
        #region *** Field: Members and Constructor *******************************************
        /// <summary>
        /// Static handle to the one window, set in the constructor right after InitializeComponent;
        /// the rest of the class reads and writes window state through it rather than through this.
        /// </summary>
        public static MainWindow main;

        #region Properties

        /// <summary>
        /// Set to true if the main window should be closed onced the finish button has been clicked - otherwise the Start page is loaded.
        /// </summary>
        public bool CloseMeWhenFinishClicked { get; set; }

        /// <summary>
        /// It is true when the user changed the deletion list, so wants to save the changes if he wants to go on without
        /// clicking the finish button.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The warning if the user wants to add files or folders to an existing deletion list has been shown.
        /// </summary>
        public bool WarningAlreadyShown { get; set; }

        /// <summary>
        /// For statistic information only: How many files has been deleted (even if not all deletion methods has been used).
        /// </summary>
        public int objects { get; set; }

        /// <summary>
        /// For statistic information only: How much kilobytes has been destroyed (even if not all deletion methods has been used).
        /// All deletion methods are counted.
        /// </summary>
        public long amount { get; set; }

        /// <summary>
        /// Time of the last file searching.
        /// </summary>
        public DateTime lastFileSearch { get; set; }


        /// <summary>
        /// Filled once in the constructor from the "MenuSprite" resource; only the constructor
        /// assigns it.
        /// </summary>
        public List<System.Windows.Media.Imaging.CroppedBitmap> MenuBitmaps { get; private set; }

        /// <summary>
        /// Filled once in the constructor from the "WindowSprite" resource.
        /// </summary>
        public List<System.Windows.Media.Imaging.CroppedBitmap> WindowBitmaps { get; private set; }


        /// <summary>
        /// Filled once in the constructor from the "StatusSprite" resource.
        /// </summary>
        public List<System.Windows.Media.Imaging.CroppedBitmap> StatusBitmaps { get; private set; }


        /// <summary>
        /// Filled once in the constructor from the "StatusSpriteBig" resource.
        /// </summary>
        public List<System.Windows.Media.Imaging.CroppedBitmap> StatusBigBitmaps { get; private set; }

        /// <summary>
        /// The title of the executing assembly.
        /// </summary>
        public static string ProductName
        {
            // Reads the attribute anew on every call; the constructor and FinishButton_Click
            // compare the result with the edition resource strings to pick a start page.
            get
            {
                var titleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false);
                // A title attribute that is absent gives null, which matches no edition, so the
                // start page becomes StartPage.
                return titleAttribute?.Title;
            }
        }

        #endregion Properties

        /// <summary>
        /// Builds the window, fills the sprite lists, chooses the first page and restores the
        /// position, then subscribes to engine questions and resets the statistics.
        /// </summary>
        public MainWindow()
        {
            // The wait cursor stays until Window_Loaded sets the arrow back.
            Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();
            // Must come before any use of main below, since the position code writes through it.
            main = this;

            // The sprite lists are filled before the first Navigate creates a page.
            MenuBitmaps = Helper.initSprite(3, "MenuSprite");
            WindowBitmaps = Helper.initSprite(4, "WindowSprite");
            StatusBitmaps = Helper.initSprite(3, "StatusSprite");
            StatusBigBitmaps = Helper.initSprite(3, "StatusSpriteBig");

            // Everything in this branch is skipped when AmIPE() is true; that case is handled in
            // the else branch.
            if (!FunctionCore.Helper.AmIPE())
            {
                // Order decides precedence: a start from the file shredder with an empty task list
                // wins over silent mode, which wins over the edition checks; any other title falls
                // back to StartPage.
                if (FunctionCore.Constants.CommandLineArgs.StartedFromFileShredder && TasksToExecute.Count == 0)
                {
                    _mainFrame.Navigate(new DelFilesPage());
                }
                else if (FunctionCore.Constants.CommandLineArgs.StartInSilentMode)
                {
                    _mainFrame.Navigate(new MethodChooserPage());                    
                }
                else if (ProductName == Properties.Resources.BrowserPrivacyEdition)
                {
                    _mainFrame.Navigate(new DelBrowserDataPage());
                }
                else if (ProductName == Properties.Resources.DiskEraseEdition)
                {
                    _mainFrame.Navigate(new DelDrivesPage());
                }
                else if (ProductName == Properties.Resources.FileEraseEdition)
                {
                    _mainFrame.Navigate(new DelFilesPage());
                }
                else
                {
                    _mainFrame.Navigate(new StartPage());
                }

                // Both coordinates must be zero or more to be restored; for example a saved point
                // of (-1, 200) fails the X test and the window is centred instead.
                if ((Settings.Default.LastPostition.Y >= 0) && (Settings.Default.LastPostition.X >= 0))
                {
                    main.Top = Settings.Default.LastPostition.Y;
                    main.Left = Settings.Default.LastPostition.X;
                }
                else
                {
                    main.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            else //Windows PE
            {
                // Places the window just beyond the top-left corner and sizes it to the primary
                // screen.
                main.Top = -20;
                main.Left = -20;
                main.Height = SystemParameters.PrimaryScreenHeight;
                main.Width = SystemParameters.PrimaryScreenWidth;
                
                string deleteListPath = string.Empty;
                // Only fixed drives that report IsReady are searched, in the order GetDrives
                // returns them; the first one whose list file exists and loads ends the
                // constructor through the return below.
                foreach (var fixedDrive in DriveInfo.GetDrives().Where(i => i.DriveType == DriveType.Fixed && i.IsReady))
                {
                    // The file name is PEDeleteList plus the extension from DeleteListExtention(),
                    // placed at the drive root.
                    deleteListPath = fixedDrive.Name + @"\PEDeleteList" +FunctionCore.Constants.DeleteListExtention();
                    if (File.Exists(deleteListPath))
                    {
                        // When loading fails the failure is logged and the search moves on to the
                        // next drive.
                        if (ActionSerializable.LoadDeleteListFromFile(deleteListPath))
                        {
                            _mainFrame.Navigate(new PEStartPage());
                            // Report set-up runs only when the loaded list asks for a saved
                            // report.
                            if (ActionSerializable.SaveReport)
                            {
                                // The first volume entry whose bus type is unknown becomes the
                                // reports folder and the log target; the break stops at that first
                                // match, so later volumes are ignored.
                                foreach (FunctionCore.XmlFileSystemObject fso in PartitionModel.partitionCollection(false, !Settings.Default.ShowUnpartitionedAreas, false, false))
                                {
                                    if (fso.ObjectType == FunctionCore.XmlFileSystemObjectType.Volume && fso.BusType == FunctionCore.XmlBusType.unknown)
                                    {
                                        Settings.Default.ReportsFolder = fso.ObjectMnemonicName;
                                        // The engine name comes from the end of the process path,
                                        // compared in upper case; later tests override earlier
                                        // ones and no match leaves it empty. For example,
                                        // X:\Tools\elvolix.exe ends with ELVOLIX.EXE and gives
                                        // "ELVOLIX".
                                        string fullNameOfApplication = Environment.ProcessPath;
                                        string applicationName = "";
                                        if (fullNameOfApplication.ToUpper().EndsWith("QUALERIO.EXE")) applicationName = "QUALERIO";
                                        if (fullNameOfApplication.ToUpper().EndsWith("MIVETRO.EXE")) applicationName = "MIVETRO";
                                        if (fullNameOfApplication.ToUpper().EndsWith("QUALERIO.EXE")) applicationName = "QUALERIO";
                                        if (fullNameOfApplication.ToUpper().EndsWith("ELVOLIX.EXE")) applicationName = "ELVOLIX";
                                        if (fullNameOfApplication.ToUpper().EndsWith("WELTEMEX.EXE")) applicationName = "WELTEMEX";
                                        // Logging is switched on to the chosen volume before both
                                        // engine logs are initialised there.
                                        FunctionCore.ServiceInterface.SetLogging(true, fso.ObjectMnemonicName, applicationName);
                                        FunctionCore.ServiceInterface.InitDiskImageBaseLog2(fso.ObjectMnemonicName);
                                        FunctionCore.ServiceInterface.InitQUALERIOEngineLog2(fso.ObjectMnemonicName);    
                                        // Saved so that ReportsFolder, assigned just above, is
                                        // written to the settings store.
                                        Settings.Default.Save();
                                        break;
                                    }
                                }
                            }
                            // The statistics start unset and engine questions get their dialog,
                            // as at the constructor's tail; returning here skips only its
                            // TotalErase reset.
                            objects = -1;
                            // Matches the constructor's tail, so the statistics start at -1 on
                            // this path too.
                            amount = -1;
                            lastFileSearch = DateTime.Now;
                            MessageChannel.QuestionEvent += QuestionEvent_Occurred;
                            return;
                        }
                        // Logged for each drive where the file exists but will not load.
                        FunctionCore.ServiceInterface.WriteToLog("Loading deletelist failed");
                    }
                }
                // Reached when no drive yielded a loadable list; control then continues to the
                // common tail below, including the TotalErase reset.
                FunctionCore.ServiceInterface.WriteToLog("Deletelist could not be found or loaded");
                _mainFrame.Navigate(new StartPage());
            }
            

            // -1 is the starting value for both statistic counters on every start path.
            objects = -1;
            amount = -1;
            lastFileSearch = DateTime.Now;

            // Subscribed once per window; the handler shows a three-button dialog for each
            // question.
            MessageChannel.QuestionEvent += QuestionEvent_Occurred;
            
            // Every start that reaches this line begins with TotalErase off, and the value is
            // saved at once.
            Settings.Default.TotalErase = false;
            Settings.Default.Save();
        }

        #endregion Field: Members and Constructor


        #region *** Method: Window_Loaded *****************************************
        /// <summary>
        /// Loads the window buttons and the title, resets the cursor, sets the title by the product name
        /// and closes the splash screen.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the window is loaded, after the constructor's navigation.
            Helper.LoadWindowButtonsAndTitle(this, true, false);

            Mouse.OverrideCursor = Cursors.Arrow;
            // The window title and the taskbar description both show the assembly title, null when
            // the attribute is missing.
            main.Title = ProductName;

            main.TaskBarInfo.Description = ProductName;

            // Keeps Finish from closing the window for a start from the file shredder with an
            // empty task list, the same case in which the constructor opened DelFilesPage.
            if (FunctionCore.Constants.CommandLineArgs.StartedFromFileShredder && TasksToExecute.Count == 0)
            {
                CloseMeWhenFinishClicked = false;
            }

            // Closes the splash window kept in App.splash, so it stays on screen until this window
            // has loaded.
            App.splash.Close();
        }
        #endregion

        #region Navigation

        /// <summary>
        /// The current page must declare a public method named SaveReport with no parameters; the
        /// window finds and calls it by name.
        /// </summary>
        internal void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            _mainFrame.Content.GetType().GetMethod("SaveReport").Invoke(_mainFrame.Content, new object[] { });
        }

        /// <summary>
        /// Allows the window to be moved by dragging anywhere on it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only for the left button, the one it requires to be pressed.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Returns to the Start Page (if leaving the target just jump to the start page) - asks before overwriting or creating deletion lists.
        /// </summary>
        public void BackToStart_Click(object sender, RoutedEventArgs e)
        {
            // Without unsaved work the handler goes straight to StartPage at the end; with it, the
            // user is asked first.
            if (IsDirty || TasksToExecute.Count != 0)
            {
                var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false,
                    true);
                bool? dialogResult = messageTwoButton.ShowDialog();
                if (dialogResult.HasValue)
                {

                    // Choosing no returns at once and keeps the current page and its pending
                    // tasks.
                    bool res = (bool)dialogResult;
                    if (res == true)
                    {
                        // Page checks test whether the content's ToString text contains the name,
                        // so any content whose text holds the name also matches.
                        if (_mainFrame.Content.ToString().Contains("ScanPage"))
                        {
                            // Stops a running scan; the cached report file is deleted only when
                            // the page does not keep it and automatic saving is off.
                            AnalyserScan.Stop();
                            if ((Analyser.cachedReport != null) && (!ScanPage.keepReport) &&
                                (!Settings.Default.AutomaticSaveReports))
                            {
                                File.Delete((Settings.Default.ReportsFolder +
                                                 "\\" + Analyser.cachedReport.FileNameOfReport));
                            }
                        }
                        else if (_mainFrame.Content.ToString().Contains("DelFilesPage") ||
                                 _mainFrame.Content.ToString().Contains("ReportPage"))
                        {
                            // DelFilesPage and ReportPage must both declare a public,
                            // parameterless cancelBGWorker method for this call to find.
                            _mainFrame.Content.GetType().GetMethod("cancelBGWorker").Invoke(
                                _mainFrame.Content, new object[] { });
                        }
                        // After confirmation the pending list, the dirty flag and TotalErase are
                        // all cleared and TotalErase is saved.
                        _mainFrame.Navigate(new StartPage());
                        IsDirty = false;
                        TasksToExecute.Clear();
                        Settings.Default.TotalErase = false;
                        Settings.Default.Save();
                    }
                    if (res == false)
                        return;
                }
            }
            // Also reached after a confirmed discard and when the dialog gives no result, in which
            // case IsDirty and the task list stay unchanged.
            _mainFrame.Navigate(new StartPage());
        }

        /// <summary>
        /// Returns to the last Page - asks before overwriting or creating deletion lists in the following situations:
        /// - from Analyse to Start Page
        /// - from Deletion Report to Start Page
        /// - from Start Page to Import Method or Dataselection or to Disk Erase or to Free Space Erase
        /// </summary>
        public void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // With no journal there is nothing to go back to, so the window returns to StartPage
            // and clears the tasks and both start-mode flags, after which Finish and Back no
            // longer take the shredder or silent paths.
            if (_mainFrame.BackStack == null)
            {
                _mainFrame.Navigate(new StartPage());
                TasksToExecute.Clear();
                FunctionCore.Constants.CommandLineArgs.StartedFromFileShredder = false;
                FunctionCore.Constants.CommandLineArgs.StartInSilentMode = false;
                return;
            }
            // First below needs the journal to hold at least one entry; ElementAt(1) is read only
            // where it holds two. The query is evaluated anew each time it is read.
            IEnumerable<JournalEntry> backstack = _mainFrame.BackStack.OfType<JournalEntry>();
            //disable back button if security window is active
            if (Application.Current.Windows.OfType<SecurityForm>().Any() || (sender as Button).Name == "SecurityFormBackButton") return;
            //Leaving the Start page
            if (IsDirty || TasksToExecute.Count != 0)
            {
                // The checks run in order and each one that matches returns; the most recent
                // journal entry being StartPage while work is pending means going back would leave
                // the work, so the user is asked.
                if (backstack.First().Name == "StartPage")
                {
                    var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false, true);
                    bool? dialogResult = messageTwoButton.ShowDialog();
                    if (dialogResult.HasValue)
                    {

                        bool res = (bool)dialogResult;
                        if (res == true)
                        {
                            if (_mainFrame.Content.ToString().Contains("ScanPage"))
                            {
                                AnalyserScan.Stop();
                                // Unlike BackToStart_Click, a cancelled scan also keeps its cached
                                // report file.
                                if ((Analyser.cachedReport != null) && (!ScanPage.keepReport) && (!Settings.Default.AutomaticSaveReports) && Analyser._currentAnalyserResult.State != AnalyserState.ScanCancelled)
                                {
                                    File.Delete((Settings.Default.ReportsFolder + "\\" + Analyser.cachedReport.FileNameOfReport));
                                }
                            }
                            else if (_mainFrame.Content.ToString().Contains("DelFilesPage") || _mainFrame.Content.ToString().Contains("ReportPage"))
                            {
                                _mainFrame.Content.GetType().GetMethod("cancelBGWorker").Invoke(_mainFrame.Content, new object[] { });
                            }
                            _mainFrame.Navigate(new StartPage());
                            IsDirty = false;
                            TasksToExecute.Clear();
                            Settings.Default.TotalErase = false;
                            Settings.Default.Save();

                        }
                        if (res == false)
                            return;//Nothing, because back button must have no function there.
                    }
                    // Returns after the dialog whatever the answer; this branch never steps back
                    // in the journal.
                    return;
                }
            }
            //Leaving the Disk Erase Page
            if (IsDirty || TasksToExecute.Count != 0)
            {
                // With pending work, going back to DelDrivesPage opens a new instance of that page
                // instead of the journal entry.
                if (backstack.First().Name == "DelDrivesPage")
                {
                    _mainFrame.Navigate(new DelDrivesPage());
                    return;
                }
            }
            //Leaving the Free Space Erase Page
            if (IsDirty || TasksToExecute.Count != 0)
            {
                // Same handling for DelFreeSpacePage as for DelDrivesPage above.
                if (backstack.First().Name == "DelFreeSpacePage")
                {
                    _mainFrame.Navigate(new DelFreeSpacePage());
                    return;
                }
            }
            //Leaving the Import Method Page from the Disk Erase Page or from the Free Space Erase Page
            if (backstack.First().Name == "MethodChooserPage")
            {
                // Count() is checked first so ElementAt(1) is read only when the journal holds two
                // entries; this case is MethodChooserPage reached from one of the two erase pages.
                if (backstack.Count() > 1 && (backstack.ElementAt(1).Name == "DelDrivesPage" || backstack.ElementAt(1).Name == "DelFreeSpacePage"))
                {
                    var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false, true);
                    bool? dialogResult = messageTwoButton.ShowDialog();
                    if (dialogResult.HasValue)
                    {

                        bool res = (bool)dialogResult;
                        if (res == true)
                        {
                            if (_mainFrame.Content.ToString().Contains("DelFilesPage") || _mainFrame.Content.ToString().Contains("ReportPage"))
                            {
                                _mainFrame.Content.GetType().GetMethod("cancelBGWorker").Invoke(_mainFrame.Content, new object[] { });
                            }
                            // After a confirmed discard the window navigates to StartPage here and
                            // again below; clearHistory then runs.
                            _mainFrame.Navigate(new StartPage());
                            IsDirty = false;
                            TasksToExecute.Clear();
                            Settings.Default.TotalErase = false;
                            Settings.Default.Save();

                        }
                        if (res == false)
                            return;
                    }
                    // Also reached without confirmation when the dialog gives no result, with the
                    // task list left untouched.
                    _mainFrame.Navigate(new StartPage());
                    StartPage.clearHistory();
                    return;
                }
            }
            //Leaving the Import Method from the Analyse Page
            if (backstack.First().Name == "MethodChooserPage")
            {
                // Covers MethodChooserPage reached from ScanPage; a confirmed discard here resets
                // IsDirty and the tasks but leaves TotalErase unchanged.
                if (backstack.Count() > 1 && backstack.ElementAt(1).Name == "ScanPage")
                {
                    var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false, true);
                    bool? dialogResult = messageTwoButton.ShowDialog();
                    if (dialogResult.HasValue)
                    {

                        bool res = (bool)dialogResult;
                        if (res == true)
                        {
                            AnalyserScan.Stop();
                            if ((Analyser.cachedReport != null) && (!ScanPage.keepReport) && (!Settings.Default.AutomaticSaveReports) && Analyser._currentAnalyserResult.State != AnalyserState.ScanCancelled)
                            {
                                File.Delete((Settings.Default.ReportsFolder + "\\" + Analyser.cachedReport.FileNameOfReport));
                            }
                            _mainFrame.Navigate(new StartPage());
                            IsDirty = false;
                            TasksToExecute.Clear();
                        }
                        if (res == false)
                            return;
                    }
                    _mainFrame.Navigate(new StartPage());
                    StartPage.clearHistory();
                    return;
                }
            }
            // None of the special cases matched, so the frame steps back one journal entry.
            _mainFrame.NavigationService.GoBack();
        }

        /// <summary>
        /// Calls the funktion Next_clicked that is closed in the current content.
        /// </summary>
        public void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Forwards Next to the current page's public, parameterless Next_clicked method, found
            // by name.
            _mainFrame.Content.GetType().GetMethod("Next_clicked").Invoke(_mainFrame.Content, new object[] { });
        }

        /// <summary>
        /// Closes the application if the calling programm is the main programm.
        /// If it is a started secondary programm (or if it is a started from the file list again) it goes back to the main menu.
        /// </summary>

        public void FinishButton_Click(object sender, RoutedEventArgs e) {
            // Free space and the analysis time are recorded only when a journal exists.
            IEnumerable backstack = _mainFrame.BackStack;
            if (backstack != null)
            {
                var backstackArray = backstack.OfType<JournalEntry>();
                //Disk erase or space erase or an analyse
                bool action = backstackArray.Any(o => o.Name.Contains("DelFreeSpacePage")) || backstackArray.Any(o => o.Name.Contains("ScanPage"));
                if (action)
                {
                    // Nothing is recorded when the last page reports that the user cancelled.
                    if (!LastPage.UserCancelOperation)
                    {
                        // Stays 0 when ScanFreeSpace is off, so 0 is stored; otherwise the free
                        // space of every ready drive is summed, e.g. drives with 10 GB and 5 GB
                        // free give 15 GB.
                        long freeSpaceAfterOperation = 0;
                        if (Settings.Default.ScanFreeSpace)
                        {
                            var drives = DriveInfo.GetDrives();
                            foreach (var drive in drives.Where(drive => drive.IsReady))
                            {
                                freeSpaceAfterOperation += drive.TotalFreeSpace;
                            }
                        }
                        Settings.Default.LastFreeSpaceAmount = freeSpaceAfterOperation;
                        Settings.Default.Save();
                        //Analyse done
                        if (backstackArray.Any(o => o.Name.Contains("ScanPage")))
                        {
                            Settings.Default.LastAnalysisDateTime = DateTime.Now;
                            Settings.Default.Save();
                        }
                    }
                }
            }
            // Settings changes are saved and the start page shown before the close check below,
            // which may still close the window.
            if (_mainFrame.Content.ToString().Contains("SettingsPage"))
            {
                Settings.Default.Save();
                _mainFrame.Navigate(new StartPage());
            }
            // The branches are exclusive, so closing takes precedence over every page-based action
            // below.
            if (main.CloseMeWhenFinishClicked)
            {
                main.Close();
            }
            else if ((Application.Current.Windows.OfType<SecurityForm>().Any() && Application.Current.Windows.OfType<QUALERIO.Controls.CustomMessageWindow>().Any())) //disable the finish button, if security window is active
            {
                return;
            }
            else if ((_mainFrame.Content.ToString().Contains("LastPage") && !FunctionCore.Helper.AmIPE()) || _mainFrame.Content.ToString().Contains("ReportPage") || _mainFrame.Content.ToString().Contains("UpdateAboutPage"))
            {
                if (ProductName == Properties.Resources.BrowserPrivacyEdition) _mainFrame.Navigate(new DelBrowserDataPage());
                else if (ProductName == Properties.Resources.DiskEraseEdition) _mainFrame.Navigate(new DelDrivesPage());
                else if (ProductName == Properties.Resources.FileEraseEdition) _mainFrame.Navigate(new DelFilesPage());
                else _mainFrame.Navigate(new StartPage());
            }
            else if (_mainFrame.Content.ToString().Contains(nameof(LastPage)) && FunctionCore.Helper.AmIPE())
            {
                // When AmIPE() is true, the last page offers to shut down; only a confirmed answer
                // runs wpeutil shutdown, waits for it and then closes the window.
                QUALERIO.Controls.CustomMessageWindow customCloseMessage = new QUALERIO.Controls.CustomMessageWindow(PageStrings.ShutDownNowQuestion, false, true);
                customCloseMessage.ShowDialog();
                if (customCloseMessage.DialogResult == true)
                {
                    Process.Start("wpeutil.exe", "shutdown")?.WaitForExit();
                    main.Close();
                }
            }
        }
       
        /// <summary>
        /// Calls the funktion DelNowButton_Click that is closed in the current content.
        /// </summary>
        public void DelNowButton_Click(object sender, RoutedEventArgs e)
        {
            // Logged before the call so the click is recorded even if the page's handler throws.
            FunctionCore.ServiceInterface.WriteToLog("DelNowButton_Click");
            // The page must declare a public DelNowButton_Click method with no parameters.
            _mainFrame.Content.GetType().GetMethod("DelNowButton_Click").Invoke(_mainFrame.Content, new object[] { });
        }

        /// <summary>
        /// Calls the help funktion with a parameter that is closed in the current content.
        /// </summary>
        public void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // HelpTopicId must be a public static property whose value unboxes to int, because it
            // is read with a null target.
            QUALERIO.Services.SeHelp.ShowHelp((int)_mainFrame.Content.GetType().GetProperty("HelpTopicId").GetValue(null, null));
        }

        /// <summary>
        /// Navigates to about and update page or asks if we we want to leave the current one without save.
        /// </summary>
        internal void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            // Info and Update lead to the same page; a confirmed discard clears IsDirty and the
            // tasks but leaves TotalErase as it is.
            if (IsDirty || TasksToExecute.Count != 0)
            {
                var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false,
                    true);
                bool? dialogResult = messageTwoButton.ShowDialog();
                if (dialogResult.HasValue)
                {

                    bool res = (bool)dialogResult;
                    // Choosing no returns, and a dialog without a result leaves the window on the
                    // current page.
                    if (res == true)
                    {
                        IsDirty = false;
                        TasksToExecute.Clear();
                        _mainFrame.Navigate(new UpdateAboutPage());
                    }
                    if (res == false)
                        return;
                }
            }
            else
            {
                _mainFrame.Navigate(new UpdateAboutPage());
            }
        }

        /// <summary>
        /// Navigates to update and about page or asks if we we want to leave the current one without save.
        /// </summary>
        internal void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Same behaviour as InfoButton_Click, including the checks on IsDirty and
            // TasksToExecute.
            if (IsDirty || TasksToExecute.Count != 0)
            {
                var messageTwoButton = new QUALERIO.Controls.CustomMessageWindow(Strings.ApplyChangesWithoutDeletionListQuestion, false,
                    true);
                bool? dialogResult = messageTwoButton.ShowDialog();
                if (dialogResult.HasValue)
                {

                    bool res = (bool)dialogResult;
                    if (res == true)
                    {
                        IsDirty = false;
                        TasksToExecute.Clear();
                        _mainFrame.Navigate(new UpdateAboutPage());
                    }
                    if (res == false)
                        return;
                }
            }
            else
            {
                _mainFrame.Navigate(new UpdateAboutPage());
            }
        }

        /// <summary>
        /// Calls the Stop funktion that is closed in the current content.
        /// </summary>
        public void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            // Start and end are logged around the page's public, parameterless Stop method.
            FunctionCore.ServiceInterface.WriteToLog("AbortButton_Click start");
            _mainFrame.Content.GetType().GetMethod("Stop").Invoke(_mainFrame.Content, new object[] { });
            FunctionCore.ServiceInterface.WriteToLog("AbortButton_Click end");
        }

        /// <summary>
        /// Each key is tested separately, and only F1 works without a page check; F5 and Delete
        /// call page methods by name.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpButton_Click(sender, e);
            }
            if (e.Key == Key.F5)
            {
                // RefreshButton_Click must accept the sender and these key arguments as its two
                // parameters.
                _mainFrame.Content.GetType().GetMethod("RefreshButton_Click").Invoke(_mainFrame.Content, new object[] { sender, e });
            }
            // Modifiers must equal Control exactly, so Ctrl+Shift+A does not select all.
            if ((e.Key == Key.A) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                if (_mainFrame.Content.ToString().Contains("DelFilesPage") || _mainFrame.Content.ToString().Contains("ReportPage"))
                {
                    _mainFrame.Content.GetType().GetMethod("SelectAll").Invoke(_mainFrame.Content, new object[] { });
                }
            }
            // Delete is passed on only on DelFilesPage and ReportPage, which must declare a
            // public, parameterless Delete method.
            if (e.Key == Key.Delete)
            {
                if (_mainFrame.Content.ToString().Contains("DelFilesPage") || _mainFrame.Content.ToString().Contains("ReportPage"))
                {
                    _mainFrame.Content.GetType().GetMethod("Delete").Invoke(_mainFrame.Content, new object[] { });
                }
            }
        }

        #endregion Navigation

        #region MessageChannel

        /// <summary>
        /// The question may arrive on another thread; Dispatcher.Invoke re-enters this handler on
        /// the UI thread and blocks the caller until the dialog closes.
        /// </summary>
        private void QuestionEvent_Occurred(object sender, MessageChannel.QuestionEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => QuestionEvent_Occurred(sender, e));
                return;
            }

            // The dialog is modal, so the raising thread waits until the user answers.
            var mybox = new QUALERIO.Controls.ThreeButtonMessageBox(e.QuestionParameters);
            mybox.ShowDialog();
        }

        #endregion MessageChannel

        /// <summary>
        /// Saves the position on every move; the constructor reads it back at the next start.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The coordinates are cast to int, dropping any fraction; a negative value here means
            // the next start centres the window.
            Settings.Default.LastPostition = new System.Drawing.Point((int)main.Left, (int)main.Top);
            Settings.Default.Save();
        }
    }
}
