/*
 * Shows the product's license status, its version and whether an update or upgrade is available,
 * and offers buttons to register, show product info, run an update and open links. On load, the
 * header is set up and the registration state is read from Constants.RegistrationData. An
 * unlicensed copy gets a modal prompt that either restarts the executable or closes the main
 * window. The version is then shown, and a BackgroundWorker checks for updates. That check stores
 * its results in static fields, which setTB reads once the worker completes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.Controls;
using static QUALERIO.Function.MessageChannel;
using QUALERIO.Pages;
using QUALERIO.Properties;
using QUALERIO.Services;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Navigation;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for UpdateAboutPage.xaml
    /// </summary>
    public partial class UpdateAboutPage : Page
    {
        /// <summary>
        /// These flags are written by StartMELREVOThread on a worker thread and read by setTB after
        /// completion. Because they are static, every instance of the page shares them.
        /// </summary>
        public static bool updateAvailable;
        public static bool upgradeAvailable;
        /// <summary>
        /// When this is false, setTB shows only the error dialog and ignores the other two flags.
        /// </summary>
        public static bool success;
        /// <summary>
        /// Reading this always gives 13, and assignments are discarded.
        /// </summary>
        public static int HelpTopicId
        {
            get { return 13; }
            set { }
        }

        public UpdateAboutPage()
        {
            // The wait cursor stays until Page_Loaded sets Arrow again, after the registration
            // check and the version display.
            Mouse.OverrideCursor = Cursors.Wait;
            this.InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // An ArgumentOutOfRangeException from the header helpers is swallowed so the page
            // still fills its registration and version fields. Any other exception propagates.
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.Update_Info);
                Helper.LoadPageButtons();

            }
            catch (ArgumentOutOfRangeException)
            {
            }



            // A trial takes precedence over pbCanContinue, and the license prompt appears only
            // when neither is set.
            if (Constants.RegistrationData.pbIsTrial)
            {
                RegisterNowButton.Visibility = Visibility.Visible;
                // For example, with 12 days left the text is TrialVersion + "12" + " " + DaysLeft.
                RegisteredTB.Text = PageStrings.TrialVersion + Constants.RegistrationData.lbTrialDaysLeft.ToString() + " " + PageStrings.DaysLeft;
            }
            else if (Constants.RegistrationData.pbCanContinue)
            {
                ShowInfoButton.Visibility = Visibility.Visible;
                RegisteredTB.Text = string.Format(PageStrings.Registered, MainWindow.ProductName);
            }
            else
            {
                string buttonPressed;

                // The left button gets empty text and an empty result, and closing the dialog
                // without a choice yields NoRestart.
                QuestionParameter param = new QuestionParameter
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
                    DefaultDialogResult = PageStrings.NoRestart,
                };
                ThreeButtonMessageBox msg = new ThreeButtonMessageBox(param);
                msg.ShowDialog();
                // The choice is read from the shared MessageChannel after the modal dialog
                // returns, not from the dialog object.
                buttonPressed = QUALERIO.Function.MessageChannel.PressedButtonResult;
                if (buttonPressed == PageStrings.RestartNow)
                {
                    //OK and Restart button pressed
                    System.Diagnostics.Process.Start(Environment.ProcessPath);
                    // A new instance of the current executable is started before this one shuts
                    // down. Any answer other than RestartNow closes the main window instead.
                    Application.Current.Shutdown();
                }
                else if (buttonPressed == PageStrings.NoRestart)
                {
                    //Restart Later Button pressed
                    MainWindow.main.Close();
                }
                else
                    MainWindow.main.Close();
                
                }

            System.Version ver = new Version(Constants.AssemblyFileVersion);
            this.CurrentVersionTB.Text = "Version " + ver.ToString();

            Helper.FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;

            // A new worker is created on each load, so IsBusy is false at this point.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += StartMELREVOThread;
            if (!worker.IsBusy)
            worker.RunWorkerAsync();
            // A worker created on the UI thread raises its completion event back on that thread,
            // which lets setTB touch the page's controls directly.
            worker.RunWorkerCompleted += MELREVOThreadCompleted;
           

        }


        /// <summary>
        /// This runs on a thread-pool thread. It passes 1 and true, unlike the button handler, and
        /// stores its outcome in the static fields for setTB.
        /// </summary>
        public static void StartMELREVOThread(object sender, DoWorkEventArgs e)
        {
            ServiceInterface.WriteToLog("starte Prüfung nach Updates in Backgroundworker");
            success = ManagedMethods.CheckForUpdates(1, true, out updateAvailable, out upgradeAvailable);
            ServiceInterface.WriteToLog(String.Format("Prüfung nach Updates ergab {0} für updateAvilable und {1} für upgradeAvailable", updateAvailable, upgradeAvailable));
        }

        public void MELREVOThreadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ServiceInterface.WriteToLog("beende Prüfung nach Updates in Backgroundworker");
            // setTB relies on the static fields already holding this run's results.
            setTB();
        }

        /// <summary>
        /// If the check failed, an error dialog appears. If an update exists, UpdateAvailable is
        /// shown with the button visible. If there is neither an update nor an upgrade, the button
        /// is hidden. If only an upgrade exists, the button's caption becomes DoUpgrade. An update
        /// wins when both flags are true.
        /// </summary>
        public void setTB()
        {

            if (success == false)
            {

                ErrorForm ef = new ErrorForm(Strings.UpdateFailed);
                ef.ShowDialog();

            }
            else
            {
                if (success && updateAvailable)
                {

                    UpdatesAvailableTB.Text = PageStrings.UpdateAvailable;
                    CheckForUpdatesButton.Visibility = Visibility.Visible;
                    CheckForUpdatesButton.Refresh();
                    UpdatesAvailableTB.Refresh();

                }
                else if (success && updateAvailable == false && upgradeAvailable == false)
                {
                    // SetCurrentValue changes the text without replacing any binding or style
                    // value set on the property.
                    UpdatesAvailableTB.SetCurrentValue(TextBlock.TextProperty, PageStrings.NoUpdateAvailable);
                    CheckForUpdatesButton.Visibility = Visibility.Hidden;
                    CheckForUpdatesButton.Refresh();
                    UpdatesAvailableTB.Refresh();
                }
                else
                {
                    if (success && upgradeAvailable)
                    {
                        UpdatesAvailableTB.Text = PageStrings.NoUpdateAvailableButUpgrade;
                        // The new caption persists on the button for later calls on this page
                        // instance.
                        CheckForUpdatesButton.Content = PageStrings.DoUpgrade;
                        CheckForUpdatesButton.Visibility = Visibility.Visible;
                        CheckForUpdatesButton.Refresh();
                        UpdatesAvailableTB.Refresh();

                    }
                }
            }
        }

        private void RegisterNow_Click(object sender, RoutedEventArgs e)
        {
            ServiceInterface.WriteToLog("starte regwizard da registernow clicked");
            // CheckRegistration refreshes Constants.RegistrationData. The same three-way decision
            // as on load follows, except that RegisterNowButton is also hidden once the copy
            // counts as registered.
            ProgramInitAndShutdown.CheckRegistration();
            if (Constants.RegistrationData.pbIsTrial)
            {
                RegisterNowButton.Visibility = Visibility.Visible;
                RegisteredTB.Text = PageStrings.TrialVersion + Constants.RegistrationData.lbTrialDaysLeft.ToString() + " " + PageStrings.DaysLeft;
            }
            else if (Constants.RegistrationData.pbCanContinue)
            {
                ShowInfoButton.Visibility = Visibility.Visible;
                RegisterNowButton.Visibility = Visibility.Hidden;
                RegisteredTB.Text = string.Format(PageStrings.Registered, MainWindow.ProductName);
            }
            else
            {
                string buttonPressed;

                QuestionParameter param = new QuestionParameter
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
                    DefaultDialogResult = PageStrings.NoRestart,
                };
                ThreeButtonMessageBox msg = new ThreeButtonMessageBox(param);
                msg.ShowDialog();
                buttonPressed = QUALERIO.Function.MessageChannel.PressedButtonResult;
                if (buttonPressed == PageStrings.RestartNow)
                {
                    //OK and Restart button pressed
                    System.Diagnostics.Process.Start(Environment.ProcessPath);
                    Application.Current.Shutdown();
                }
                else if (buttonPressed == PageStrings.NoRestart)
                {
                    //Restart Later Button pressed
                    MainWindow.main.Close();
                }
                else
                    MainWindow.main.Close();
            }
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        private void ShowInfoButton_Click(object sender, RoutedEventArgs e)
        {
            ServiceInterface.WriteToLog("showabout");
            try
            {
                // The executable is expected next to the running assembly. For a product named X,
                // the arguments become "/ABOUT X".
                var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), QUALERIO.Properties.Resources.OOSEAExecutableName);
                var args = @"/ABOUT " + MainWindow.ProductName;

                System.Diagnostics.Process proc = new Process
                {

                    StartInfo = { FileName = path, UseShellExecute = true, Arguments = args }
                };
     
                proc.Start();
                // The UI thread blocks until the external process exits. Exit code 1 is logged as
                // aborted and any other code as success.
                proc.WaitForExit();
                if (proc.ExitCode == 1)
                {
                    ServiceInterface.WriteToLog("About was aborted.");
                    return;
                }
                else
                {
                    ServiceInterface.WriteToLog("About ends successfully.");
                }
            }
            catch (Exception exc)
            {
                // Any failure to start or wait on the process, including a declined elevation
                // prompt, is only logged and the page stays as it is.
                ServiceInterface.WriteToLog("User try to start with UAC and no Administration rights.");
                FunctionCore.Helper.LogException(exc);
            }
        }

        private void CheckForUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            ServiceInterface.WriteToLog("starte MELREVO");

            // These locals shadow the static fields, so this interactive run changes neither the
            // stored results nor the displayed status. Only a failure is reported.
            bool updateAvailable;
            bool upgradeAvailable;

            if (!ManagedMethods.CheckForUpdates(0, false, out updateAvailable, out upgradeAvailable))
            {
                ErrorForm ef = new ErrorForm(Strings.UpdateFailed);
                ef.ShowDialog();

            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The shell opens the link in the default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            // Marking the event handled stops the navigation from being routed further after the
            // browser has been launched.
            e.Handled = true;
        }

        
        private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
        {
            // The override applies to the whole application until MouseLeave replaces it.
            Mouse.OverrideCursor = Cursors.Hand;
            
        }
        
        private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving resets the cursor to Arrow rather than to whatever it was before entering.
            Mouse.OverrideCursor = Cursors.Arrow;
            
        }
    }
}
