/*
 * Binds a settings page to the stored application settings. Page_Loaded copies each persisted
 * value into its checkbox or combo box, and the Checked, Unchecked and SelectionChanged handlers
 * write each user change straight back, most of them calling Save at once. Three erase options
 * (free space, cluster tips, MFT) together decide whether the scan-free-space checkbox is enabled
 * and which hint and warning appear, and every handler for those four boxes recomputes that state
 * from the three boxes. The logging checkbox is guarded by LoggingChangedFromUser, so only user
 * clicks lead to a confirmation dialog, a blocking restart helper process and reconfiguration of
 * the service logs. The wait cursor set in the constructor stays until Page_Loaded finishes, and
 * two buttons switch between a standard view and a pro view by swapping panel visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FunctionCore;
using QUALERIO.Function;
using static FunctionCore.Constants;
using static FunctionCore.NativeMethods;
using QUALERIO.Function.Properties;
using QUALERIO.NavigationAction;
using QUALERIO.Pages;
using Settings = QUALERIO.Function.Properties.Settings;

namespace QUALERIO
{
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// Help topic identifier exposed as a static property; reads always return 8 and
        /// assignments are discarded, so setting it has no effect.
        /// </summary>
        public static int HelpTopicId
        {
            get { return 8; }
            set { }
        }

        /// <summary>
        /// Guard flag for the logging checkbox, where true means a Checked or Unchecked event came
        /// from the user. It is false by default until Page_Loaded raises it, and the code lowers
        /// it around every programmatic IsChecked assignment so the logging handlers skip their
        /// dialog and restart.
        /// </summary>
        public bool LoggingChangedFromUser { get; private set; }

        public SettingsPage()
        {
            // The cursor override is application-wide and is only turned back to an arrow at the
            // end of Page_Loaded, so it covers both component initialization and the whole loading
            // pass.
            Mouse.OverrideCursor = Cursors.Wait;
            // Creates the named controls from the XAML; every handler and Page_Loaded below reads
            // and writes those controls directly.
            InitializeComponent();
        }

        /// <summary>
        /// fills the method list with the available erase methods
        /// </summary>

        private void InitMethodList()
        {
            // Adds six entries in this fixed order, which is also the order the combo box lists
            // them. Each TMethod is built from one enum value, and Page_Loaded later selects the
            // entry whose Method equals SettingsClass.StdMethod.
            var methode = ESafeEraseMethode.Dod522022M;
            SetStandardMethod.Items.Add(new TMethod(methode));
            methode = ESafeEraseMethode.Gutmann;
            SetStandardMethod.Items.Add(new TMethod(methode));
            methode = ESafeEraseMethode.SchneierRandomPattern;
            SetStandardMethod.Items.Add(new TMethod(methode));
            methode = ESafeEraseMethode.MediumSecRandomPattern;
            SetStandardMethod.Items.Add(new TMethod(methode));
            methode = ESafeEraseMethode.HighSecRandomPattern;
            SetStandardMethod.Items.Add(new TMethod(methode));
            methode = ESafeEraseMethode.StandardRandomPattern;
            SetStandardMethod.Items.Add(new TMethod(methode));
        }

        /// <summary>
        /// loads the stored settings into the controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an ArgumentOutOfRangeException from these three Helper calls is swallowed, so
            // the settings below still load if one of them throws it; any other exception type
            // leaves Page_Loaded early, before the cursor is restored.
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(Pages.PageStrings.Settings);
                Helper.LoadPageButtons();
            }
            catch (ArgumentOutOfRangeException)
            { }

            // Each checkbox mirrors one Settings.Default property, and the handlers below write to
            // the same properties. Some pairs differ in name: Max1000Files is backed by
            // Max10000Files, DelBrowserdata by AnalyseBrowserData and DelTempWinData by
            // AnalyseTempWinData.
            AutoUpdate.IsChecked = Settings.Default.StartLiveUpdateOnStart;
            TrayMinimize.IsChecked = Settings.Default.MinimizedToTray;
            AutoClose.IsChecked = Settings.Default.AutomaticClose;
            AutoSave.IsChecked = Settings.Default.AutomaticSaveReports;
            Anonymize.IsChecked = Settings.Default.AnonymizeReports;
            Sign.IsChecked = Settings.Default.ShowLocationAndSignatureOnReports; ;
            Max1000Files.IsChecked = Settings.Default.Max10000Files; ;
            DelBrowserdata.IsChecked = Settings.Default.AnalyseBrowserData; ;
            DelTempWinData.IsChecked = Settings.Default.AnalyseTempWinData; ;
            // The flag is lowered while IsChecked is assigned because that assignment raises
            // Checked or Unchecked. Without it, Logging_Checked or Logging_Unchecked would show
            // the confirmation dialog and start a restart during loading.
            LoggingChangedFromUser = false;
            // The logging state comes from SettingsClass.LogGui, not from Settings.Default like
            // the boxes above.
            Logging.IsChecked = SettingsClass.LogGui;
            LoggingChangedFromUser = true;

            // Runs before the free-space section; it loads the three browser checkboxes and
            // disables each one whose program is not found among the engine's child tasks.
            PrepareBrowserToDelete();

            //Ausgrauen wenn keine 
            DelFreeSpace.IsChecked = Settings.Default.EraseFreeSpace;
            // The three erase options are loaded first because the branch below reads these
            // checkbox states, not the stored settings, to decide the scan box.
            DelClusterTips.IsChecked = Settings.Default.EraseClusterTips;
            DelMFT.IsChecked = Settings.Default.EraseMFT;

            // Three cases decide the scan-free-space box. With none of the three checked, scan is
            // forced off and disabled with the all-disabled hint and the warning shown. With all
            // three checked, the stored scan value is restored, the box is enabled and the warning
            // collapsed. Any mix restores and enables the box but keeps the warning visible.
            // Example: MFT checked, cluster tips unchecked and free space checked go to the mixed
            // case. IsChecked is a nullable bool, so an indeterminate box matches neither == false
            // nor == true and also lands in the mixed case.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    // The full and mixed cases restore the same saved scan value and hint; only
                    // the warning visibility differs between them.
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }

            // Non-administrators get the scan box disabled and the administrator hint after the
            // case above is applied. This overrides IsEnabled and the hint text but leaves
            // IsChecked and the warning visibility as that case set them.
            if (FunctionCore.Helper.UserIsAdministrator == false)
            {
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAdmin;
            }

            // The method list is filled here, after the checkboxes, so the selection loop below
            // has entries to match.
            InitMethodList();
            foreach (TMethod method in SetStandardMethod.Items)
            {
                // When several entries match, the last one wins; if none matches the stored
                // method, the combo box is left with no selection.
                if (method.Method == SettingsClass.StdMethod)
                {
                    SetStandardMethod.SelectedItem = method;
                }
            }

            // The unlock choice is stored by the Name of the ComboBoxItem, not by its display
            // text. The localized Content can therefore change while CbLockVolume keeps holding
            // one of the three names.
            SetUnlockDrive.ItemsSource =
                new List<ComboBoxItem>
                {
                    new ComboBoxItem() {Content = SettingsStrings.Ask, Name = "AlwaysAsk"},
                    new ComboBoxItem() {Content = SettingsStrings.Ignore, Name = "AlwaysIgnore"},
                    new ComboBoxItem() {Content = SettingsStrings.Unlock, Name = "AlwaysUnlock"}
                };

            foreach (ComboBoxItem comboBoxItem in SetUnlockDrive.Items)
            {
                // Compares the stored CbLockVolume string with each item's Name; a stored value
                // that matches none of the three names leaves the combo box unselected.
                if (comboBoxItem.Name == Settings.Default.CbLockVolume)
                {
                    SetUnlockDrive.SelectedItem = comboBoxItem;
                }
            }

            // Same Refresh call the refresh button uses, run once after all controls are filled.
            this.Refresh();

            // Cursors.Arrow is assigned rather than null, so the application-wide override stays
            // active with an arrow shape after loading.
            Helper.FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

      

        /// <summary>
        /// Preparing the checkboxes for the  browsers and  disables them if they are not present
        /// </summary>
        private void PrepareBrowserToDelete()
        {
            //get installed engine programs
            bool chrome = false;
            bool firefox = false;
            bool edge = false;
            // Stored values are applied before the installed check. A browser that is not found
            // keeps its stored IsChecked state but is disabled below, so the user cannot change
            // it.
            DelEdge.IsChecked = Settings.Default.DelEdge;
            DelChrome.IsChecked = Settings.Default.DelChrome;
            DelFirefox.IsChecked = Settings.Default.DelFirefox;

            // Walks every child task of the engine task. A flag turns true when an installed
            // child's ProgramName text contains the matching substring. The match is the ordinal,
            // case-sensitive string Contains, so a name with different casing does not count.
            foreach (var child in DeleteInternetFiles.Instance.EngineTask.ChildTasks)
            {
                if ((child.ProgramIsInstalled) && (child.ProgramName.ToString().Contains("Chrome")) && (chrome == false))
                {
                    chrome = true;
                }

                if ((child.ProgramIsInstalled) && (child.ProgramName.ToString().Contains("Firefox")) && (firefox == false))
                {
                    firefox = true;
                }

                // The third flag accepts either of two substrings, so finding one installed
                // program of either name enables that single checkbox.
                if ((child.ProgramIsInstalled) && (child.ProgramName.ToString().Contains("Internet Explorer") || child.ProgramName.ToString().Contains("Edge")))
                {
                    if (edge == false)
                    {
                        edge = true;
                    }
                }
            }

            //not installed, no chrome
            if (!chrome)
            {
                chrome = true;
                // Content is an object, so + concatenates its text with a space and the
                // not-installed text; e.g. a label "X" becomes "X " followed by that text. The box
                // is then disabled, which keeps the IsChecked value loaded above.
                DelChrome.Content = DelChrome.Content + " " + PageStrings.NotInstalled;
                DelChrome.IsEnabled = false;
            }

            //not installed, no firefox
            if (!firefox)
            {
                firefox = true;
                // Same labelling and disabling as above for the second browser flag.
                DelFirefox.Content = DelFirefox.Content + " " + PageStrings.NotInstalled;
                DelFirefox.IsEnabled = false;
            }

            //not installed, no edge
            if (!edge)
            {
                edge = true;
                // Same labelling and disabling for the third flag, which is reached only when
                // neither of its two substrings matched an installed child.
                DelEdge.Content = DelEdge.Content + " " + PageStrings.NotInstalled; ;
                DelEdge.IsEnabled = false;
            }
        }

        /// <summary>
        /// redraws the page (to adapt to font changes)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Public handler; Page_Loaded makes the same Refresh call at its end.
            this.Refresh();
        }

        /// <summary>  
        /// save also checkboxstate for autostart routine for the Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void AutoUpdate_Checked(object sender, RoutedEventArgs e)
        {
            // Each simple checkbox handler writes one Settings.Default flag and calls Save at
            // once, so every toggle is persisted on its own. This page has no separate apply step.
            Settings.Default.StartLiveUpdateOnStart = true;
            Settings.Default.Save();
        }

        /// <summary>  
        ///  save also checkboxstate for minimized to tray for the Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void TrayMinimize_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked handlers come in pairs that write true and false to the same
            // property. Renaming a property means changing both handlers and the matching line in
            // Page_Loaded.
            Settings.Default.MinimizedToTray = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// remove checkboxstate for autostart routine for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            // Writes false to the same property AutoUpdate_Checked sets, which Page_Loaded reads
            // into AutoUpdate on the next load.
            Settings.Default.StartLiveUpdateOnStart = false;
            Settings.Default.Save();
        }

        /// <summary>
        /// remove checkboxstate for minimized to tray for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrayMinimize_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.MinimizedToTray = false;
            Settings.Default.Save();
        }


        /// <summary>
        /// save also checkboxstate for colse the form after erasing  for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoClose_Checked(object sender, RoutedEventArgs e)
        {
            // AutomaticClose is read back into AutoClose by Page_Loaded; nothing else on this page
            // uses it.
            Settings.Default.AutomaticClose = true;
            Settings.Default.Save();
        }
        /// <summary>
        ///  remove checkboxstate for close the form after erasing for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoClose_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AutomaticClose = false;
            Settings.Default.Save();
        }

        /// <summary>
        /// save also checkboxstate for save reports after erasing for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSave_Checked(object sender, RoutedEventArgs e)
        {
            // The report flags AutomaticSaveReports, AnonymizeReports and
            // ShowLocationAndSignatureOnReports are only stored here; this page reads them back
            // only in Page_Loaded.
            Settings.Default.AutomaticSaveReports = true;
            Settings.Default.Save();
        }
        /// <summary>
        /// save also checkboxstate anonymizing file paths in the reports
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Anonymize_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AnonymizeReports = true;
            Settings.Default.Save();
        }
        /// <summary>
        ///  remove checkboxstate for save reports after erasing for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSave_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AutomaticSaveReports = false;
            Settings.Default.Save();
        }
        /// <summary>
        /// remove checkboxstate anonymizing file paths in the reports
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Anonymize_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AnonymizeReports = false;
            Settings.Default.Save();
        }
        /// <summary>
        /// save also checkboxstate add location and signature on reports for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sign_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.ShowLocationAndSignatureOnReports = true;
            Settings.Default.Save();
        }


        /// <summary>
        /// save also checkboxstate max 10000 files for file list for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Max1000Files_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox named Max1000Files writes the Max10000Files setting, the same property
            // Page_Loaded reads into it.
            Settings.Default.Max10000Files = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// remove checkboxstate max 10000 files for file list for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Max1000Files_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.Max10000Files = false;
            Settings.Default.Save();
        }

        /// <summary>
        /// remove checkboxstate add location and signature on reports for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sign_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.ShowLocationAndSignatureOnReports = false;
            Settings.Default.Save();
        }
        /// <summary>
        /// save also checkboxstate for delete browserdata for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelBrowserdata_Checked(object sender, RoutedEventArgs e)
        {
            // The DelBrowserdata box writes AnalyseBrowserData; the checkbox and setting names
            // differ but must stay paired here and in Page_Loaded.
            Settings.Default.AnalyseBrowserData = true;
            Settings.Default.Save();
        }

        /// <summary>
        /// remove checkboxstate for delete Browserdata for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelBrowserdata_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AnalyseBrowserData = false;
            Settings.Default.Save();
        }
        /// <summary>
        /// save also checkboxstate for delete DelTempWinData for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelTempWinData_Checked(object sender, RoutedEventArgs e)
        {
            // DelTempWinData writes AnalyseTempWinData in the same paired way.
            Settings.Default.AnalyseTempWinData = true;
            Settings.Default.Save();
        }
        /// <summary>
        /// remove checkboxstate for delete DelTempWinData for the
        /// Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelTempWinData_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.AnalyseTempWinData = false;
            Settings.Default.Save();
        }

        /// <summary>  
        /// save also checkboxstate for delete scanfreespace for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void ScanFreeSpace_Checked(object sender, RoutedEventArgs e)
        {
            // The stored value is set to true and saved before the state is recomputed. In the
            // partial and full cases, reassigning IsChecked from Settings.Default.ScanFreeSpace
            // therefore keeps the box checked, while in the none-checked case the box is cleared
            // and disabled right after the user ticked it.
            Settings.Default.ScanFreeSpace = true;
            Settings.Default.Save();

            // Same three-case rule as in Page_Loaded, recomputed from the three erase checkboxes;
            // no administrator check follows here, so the box ends enabled in the partial and full
            // cases.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>  
        /// remove checkboxstate for delete scanfreespace for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void ScanFreeSpace_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stores false first. The recompute below then either clears the box directly or reads
            // that false back, so in every case the box ends unchecked.
            Settings.Default.ScanFreeSpace = false;
            Settings.Default.Save();

            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>  
        /// save also checkboxstate for delete chromeinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelChrome_Checked(object sender, RoutedEventArgs e)
        {
            // Browser flags are stored only in Settings.Default; unlike the erase options, no
            // wiping-task parameter changes here.
            Settings.Default.DelChrome = true;
            Settings.Default.Save();
        }

        /// <summary>  
        /// remove checkboxstate for delete chromeinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelChrome_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.DelChrome = false;
            Settings.Default.Save();
        }

        /// <summary>  
        /// save also checkboxstate for delete firefoxinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelFirefox_Checked(object sender, RoutedEventArgs e)
        {
            // Same single-flag save as the other browser handlers, backed by DelFirefox.
            Settings.Default.DelFirefox = true;
            Settings.Default.Save();
        }

        /// <summary>  
        /// remove checkboxstate for delete firefoxinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelFirefox_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.DelFirefox = false;
            Settings.Default.Save();
        }

        /// <summary>  
        /// save also checkboxstate for delete edgeinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelEdge_Checked(object sender, RoutedEventArgs e)
        {
            // DelEdge backs the checkbox that PrepareBrowserToDelete enables when either of its
            // two program-name substrings is found.
            Settings.Default.DelEdge = true;
            Settings.Default.Save();
        }

        /// <summary>  
        /// remove checkboxstate for delete edgeinternetdata for the  
        ///  Settings  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void DelEdge_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears the same DelEdge flag; Page_Loaded reads it into DelEdge before checking
            // installed programs.
            Settings.Default.DelEdge = false;
            Settings.Default.Save();
        }

        /// <summary>  
        /// save selected method  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void SetStandardMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Save the new value directly and overwrite existing
            SettingsClass.StdMethod = ((TMethod)SetStandardMethod.SelectedItem).Method;
        }

        /// <summary>
        /// Set state of logging 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Logging_Checked(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            // False or null leaves through the else branch. In that case LogGui keeps its old
            // value, and the checkbox is set back to it.
            const bool OOAOk = true;

            // Only a user click runs the dialog and restart. Programmatic changes from Page_Loaded
            // and from the decline branch below arrive with the flag false, and the handler then
            // does nothing.
            if (LoggingChangedFromUser)
            {
                var frm = new Controls.CustomMessageWindow(Strings.ActivateLogging_Message, false, true, false);

                if (frm.ShowDialog() == OOAOk)
                {
                    //change needs restart of OOA
                    MainWindow.main.IsEnabled = false;
                    // The restart helper is looked up in the directory of the executing assembly,
                    // under the file name held in the resources. It receives /RESTART followed by
                    // MainWindow.ProductName as its argument string.
                    var executablePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), Properties.Resources.OOSEAExecutableName);
                    var args = $"/RESTART {MainWindow.ProductName}";
                    // UseShellExecute true starts the helper through the operating-system shell
                    // rather than directly as a process image.
                    var systemProcess = new System.Diagnostics.Process { StartInfo = { FileName = executablePath, UseShellExecute = true, Arguments = args } };
                    systemProcess.Start();
                    // WaitForExit blocks the UI thread until the helper exits; the main window
                    // stays disabled during that time and is re-enabled only afterwards.
                    systemProcess.WaitForExit();
                    MainWindow.main.IsEnabled = true;
                }
                else
                {
                    // Decline path: with the flag lowered, restoring IsChecked from LogGui raises
                    // Unchecked, which this guard ignores. Example: LogGui false, the user ticks
                    // the box and the dialog does not return true, so the box is reset to
                    // unchecked, LogGui stays false and the return skips the log setup below.
                    LoggingChangedFromUser = false;
                    Logging.IsChecked = SettingsClass.LogGui;
                    LoggingChangedFromUser = true;
                    return;
                }

                // LogGui is set only after the helper process has exited, and the log setup below
                // then runs in this process too.
                SettingsClass.LogGui = true;
                var assembly = Environment.ProcessPath;
                string applicationName = "";
                
                    // The application name comes from the executable path, upper-cased so the
                    // suffix test ignores case. The checks run in sequence, later matches
                    // overwrite earlier ones, and a path matching none of the suffixes passes an
                    // empty name to SetLogging.
                    if (assembly.ToUpper().EndsWith("QUALERIO.EXE"))
                    {
                        applicationName = "QUALERIO";
                    }

                    if (assembly.ToUpper().EndsWith("OOFE.EXE"))
                    {
                        applicationName = "OOFE";
                    }

                    if (assembly.ToUpper().EndsWith("QUALERIO.EXE"))
                    {
                        applicationName = "QUALERIO";
                    }

                    if (assembly.ToUpper().EndsWith("ELVOLIX.EXE"))
                    {
                        applicationName = "ELVOLIX";
                    }

                    if (assembly.ToUpper().EndsWith("OOBP.EXE"))
                    {
                        applicationName = "OOBP";
                    }

                    // SetLogging receives the new LogGui value, the log directory and the derived
                    // name, and the two log initializations are called after it, in this order.
                    ServiceInterface.SetLogging(SettingsClass.LogGui, SettingsClass.LogDirectory, applicationName);
                    ServiceInterface.InitDiskImageBaseLog();
                    ServiceInterface.InitQUALERIOEngineLog();
                
            }
        }
        /// <summary>
        /// disable state of logging 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Logging_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of Logging_Checked with the same dialog text, helper launch and name
            // derivation, ending with LogGui set to false.
            const bool OOAOk = true;

            // Changes arriving with the flag lowered, from Page_Loaded or a declined dialog, skip
            // everything below.
            if (LoggingChangedFromUser)
            {
                var frm = new Controls.CustomMessageWindow(Strings.ActivateLogging_Message, false, true, false);
                if (frm.ShowDialog() == OOAOk)
                {
                    //change needs restart of OOA
                    MainWindow.main.IsEnabled = false;
                    // Same helper path and /RESTART argument as in Logging_Checked.
                    var executablePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), Properties.Resources.OOSEAExecutableName);
                    var args = $"/RESTART {MainWindow.ProductName}";
                    var systemProcess = new System.Diagnostics.Process { StartInfo = { FileName = executablePath, UseShellExecute = true, Arguments = args } };
                    systemProcess.Start();
                    // The UI thread blocks here while the main window is disabled, exactly as when
                    // logging is switched on.
                    systemProcess.WaitForExit();
                    MainWindow.main.IsEnabled = true;
                }
                else
                {
                    // Declining resets the box to LogGui with the flag lowered. Example: LogGui
                    // true and the user unticks, so the box is re-checked and LogGui stays true.
                    LoggingChangedFromUser = false;
                    Logging.IsChecked = SettingsClass.LogGui;
                    LoggingChangedFromUser = true;
                    return;
                }

                // LogGui is cleared only after the restart helper has returned.
                SettingsClass.LogGui = false;
                var assembly = Environment.ProcessPath;
                string applicationName = "";

                {
                    // These suffix checks repeat the mapping in Logging_Checked and must be kept
                    // in step with it.
                    if (assembly.ToUpper().EndsWith("QUALERIO.EXE"))
                    {
                        applicationName = "QUALERIO";
                    }

                    if (assembly.ToUpper().EndsWith("OOFE.EXE"))
                    {
                        applicationName = "OOFE";
                    }

                    if (assembly.ToUpper().EndsWith("QUALERIO.EXE"))
                    {
                        applicationName = "QUALERIO";
                    }

                    if (assembly.ToUpper().EndsWith("ELVOLIX.EXE"))
                    {
                        applicationName = "ELVOLIX";
                    }

                    if (assembly.ToUpper().EndsWith("OOBP.EXE"))
                    {
                        applicationName = "OOBP";
                    }

                    // Passes the new false value with the same directory and name, then
                    // reinitializes the two logs in the same order as when enabling.
                    ServiceInterface.SetLogging(SettingsClass.LogGui, SettingsClass.LogDirectory, applicationName);
                    ServiceInterface.InitDiskImageBaseLog();
                    ServiceInterface.InitQUALERIOEngineLog();
                }

            }

        }

        /// <summary>
        /// Stores the Name of whichever item is selected, and Save runs even when nothing is
        /// selected, which persists the previous value. Example: choosing the third entry stores
        /// "AlwaysUnlock", which Page_Loaded matches by Name on the next load.
        /// </summary>
        private void SetUnlockDrive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (ComboBoxItem comboBoxItem in SetUnlockDrive.Items)
            {
                if (comboBoxItem.IsSelected)
                {
                    Settings.Default.CbLockVolume = comboBoxItem.Name;
                }
            }

            Settings.Default.Save();
        }
        /// <summary>
        /// save also checkboxstate for delete freespace for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelFreeSpace_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseFreeSpace = true;
            Settings.Default.Save();
            // The saved setting becomes true for every user, but the live wiping-task parameter
            // takes the administrator status. For a non-administrator the task parameter is
            // therefore false while the checkbox and the saved setting say true.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseFreeSpace = FunctionCore.Helper.UserIsAdministrator;

            // The sender's IsChecked is already true when Checked fires, so the none-checked case
            // cannot be reached from this handler; only the full or mixed case applies.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// remove checkboxstate for delete freespace for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelFreeSpace_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseFreeSpace = false;
            Settings.Default.Save();
            // Unchecking clears both the saved setting and the live task parameter, whatever the
            // administrator status.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseFreeSpace = false;

            // If this was the last of the three to be checked, the scan box is cleared and
            // disabled; otherwise it is re-enabled and restored from the saved ScanFreeSpace
            // value.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// save also checkboxstate for delete clustertips for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelClusterTips_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseClusterTips = true;
            Settings.Default.Save();
            // Cluster tips set the live task parameter unconditionally, unlike free space, which
            // depends on administrator status.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseClusterTips = true;

            // As in the other Checked handlers, this box is true here, so only the full or mixed
            // case can apply.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// remove checkboxstate for delete clustertips for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelClusterTips_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseClusterTips = false;
            Settings.Default.Save();
            // Clears the live EraseClusterTips parameter along with the saved setting.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseClusterTips = false;

            // Clearing the last of the three checked erase options disables the scan box and shows
            // the all-disabled hint.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// save also checkboxstate for delete mft for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelMFT_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseMFT = true;
            Settings.Default.Save();
            // The MFT option maps to EraseMFTRecords on the live wiping-task parameter; the saved
            // setting is named EraseMFT.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseMFTRecords = true;

            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// remove checkboxstate for delete mft for the
        ///  Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelMFT_Unchecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.EraseMFT = false;
            Settings.Default.Save();
            // Clears the live EraseMFTRecords parameter along with the saved EraseMFT setting.
            Function.Task.FreeSpaceWipingTask.Parameter.EraseMFTRecords = false;

            // Same recompute as the other erase handlers; example: with free space still checked
            // and cluster tips unchecked, this lands in the mixed case with the warning visible.
            if ((DelMFT.IsChecked == false) && (DelClusterTips.IsChecked == false) && (DelFreeSpace.IsChecked == false))
            {
                ScanFreeSpace.IsChecked = false;
                ScanFreeSpace.IsEnabled = false;
                FreeSpaceHint.Text = SettingsStrings.NoFreeSpaceScanWarningAllDisabled;
                FreeSpaceWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if ((DelMFT.IsChecked == true) && (DelClusterTips.IsChecked == true) && (DelFreeSpace.IsChecked == true))
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ScanFreeSpace.IsChecked = Settings.Default.ScanFreeSpace;
                    ScanFreeSpace.IsEnabled = true;
                    FreeSpaceHint.Text = SettingsStrings.ScanFreeSpaceHint;
                    FreeSpaceWarning.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Switches to the standard view. The four standard panels, the standard tab, the pro
        /// button and the standard description become visible, while the free-space panel, the
        /// standard button, the pro tab and the pro description are hidden. Hidden elements keep
        /// their layout space, unlike Collapsed.
        /// </summary>
        private void StandardSettings_Click(object sender, RoutedEventArgs e)
        {
            GeneralSettings.Visibility = Visibility.Visible;
            ReportSettings.Visibility = Visibility.Visible;
            AnalysisSettings.Visibility = Visibility.Visible;
            StandardSettings.Visibility = Visibility.Visible;
            FreeSpaceSettings.Visibility = Visibility.Hidden;
            StandardSettingsBtn.Visibility = Visibility.Hidden;
            StandardSettingsTab.Visibility = Visibility.Visible;
            ProSettingsBtn.Visibility = Visibility.Visible;
            ProSettingsTab.Visibility = Visibility.Hidden;
            DescTB.Visibility = Visibility.Visible;
            ProDescTB.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Exact inverse of StandardSettings_Click: each of the eleven elements gets the opposite
        /// visibility, so the two handlers must be edited together.
        /// </summary>
        private void ProSettings_Click(object sender, RoutedEventArgs e)
        {
            GeneralSettings.Visibility = Visibility.Hidden;
            ReportSettings.Visibility = Visibility.Hidden;
            AnalysisSettings.Visibility = Visibility.Hidden;
            StandardSettings.Visibility = Visibility.Hidden;
            FreeSpaceSettings.Visibility = Visibility.Visible;
            StandardSettingsBtn.Visibility = Visibility.Visible;
            StandardSettingsTab.Visibility = Visibility.Hidden;
            ProSettingsBtn.Visibility = Visibility.Hidden;
            ProSettingsTab.Visibility = Visibility.Visible;
            DescTB.Visibility = Visibility.Hidden;
            ProDescTB.Visibility = Visibility.Visible;
        }
    }
}
