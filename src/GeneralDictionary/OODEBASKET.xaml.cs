/*
 * Handles window-chrome buttons, cursor changes and DataGrid row clicks for the Events partial
 * class. Each window handler starts at e.OriginalSource and climbs the visual tree with
 * GetVisualParentByType to find the hosting Window, then acts according to that window's type.
 * Close is the central path: for the main window it may ask for a power-off, saves the window
 * position, stops the work of the page shown in the main frame, closes all windows and shuts the
 * application down. Maximize stores a report window's bounds on a static instance, and Restore
 * reapplies them, so Restore relies on Maximize having run first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QUALERIO;
using QUALERIO.NavigationAction;


namespace GeneralDictionary
{
    /// <summary>
    /// Interaction logic for GeneralDictionary.xaml
    /// </summary>
    /// <remarks>
	/// IMPORTANT: To work this Parital Class must have the x:Class property in the XAML Page
	/// x:Class="GeneralDictionary.Events"
	/// </remarks>
    public partial class Events
    {
		#region Main window Control Buttons
		/// <summary>
		/// The clicked element must sit inside a Window's visual tree; otherwise the as-cast yields
		/// null and setting WindowState throws.
		/// </summary>
		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			(GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(Window)) as Window).WindowState = WindowState.Minimized;
		}

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close(sender, e);
        }
        /// <summary>
        /// Close is static and finds the window from e.OriginalSource rather than sender, so it
        /// works from any element inside the window.
        /// </summary>
        public static void Close(object sender, RoutedEventArgs e)
        {
            var TheWindow = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(Window)) as Window;


			// For SecurityForm the result is set false on the static TEF instance; if any
			// CustomMessageWindow is open, only that message window is closed and the form stays
			// open.
			if (TheWindow is SecurityForm)
			{
				SecurityForm.TEF.DialogResult = false;
				if (Application.Current.Windows.OfType<QUALERIO.Controls.CustomMessageWindow>().Any())
				{
					QUALERIO.Controls.CustomMessageWindow.customWindow.Close();
				}
				else
				{
					//Close the window as usual
					SecurityForm.TEF.Close();
				}
			}
			else if (TheWindow is QUALERIO.Controls.ThreeButtonMessageBox)
			{
				// The three-button box closes only when MessageChannel has question listeners,
				// after they are sent the box's default result; with no listeners the click does
				// nothing.
				if (QUALERIO.Function.MessageChannel.QuestionEventListenersExist)
				{
					QUALERIO.Function.MessageChannel.SendAnswer(QUALERIO.Controls.ThreeButtonMessageBox._parameter.DefaultDialogResult);
					TheWindow.Close();
				}
			}
			else if (TheWindow is QUALERIO.Controls.CustomMessageWindow || TheWindow is ErrorForm)
            {
                //Close the window as usual
                TheWindow.DialogResult = false;
				TheWindow.Close();
			}
			else if (TheWindow is MainWindow)
            {
                // When AmIPE() is true the user must confirm the shutdown; answering no returns
                // before the position is saved or any page is stopped, while yes starts wpeutil
                // shutdown and waits for it before closing the main window.
                if(FunctionCore.Helper.AmIPE())
                {
                    var pwOffWindow = new QUALERIO.Controls.CustomMessageWindow(string.Format(QUALERIO.Pages.PageStrings.ShutDownNowQuestion, MainWindow.ProductName), false, customYesNo: true);
                    pwOffWindow.ShowDialog();
                    if (pwOffWindow.DialogResult == true)
                    {
                        Process pr = Process.Start("wpeutil.exe", "shutdown");
                        if (pr != null)
                            pr.WaitForExit();

                        //to close all Programm instances
                        MainWindow.main.Close();
                    }
                    else
                        return;
                }

                // Left and Top are truncated to int for the saved System.Drawing.Point.
                QUALERIO.Function.Properties.Settings.Default.LastPostition = new System.Drawing.Point((int)MainWindow.main.Left, (int)MainWindow.main.Top);
                QUALERIO.Function.Properties.Settings.Default.Save();

                // Pages are recognised by substring matches on the frame content's ToString text;
                // LastPage.Stop() returning false cancels the whole close.
                if (MainWindow.main._mainFrame.Content.ToString().Contains("LastPage"))
                {
                    if (!LastPage.Stop())
                    {
                        return;
                    }
                }

                // On ScanPage the scan is stopped and, unless keepReport is set, the cached report
                // file is deleted from ReportsFolder.
                if (MainWindow.main._mainFrame.Content.ToString().Contains("ScanPage"))
                {
					AnalyserScan.Stop();
                    if (QUALERIO.Function.Analyser.cachedReport != null)
                        if (!ScanPage.keepReport)
                            File.Delete((QUALERIO.Function.Properties.Settings.Default.ReportsFolder + "\\" + QUALERIO.Function.Analyser.cachedReport.FileNameOfReport).ToString());
                }

                if(MainWindow.main._mainFrame.Content.ToString().Contains("DelFilesPage") ||
                        MainWindow.main._mainFrame.Content.ToString().Contains("ReportPage"))
                {
                    // The page must expose a public parameterless instance method named
                    // cancelBGWorker; otherwise GetMethod returns null and Invoke throws.
                    MainWindow.main._mainFrame.Content.GetType().GetMethod("cancelBGWorker").Invoke(MainWindow.main._mainFrame.Content, new object[] { });
                }

                foreach (Window window in Application.Current.Windows)
                {
                    window.Close();
                }
                FunctionCore.ServiceInterface.WriteToLog("Application.Exit()");
                Application.Current.Shutdown();
            }
            else
            {
                //Close the window as usual
                TheWindow.Close();
            }
        }

        /// <summary>
        /// Only ReportWindow is handled; its bounds are stored before maximizing so
        /// RestoreButton_Click can put them back.
        /// </summary>
        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            var TheWindow = GetVisualParentByType((FrameworkElement) e.OriginalSource, typeof (Window)) as Window;
            if (TheWindow is QUALERIO.QUALERIOReport.ReportWindow)
            {
                QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastPosition = new Point(TheWindow.Left, TheWindow.Top);
                QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastSize = new Size(TheWindow.Width, TheWindow.Height);
                TheWindow.WindowState = WindowState.Maximized;
            }

        }

        /// <summary>
        /// The state returns to Normal before the stored size and position are applied.
        /// </summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            var TheWindow = GetVisualParentByType((FrameworkElement) e.OriginalSource, typeof (Window)) as Window;

            if (TheWindow is QUALERIO.QUALERIOReport.ReportWindow)
            {
                TheWindow.WindowState = WindowState.Normal;
                TheWindow.Height = QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastSize.Height;
                TheWindow.Width = QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastSize.Width;
                TheWindow.Left = QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastPosition.X;
                TheWindow.Top = QUALERIO.QUALERIOReport.ReportWindow.reportwindow.LastPosition.Y;
            }
        }
		#endregion
		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			// The override applies application-wide until MouseLeave sets it to Arrow, not back to
			// null.
			Mouse.OverrideCursor = Cursors.Hand;
		}

		private void Button_MouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Arrow;
		}

        private void DataGridRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as DataGrid).SelectedItem = null;
        }

        /// <summary>
        /// A left press toggles the clicked row's selection and marks the event handled so the
        /// DataGrid's own selection does not run; clicking a selected row therefore deselects it,
        /// and any press without the left button is swallowed.
        /// </summary>
        private void DataGridRow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dataGridrow = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(DataGridRow)) as DataGridRow;
                if (dataGridrow != null)
                {
                    dataGridrow.IsSelected = !dataGridrow.IsSelected;
                    e.Handled = true;
                }
            }
            else
                e.Handled = true;
        }

        /// <summary>
        /// Returns startObject itself when it already matches; otherwise climbs parents until a
        /// match or null. For a Button inside a Grid inside a Window, asking for Window goes
        /// Button, Grid and on up to the Window.
        /// </summary>
        public static DependencyObject GetVisualParentByType(DependencyObject startObject, Type type)
        {
            var parent = startObject;
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                    break;
                else
                    parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }
    }
}
