/*
 * Lets the user choose which installed browsers and which kinds of browser data to delete, then
 * queues the matching delete tasks and moves on to MethodChooserPage. On load, ShowToDeleteBrowser
 * groups the child tasks of the DeleteInternetFiles engine by program name and version. It shows
 * the DelChrome, DelFirefox and DelEdge checkboxes for entries whose names contain Google,
 * Mozilla, or Internet Explorer/Edge, and takes their checked state from saved settings. Each
 * data-category handler adds or removes task Ids in selectedActions for the checked and enabled
 * browsers, and switches the Next button and MainWindow.main.IsDirty on or off. A browser checkbox
 * change rebuilds selectedActions by replaying the category handlers, and Next_clicked calls
 * ApplyChanges to copy the matching child tasks into Function.TasksToExecute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.NavigationAction;
using QUALERIO.Pages;
using QUALERIO.Properties;

namespace QUALERIO
{
    public partial class DelBrowserDataPage : Page
    {
        /// <summary>
        /// Static reference to the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static DelBrowserDataPage page;
        public string notSupportedWarning;

        /// <summary>
        /// Decides what chkChooseAll_Unchecked does. When true, unchecking "choose all" clears
        /// every category. The category Unchecked handlers set it to false just before they uncheck
        /// chkChooseAll, so that their own uncheck does not wipe the other categories.
        /// </summary>
        private bool UnCheckAll;

        // Help guide variables
        public static int HelpTopicId
        {
            // The topic id is fixed at 3, and the empty setter discards any value assigned to it.
            get { return 3; }
            set { }
        }

        public DelBrowserDataPage()
        {
            // The wait cursor set here stays on until the end of Page_Loaded, which switches it
            // back to the arrow.
            Mouse.OverrideCursor = Cursors.Wait;
            page = this;
            InitializeComponent();
            selectedActions.Clear();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowTopPanel();
                Helper.SetTitleTB(PageStrings.Del_Browserdata);

                // The browser-privacy product gets a shorter description without DescBrowser1 and
                // without the option to go back. The same product check hides the Back button
                // further down.
                if (MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition)
                {
                    DescTB.Text = PageStrings.DescBrowser + PageStrings.DescBrowser2 + PageStrings.DescChooseMethod + ".";
                }
                else
                {
                    DescTB.Text =
                        PageStrings.DescBrowser + PageStrings.DescBrowser1 +
                        PageStrings.DescBrowser2 + PageStrings.DescChooseMethod + PageStrings.DescChooseMethodOrGoBack;
                }

                Helper.LoadPageButtons();

                ToDeleteBrowser.Text = PageStrings.ToDeleteBrowser;
                ToDeleteObjects.Text = PageStrings.ToDeleteObjects;
                // This must run before TasksToExecute is cleared below, because
                // ShowToDeleteBrowser reads TasksToExecute.Count to decide whether to reload
                // checkbox states from settings.
                ShowToDeleteBrowser();

                if (MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition)
                {
                    ((Button)(Helper.FindElement("BackButton", MainWindow.main))).Visibility = Visibility.Hidden;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }

            // Returning to this page with tasks still queued discards them and marks the page
            // dirty. ApplyChanges then builds the list again from the current selection the next
            // time Next is clicked.
            if (Function.TasksToExecute.Count != 0)
            {
                MainWindow.main.IsDirty = true;
                Function.TasksToExecute.Clear();
            }

            // Pending mouse input is flushed before the arrow cursor comes back.
            Helper.FlushMouseMessages();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void ShowToDeleteBrowser()
        {
            // Builds the result dictionary by walking the engine's child tasks in order. A new
            // entry starts each time ProgramName or DisplayProgramVersion changes from the
            // previous task. For example, tasks [Chrome 120, Chrome 120, Firefox 115] produce two
            // entries: Chrome 120 and Firefox 115.
            List<BaseTask> allDeleteTasks = DeleteInternetFiles.Instance.EngineTask.ChildTasks;
            // b starts with an empty Name, so the first task never closes a group. Because Browser
            // is a struct, each result.Add stores a copy of b's current fields, and the later
            // assignments to b do not change keys already added.
            Browser b = new Browser() { Name = string.Empty, DisplayVersion = string.Empty, InstalledProgramMajorVersionIsSupported = false };
            Dictionary<Browser, List<BaseTask>> result = new Dictionary<Browser, List<BaseTask>>();
            List<BaseTask> tmpBaseTask = new List<BaseTask>();
            foreach (var childTask in allDeleteTasks)
            {
                if (!childTask.ProgramName.Equals(b.Name) || !childTask.DisplayProgramVersion.Equals(b.DisplayVersion))
                {
                    if (b.Name != string.Empty)
                    {
                        result.Add(b, tmpBaseTask);
                        tmpBaseTask = new List<BaseTask>();
                    }
                }

                b.DisplayVersion = childTask.DisplayProgramVersion;
                b.Name = childTask.ProgramName;
                // The group's key takes the support flag of the last task in the group. Only tasks
                // whose own flag is true are collected into that group's task list.
                b.InstalledProgramMajorVersionIsSupported = childTask.InstalledProgramMajorVersionIsSupported;

                if (b.InstalledProgramMajorVersionIsSupported)
                {
                    tmpBaseTask.Add(childTask);
                }
            }

            // Adds the last open group after the loop. If ChildTasks is empty, this adds a single
            // key with an empty name, which matches none of the browser checks below.
            result.Add(b, tmpBaseTask);

            // Only the keys are read here. Each one is matched by substring against Google,
            // Mozilla, or Internet Explorer/Edge to fill in its checkbox.
            foreach (KeyValuePair<Browser, List<BaseTask>> kv in result)
            {
                if (kv.Key.Name.Contains("Google"))
                {
                    DelChrome.Visibility = Visibility.Visible;
                    // The box's checked state is reloaded from saved settings only when no tasks
                    // are queued or the page is dirty. Otherwise it keeps whatever state it
                    // already had.
                    if (Function.TasksToExecute.Count == 0 || MainWindow.main.IsDirty)
                    {
                        if (Function.Properties.Settings.Default.DelChrome) DelChrome.IsChecked = true;
                        else DelChrome.IsChecked = false;
                    }

                    DelChrome.Content = kv.Key.Name + " " + kv.Key.DisplayVersion;
                    // A browser whose installed major version is not supported keeps its checkbox
                    // visible, but the box is disabled and labeled as not supported.
                    if (!kv.Key.InstalledProgramMajorVersionIsSupported)
                    {
                        DelChrome.Content += " " + PageStrings.NotSupported;
                        DelChrome.IsEnabled = false;
                    }
                }

                // This runs on every iteration. The Chrome box stays hidden and unchecked until an
                // entry containing Google has set its Content, and it is shown once such an entry
                // is reached.
                if (DelChrome.Content == null)
                {
                    DelChrome.IsChecked = false;
                    DelChrome.Visibility = Visibility.Hidden;
                }

                if (kv.Key.Name.Contains("Mozilla"))
                {
                    DelFirefox.Visibility = Visibility.Visible;
                    if (Function.TasksToExecute.Count == 0 || MainWindow.main.IsDirty)
                    {
                        if (Function.Properties.Settings.Default.DelFirefox) DelFirefox.IsChecked = true;
                        else DelFirefox.IsChecked = false;
                    }

                    DelFirefox.Content = kv.Key.Name + " " + kv.Key.DisplayVersion;
                    if (!kv.Key.InstalledProgramMajorVersionIsSupported)
                    {
                        DelFirefox.Content += " " + PageStrings.NotSupported;
                        DelFirefox.IsEnabled = false;
                    }
                }
                // This has the same effect for Firefox, keyed on Mozilla.
                if (DelFirefox.Content == null)
                {
                    DelFirefox.IsChecked = false;
                    DelFirefox.Visibility = Visibility.Hidden;
                }

                // One checkbox serves both Internet Explorer and Edge entries. If both are
                // present, the later entry's name and version overwrite the label.
                if (kv.Key.Name.Contains("Internet Explorer") || kv.Key.Name.Contains("Edge"))
                {
                    DelEdge.Visibility = Visibility.Visible;
                    if (Function.TasksToExecute.Count == 0 || MainWindow.main.IsDirty)
                    {
                        if (Function.Properties.Settings.Default.DelEdge) DelEdge.IsChecked = true;
                        else DelEdge.IsChecked = false;
                    }

                    DelEdge.Content = kv.Key.Name + " " + kv.Key.DisplayVersion;
                    if (!kv.Key.InstalledProgramMajorVersionIsSupported)
                    {
                        DelEdge.Content += " " + PageStrings.NotSupported;
                        DelEdge.IsEnabled = false;
                    }
                }
                ServiceInterface.WriteToLog("DelBrowserDataPage: add " + kv.Key.Name + " " + kv.Key.DisplayVersion + " " + (kv.Key.InstalledProgramMajorVersionIsSupported ? "supported" : "not supported"));
            }

            // If none of the three browser boxes ended up visible, the user sees an error naming
            // the product, the event is logged, and the frame navigates back instead of showing
            // this page.
            if (DelFirefox.Visibility != Visibility.Visible
                && DelChrome.Visibility != Visibility.Visible
                && DelEdge.Visibility != Visibility.Visible)
            {
                ErrorForm errorForm = new ErrorForm(string.Format(PageStrings.NoSupportedBrowser, MainWindow.ProductName));
                errorForm.Show();
                ServiceInterface.WriteToLog("No supported Browser found");
                MainWindow.main._mainFrame.GoBack();
                return;
            }
        }

        /// <summary>
        /// Appends to Function.TasksToExecute every engine child task whose Id is in
        /// selectedActions, in ChildTasks order. Because the loop walks ChildTasks rather than
        /// selectedActions, an Id that appears twice in the selection still queues its task only
        /// once.
        /// </summary>
        public bool ApplyChanges()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            bool flag_warning = false;
            string str_Warning = string.Empty;

            foreach (var childTask in DeleteInternetFiles.Instance.EngineTask.ChildTasks)
            {
                if (selectedActions.Contains(childTask.Id))
                {
                    Function.TasksToExecute.Add(childTask);
                }
            }

            if (!string.IsNullOrEmpty(str_Warning) && !flag_warning)
            {
                flag_warning = true;
                ErrorForm errorForm = new ErrorForm(str_Warning);
                errorForm.Show();
            }

            // Clears the dirty flag after queuing, so that on a return visit ShowToDeleteBrowser
            // keeps the current checkbox states while tasks are pending.
            MainWindow.main.IsDirty = false;
            Mouse.OverrideCursor = Cursors.Arrow;
            return true;
        }

        /// <summary>
        /// ApplyChanges returns true in every path, so this always continues to MethodChooserPage
        /// with the wait cursor showing.
        /// </summary>
        public void Next_clicked()
        {
            if (ApplyChanges())
            {
                Mouse.OverrideCursor = Cursors.Wait;
                MainWindow.main._mainFrame.Navigate(new MethodChooserPage());
                return;
            }

            MainWindow.main._mainFrame.Navigate(this);
        }

        // when select at least one browser and one object, enable next button
        private Collection<System.Guid> selectedActions = new Collection<System.Guid>();
        /// <summary>
        /// The Checked handlers all share this pattern. If no browser is checked, Next is disabled
        /// and nothing is added. Otherwise the category's task Ids are added for each browser that
        /// is both checked and enabled. Edge history adds two Ids, and every other browser/category
        /// pair adds one.
        /// </summary>
        private void DelHistory_Checked(object sender, RoutedEventArgs e)
        {
            // Browser_CheckedChanged also calls this handler directly, so it checks the box's own
            // state rather than trusting that the event came from this box.
            if(!DelHistory.IsChecked.Value) return;

            if (!DelChrome.IsChecked.Value)
                if (!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            // Disabled boxes (unsupported versions) are skipped even when checked, so their tasks
            // are never selected.
            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("F2451503-CF67-401c-B6EB-1B933781939A"));
                selectedActions.Add(Guid.Parse("68C8094D-92B2-4664-9328-D733016DA2AB"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("5114AE58-3E65-45c5-BE99-41CB93D631F8"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("AF431905-235A-4337-9175-ED96F73A6BDB"));
            }

            // Reaching this point enables Next even if no browser was both checked and enabled,
            // which leaves selectedActions empty.
            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// The Unchecked handlers all share this pattern. Choose-all is cleared with UnCheckAll
        /// held false, so only that box changes. Then this category's Ids are removed for the
        /// browsers that are checked and enabled, and Next is disabled once nothing remains
        /// selected.
        /// </summary>
        private void DelHistory_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            // In WPF, setting IsChecked to false raises Unchecked only if the box was checked. If
            // choose-all was already off, the false/true toggle around this line only restores
            // UnCheckAll.
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                // Collection.Remove deletes only the first matching Id. If an Id had been added
                // twice, one copy remains.
                selectedActions.Remove(Guid.Parse("F2451503-CF67-401c-B6EB-1B933781939A"));
                selectedActions.Remove(Guid.Parse("68C8094D-92B2-4664-9328-D733016DA2AB"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("5114AE58-3E65-45c5-BE99-41CB93D631F8"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("AF431905-235A-4337-9175-ED96F73A6BDB"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Uses the same pattern as DelHistory_Checked, with one download-history Id per browser.
        /// </summary>
        private void DelDownloadHistory_Checked(object sender, RoutedEventArgs e)
        {
            if (!DelDownloadHistory.IsChecked.Value) return;

            if (!DelChrome.IsChecked.Value)
                if (!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("452BA196-319E-4AE4-BB10-CB1118838062"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("375760D8-9BBC-4697-9CA4-E28777FEE656"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("53aa5d82-1204-4d1b-b640-13a11f6096ba"));
            }

            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Mirrors DelDownloadHistory_Checked and removes the same three Ids.
        /// </summary>
        private void DelDownloadHistory_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("452BA196-319E-4AE4-BB10-CB1118838062"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("375760D8-9BBC-4697-9CA4-E28777FEE656"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("53aa5d82-1204-4d1b-b640-13a11f6096ba"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Uses the same pattern as DelHistory_Checked, with one cookie Id per browser.
        /// </summary>
        private void DelCookies_Checked(object sender, RoutedEventArgs e)
        {
            if (!DelCookies.IsChecked.Value) return;

            if (!DelChrome.IsChecked.Value)
                if (!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("512FFC26-3417-496a-9D04-9E7BCD20DE09"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("45232718-1422-4edf-83BC-A431C6C8AE34"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("3FA42A6B-496E-41c9-ABF4-BA5CDCCF5093"));
            }

            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Mirrors DelCookies_Checked and removes the same three Ids.
        /// </summary>
        private void DelCookies_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("512FFC26-3417-496a-9D04-9E7BCD20DE09"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("45232718-1422-4edf-83BC-A431C6C8AE34"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("3FA42A6B-496E-41c9-ABF4-BA5CDCCF5093"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Uses the same pattern as DelHistory_Checked, with one cache Id per browser.
        /// </summary>
        private void DelCache_Checked(object sender, RoutedEventArgs e)
        {
            if (!DelCache.IsChecked.Value) return;

            if (!DelChrome.IsChecked.Value)
                if (!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("CE1A1A48-1109-4852-9B63-D1BE6AE07DF9"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("6B1D499B-CB60-4f23-A5DD-AC8CA0630AB3"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("1EEDD796-26D4-4f08-9170-968BAFFBE85A"));
            }

            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Mirrors DelCache_Checked and removes the same three Ids.
        /// </summary>
        private void DelCache_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("CE1A1A48-1109-4852-9B63-D1BE6AE07DF9"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("6B1D499B-CB60-4f23-A5DD-AC8CA0630AB3"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("1EEDD796-26D4-4f08-9170-968BAFFBE85A"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Uses the same pattern as DelHistory_Checked, with one password Id per browser.
        /// </summary>
        private void DelPasswords_Checked(object sender, RoutedEventArgs e)
        {
            if (!DelPasswords.IsChecked.Value) return;

            if (!DelChrome.IsChecked.Value)
                if (!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("DE666B05-ED4B-4bea-A16A-50B3B6A3ADC3"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("4FC76DA0-6A89-4a3e-83C4-D4DF05DE22BF"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("B3D6ACA9-81E2-4aa1-9EEB-D6555A93457B"));
            }

            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Mirrors DelPasswords_Checked and removes the same three Ids.
        /// </summary>
        private void DelPasswords_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("DE666B05-ED4B-4bea-A16A-50B3B6A3ADC3"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("4FC76DA0-6A89-4a3e-83C4-D4DF05DE22BF"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("B3D6ACA9-81E2-4aa1-9EEB-D6555A93457B"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        private void DelBookmarks_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the other Checked handlers, an unchecked box here also disables Next. With no
            // browser checked, Next is disabled as in the other handlers.
            if (!DelBookmarks.IsChecked.Value)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
                return;
            }

            if (!DelChrome.IsChecked.Value)
                if(!DelEdge.IsChecked.Value)
                    if (!DelFirefox.IsChecked.Value)
                    {
                        Helper.DisableNextButton();
                        MainWindow.main.IsDirty = false;
                        return;
                    }

            if ((bool) DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("0914DC01-88C1-4821-80C2-9E4BBF1C3363"));
            }

            if ((bool) DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("DD9D585D-18FE-4BEA-9EDB-1FB004A82417"));
            }

            if ((bool) DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Add(Guid.Parse("A39BFB92-6A82-43f2-9F9E-8A8052BA29DA"));
            }

            Helper.EnableNextButton();
            MainWindow.main.IsDirty = true;
        }

        /// <summary>
        /// Mirrors DelBookmarks_Checked and removes the same three Ids.
        /// </summary>
        private void DelBookmarks_Unchecked(object sender, RoutedEventArgs e)
        {
            UnCheckAll = false;
            chkChooseAll.IsChecked = false;
            UnCheckAll = true;
            if ((bool)DelEdge.IsChecked && DelEdge.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("0914DC01-88C1-4821-80C2-9E4BBF1C3363"));
            }

            if ((bool)DelFirefox.IsChecked && DelFirefox.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("DD9D585D-18FE-4BEA-9EDB-1FB004A82417"));
            }

            if ((bool)DelChrome.IsChecked && DelChrome.IsEnabled)
            {
                selectedActions.Remove(Guid.Parse("A39BFB92-6A82-43f2-9F9E-8A8052BA29DA"));
            }

            if (selectedActions.Count == 0)
            {
                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
        }

        /// <summary>
        /// Rebuilds the selection from scratch whenever a browser box changes, by clearing it and
        /// replaying the Checked handler of each checked category. For example, with Firefox and
        /// Chrome checked and only Cookies and Cache ticked, selectedActions ends with four Ids. If
        /// every category is unticked, the list stays empty and the Next button is left as it was.
        /// </summary>
        private void Browser_CheckedChanged(object sender, RoutedEventArgs e)
        {
            selectedActions.Clear();

            if (DelHistory.IsChecked.Value)
            {
                DelHistory_Checked(sender, e);
            }

            if (DelDownloadHistory.IsChecked.Value)
            {
                DelDownloadHistory_Checked(sender, e);
            }

            if (DelCookies.IsChecked.Value)
            {
                DelCookies_Checked(sender, e);
            }

            if (DelCache.IsChecked.Value)
            {
                DelCache_Checked(sender, e);
            }

            if (DelPasswords.IsChecked.Value)
            {
                DelPasswords_Checked(sender, e);
            }

            if (DelBookmarks.IsChecked.Value)
            {
                DelBookmarks_Checked(sender, e);
            }
        }

        /// <summary>
        /// Each category that goes from unchecked to checked raises its own Checked handler, which
        /// adds its Ids. Categories that were already checked raise nothing and keep their Ids.
        /// </summary>
        private void chkChooseAll_Checked(object sender, RoutedEventArgs e)
        {
            DelHistory.IsChecked = true;
            DelDownloadHistory.IsChecked = true;
            DelCookies.IsChecked = true;
            DelCache.IsChecked = true;
            DelPasswords.IsChecked = true;
            DelBookmarks.IsChecked = true;
            // Arms chkChooseAll_Unchecked, so that a later uncheck of choose-all by the user
            // clears every category.
            UnCheckAll = true;
        }

        private void chkChooseAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // UnCheckAll is true only when the user unchecked choose-all directly. The category
            // Unchecked handlers set it to false first, so this branch is skipped when they clear
            // choose-all.
            if (UnCheckAll)
            {
                DelHistory.IsChecked = false;
                DelDownloadHistory.IsChecked = false;
                DelCookies.IsChecked = false;
                DelCache.IsChecked = false;
                DelPasswords.IsChecked = false;
                DelBookmarks.IsChecked = false;
                // Clearing here removes any Ids that the per-category Unchecked handlers left
                // behind, for example duplicates, before Next is disabled.
                selectedActions.Clear();

                Helper.DisableNextButton();
                MainWindow.main.IsDirty = false;
            }
            else
            {
                // Re-arms the flag after a category handler cleared choose-all, so that the next
                // direct uncheck clears everything again.
                UnCheckAll = true;
            }
        }

        public void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Key type for the browser grouping in ShowToDeleteBrowser. As a struct used as a
        /// dictionary key, it is compared by all three fields.
        /// </summary>
        private struct Browser
        {
            public string Name;
            public string DisplayVersion;
            public bool InstalledProgramMajorVersionIsSupported;
        }
    }
}
