/*
 * Start page of the application, laid out as a grid of tile buttons that each lead to one function
 * page. On Loaded it sets each tile's image, resets MainWindow.main.WarningAlreadyShown, clears
 * the frame's back history and disables tiles according to the AmIPE and AmIBlueCon checks. Each
 * click handler logs the navigation, clears the shared TasksToExecute list and navigates the
 * hosting frame to a new page instance; several handlers first wait for App.creatingInstances to
 * turn false. The drive and free-space handlers also gate navigation on Constants.RegistrationData
 * and administrator rights, and may re-check the registration, restart the process or close the
 * main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FunctionCore;
using QUALERIO.Controls;
using QUALERIO.Pages;
using QUALERIO.Function;
using static QUALERIO.Function.MessageChannel;

namespace QUALERIO
{
    public partial class StartPage : Page
    {
        /// <summary> Start </summary>
        public StartPage()
        {
            // The wait cursor covers only InitializeComponent. Setting Arrow rather than null
            // keeps an override active, so the arrow shows over every element until OverrideCursor
            // is changed again.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            InitializeComponent();
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;            
        }

        /// <summary> Laden.... </summary>
        private void start_Loaded(object sender, RoutedEventArgs e)
        {
            // This handler runs on every Loaded event, not just once, so images, history clearing
            // and the disabling below are all reapplied each time the page is shown again.
            Helper.setKachelImage(AnalysisButton, "AnalysisIcon");
            Helper.setKachelImage(DelBrowserDataButton, "DelBrowserDataIcon");
            Helper.setKachelImage(DelWinProgDataButton, "DelWinProgDataIcon");
            Helper.setKachelImage(DelFreeSpaceButton, "DelFreeSpaceIcon");
            Helper.setKachelImage(DelFilesButton, "DelFilesIcon");
            Helper.setKachelImage(DelDrivesButton, "DelDrivesIcon");
            Helper.setKachelImage(SettingsButton, "SettingsIcon");
            Helper.setKachelImage(ReportButton, "ReportIcon");
            Helper.setKachelImage(UpdateAboutButton, "UpdateAboutIcon");
            MainWindow.main.WarningAlreadyShown = false;
            Helper.LoadPageButtons();

            // Emptying the back journal makes this page the frame's root, so Back cannot return to
            // a function page that was left to come here.
            clearHistory();

            // PE ? 
            if (FunctionCore.Helper.AmIPE())
            {
                // When AmIPE is true, every tile except DelDrivesButton is disabled.
                AnalysisButton.IsEnabled = false; // braucht Shell-API
                DelBrowserDataButton.IsEnabled = false;
                DelWinProgDataButton.IsEnabled = false;
                DelFreeSpaceButton.IsEnabled = false; // braucht Shell-API
                DelFilesButton.IsEnabled = false; // braucht Shell-API
                SettingsButton.IsEnabled = false;
                ReportButton.IsEnabled = false;
                UpdateAboutButton.IsEnabled = false;
            }

            if (FunctionCore.Helper.AmIBlueCon())
            {
                // This check is independent of the one above, so when both are true the disabled
                // set is the union of the two lists; nothing in this handler enables a button
                // again.
                DelBrowserDataButton.IsEnabled = false;
                DelWinProgDataButton.IsEnabled = false;
                SettingsButton.IsEnabled = false;
                DelFilesButton.IsEnabled = false; // braucht Shell-API
            }
        }

        /// <summary>
        /// Removes back entries one at a time until CanGoBack is false; with an empty journal the
        /// loop body never runs. It is static and always works on MainWindow.main._mainFrame, not
        /// on whichever frame hosts this page.
        /// </summary>
        public static void clearHistory()
        {
            while (MainWindow.main._mainFrame.NavigationService.CanGoBack)
            {
                MainWindow.main._mainFrame.NavigationService.RemoveBackEntry();
            }
        }

        /// <summary> get / set Hilfethemaid (je nach 'Seite' im Programm)
        /// </summary>
        public static int HelpTopicId
        {
            // The getter always returns 1 and the setter discards its value, so the help topic for
            // this page is fixed whatever a caller assigns.
            get { return 1; }
            set { }
        }

        private void AnalysisButton_Click(object sender, RoutedEventArgs e)
        {

            // The loop that follows spins on the UI thread until App.creatingInstances is false,
            // so input and repainting stall until another thread clears the flag; the wait cursor
            // is shown only for that time.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            while (App.creatingInstances);
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

            // Non-short-circuit | reads all three settings. Navigation happens only if at least
            // one is true; for example, with browser data, temp data and free-space scan all
            // false, the message is shown and the page stays.
            if ((!(QUALERIO.Function.Properties.Settings.Default.AnalyseBrowserData | QUALERIO.Function.Properties.Settings.Default.AnalyseTempWinData | QUALERIO.Function.Properties.Settings.Default.ScanFreeSpace)))
            {
                // Show is non-modal and returns at once, and the return below keeps the user on
                // the start page.
                CustomMessageWindow _message = new CustomMessageWindow(string.Format(QUALERIO.Pages.PageStrings.NothingSelected, QUALERIO.Pages.SettingsStrings.AnalysisSettings));
                _message.Show();
                return;
            }
            ServiceInterface.WriteToLog("Go to Analyze");
            // TasksToExecute is cleared before every navigation so the target page starts with an
            // empty task list.
            TasksToExecute.Clear();

            NavigationService.Navigate(new ScanPage());
        }

        private void DelFilesButton_Click(object sender, RoutedEventArgs e)
        {           
            // Unlike the Analysis, browser, program-data and settings handlers, this one neither
            // waits on App.creatingInstances nor checks settings or registration.
            ServiceInterface.WriteToLog("Go to DelFiles");
            TasksToExecute.Clear();
            NavigationService.Navigate(new DelFilesPage());
        }

        private void DelBrowserDataButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            while (App.creatingInstances);
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

            ServiceInterface.WriteToLog("Go to DelBrowserData");
            TasksToExecute.Clear();

            NavigationService.Navigate(new DelBrowserDataPage());
        }
        private void DelWinProgDataButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            while (App.creatingInstances);
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

            ServiceInterface.WriteToLog("Go to DelWinProgData");
            TasksToExecute.Clear();
            NavigationService.Navigate(new DelWinProgDataPage());
        }

        private void DelDrivesButton_Click(object sender, RoutedEventArgs e)
        {
            // Trial path: the warning is shown modally, and any closing that leaves DialogResult
            // non-null (true or false) triggers a fresh CheckForRegistration whose result replaces
            // Constants.RegistrationData. Navigation follows only if the new data allows
            // continuing and is no longer a trial.
            if (Constants.RegistrationData.pbIsTrial)
            {
                CustomMessageWindow _message = new CustomMessageWindow(PageStrings.NoTrialWarning, true);
                _message.ShowDialog();

                if (_message.DialogResult != null)
                {
                    Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                    if ((Constants.RegistrationData.pbCanContinue) && (!Constants.RegistrationData.pbIsTrial))
                    {
                        ServiceInterface.WriteToLog("Go to DelDrives");
                        TasksToExecute.Clear();
                        NavigationService.Navigate(new DelDrivesPage());                        
                    }
                }
            }
            else
            {
                // Non-trial users without a valid licence are offered a restart; only the middle
                // and right buttons carry text. The chosen result is read from
                // MessageChannel.PressedButtonResult after ShowDialog returns.
                if (!Constants.RegistrationData.pbCanContinue)
                {
                    ThreeButtonMessageBox _message = new ThreeButtonMessageBox(new QuestionParameter
                    {
                        Caption = Strings.ExecutionAbortQuestionCaption,
                        MessageText = PageStrings.NoLicenseWarning,
                        ButtonRightText = PageStrings.NoRestart,
                        ButtonRightResult = PageStrings.NoRestart,
                        ButtonMiddleText = PageStrings.RestartNow,
                        ButtonMiddleResult = PageStrings.RestartNow,
                        ButtonLeftText = "",
                        ButtonLeftResult = "",
                        MessageIcon = EIcon.Question,
                        DefaultDialogResult = PageStrings.NoRestart
                    });
                    _message.ShowDialog();
                    string answer = MessageChannel.PressedButtonResult;
                    if (answer == PageStrings.RestartNow)
                    {
                        // RestartNow starts a new instance from the current executable path before
                        // shutting this application down.
                        System.Diagnostics.Process.Start(System.Environment.ProcessPath);
                        Application.Current.Shutdown();
                        return;
                    }

                    // NoRestart, or any other result such as an empty string, closes the main
                    // window and never reaches the page.
                    if (answer == PageStrings.NoRestart)
                    {
                        MainWindow.main.Close();
                        return;
                    }
                    MainWindow.main.Close();
                    return;
                }

                // The administrator check comes after the licence check, so a licensed
                // non-administrator sees this message and stays on the start page.
                if (!FunctionCore.Helper.UserIsAdministrator)
                {
                    CustomMessageWindow _message = new CustomMessageWindow(string.Format(QUALERIO.Pages.PageStrings.NoAdminWarning,MainWindow.ProductName));
                    _message.Show();
                    return;
                }

                ServiceInterface.WriteToLog("Go to DelDrives");
                TasksToExecute.Clear();

                // TotalErase is set to false and saved to the persisted settings before
                // DelDrivesPage is created, so that page always starts with this option off.
                QUALERIO.Function.Properties.Settings.Default.TotalErase = false;
                QUALERIO.Function.Properties.Settings.Default.Save();

                NavigationService.Navigate(new DelDrivesPage());
            }
        }

        private void DelFreeSpaceButton_Click(object sender, RoutedEventArgs e)
        {
            // The page opens when EraseFreeSpace is on and the user is an administrator, or
            // otherwise when EraseClusterTips or EraseMFT is on. For example, EraseFreeSpace on
            // without admin rights and both other options off shows the message; a
            // non-administrator with EraseMFT on passes here but is stopped by the later admin
            // check on the non-trial path.
            if (!(QUALERIO.Function.Properties.Settings.Default.EraseFreeSpace & FunctionCore.Helper.UserIsAdministrator))
            {
                if (!(QUALERIO.Function.Properties.Settings.Default.EraseClusterTips | QUALERIO.Function.Properties.Settings.Default.EraseMFT))
                {
                    CustomMessageWindow _message = new CustomMessageWindow(string.Format(QUALERIO.Pages.PageStrings.NothingSelected, QUALERIO.Pages.SettingsStrings.Pro));
                    _message.Show();
                    return;
                }
            }

            // Same trial gating as in DelDrivesButton_Click: a re-check of the registration after
            // the dialog, and navigation only once the data is non-trial and allowed to continue.
            if (Constants.RegistrationData.pbIsTrial)
            {
                CustomMessageWindow _message = new CustomMessageWindow(PageStrings.NoTrialWarning, true);
                _message.ShowDialog();

                if (_message.DialogResult != null)
                {
                    Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                    if ((Constants.RegistrationData.pbCanContinue) && (!Constants.RegistrationData.pbIsTrial))
                    {
                        ServiceInterface.WriteToLog("Go to DelFreeSpace");
                        TasksToExecute.Clear();

                        NavigationService.Navigate(new DelFreeSpacePage());
                    }
                }
            }
            else
            {
                if (!Constants.RegistrationData.pbCanContinue)
                {
                    ThreeButtonMessageBox _message = new ThreeButtonMessageBox(new QuestionParameter
                    {
                        Caption = Strings.ExecutionAbortQuestionCaption,
                        MessageText = PageStrings.NoLicenseWarning,
                        ButtonRightText = PageStrings.NoRestart,
                        ButtonRightResult = PageStrings.NoRestart,
                        ButtonMiddleText = PageStrings.RestartNow,
                        ButtonMiddleResult = PageStrings.RestartNow,
                        ButtonLeftText = "",
                        ButtonLeftResult = "",
                        MessageIcon = EIcon.Question,
                        DefaultDialogResult = PageStrings.NoRestart
                    });
                    _message.ShowDialog();
                    // The answer handling matches DelDrivesButton_Click: RestartNow relaunches,
                    // and every other result closes the main window.
                    string answer = MessageChannel.PressedButtonResult;
                    if (answer == PageStrings.RestartNow)
                    {
                        System.Diagnostics.Process.Start(System.Environment.ProcessPath);
                        Application.Current.Shutdown();
                        return;
                    }

                    if (answer == PageStrings.NoRestart)
                    {
                        MainWindow.main.Close();
                        return;
                    }
                    MainWindow.main.Close();
                    return;
                }


                // Runs only for licensed non-trial users; a non-administrator gets the message and
                // stays.
                if (!FunctionCore.Helper.UserIsAdministrator)
                {
                    CustomMessageWindow _message = new CustomMessageWindow(string.Format(QUALERIO.Pages.PageStrings.NoAdminWarning,MainWindow.ProductName));
                    _message.Show();
                    return;
                }

                ServiceInterface.WriteToLog("Go to DelFreeSpace");
                TasksToExecute.Clear();

                NavigationService.Navigate(new DelFreeSpacePage());
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Same wait as in the other handlers: the settings page is created only after
            // App.creatingInstances turns false.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            while (App.creatingInstances);
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

            ServiceInterface.WriteToLog("Go to Settings");
            TasksToExecute.Clear();

            NavigationService.Navigate(new SettingsPage());
        }

        private void ReportButton_Click(object sender, RoutedEventArgs e)
        {            
            // No wait and no registration check before opening the report page.
            ServiceInterface.WriteToLog("Go to Report");
            TasksToExecute.Clear();

            NavigationService.Navigate(new ReportPage());
        }

        private void UpdateAboutButton_Click(object sender, RoutedEventArgs e)
        {           
            // No wait and no registration check before opening the update and about page.
            ServiceInterface.WriteToLog("Go to Update");
            TasksToExecute.Clear();

            NavigationService.Navigate(new UpdateAboutPage());
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the tile handlers, this handler is public and does not log or clear
            // TasksToExecute; it only calls Refresh on this page.
            this.Refresh();
        }
    }
}
