/*
 * Shows a confirmation window before erasing that requires the user to retype a random code. The
 * constructor builds the code and takes the wait cursor. Window_Loaded restores the arrow cursor,
 * places the window and picks texts for total-erase or boot-drive mode. ApplyChanges either
 * regenerates the code after a mismatch or sets DiskErase's report flag and closes with a true
 * result. The external-drive checkbox selects or unselects the USB drive grids in
 * DriveList.drives.
 */
using QUALERIO.Controls;
using QUALERIO.NavigationAction;
using QUALERIO.Function;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for TotalEraseForm.xaml
    /// </summary>
    public partial class SecurityForm : Window
    {
        /// <summary>
        /// Holds the most recently constructed instance.
        /// </summary>
        public static SecurityForm TEF;
        /// <summary>
        /// Static, so each new window overwrites the mode for all code reading it.
        /// </summary>
        public static bool _isTotalErase;
        private string _captcha;
        private bool USBExists;
        public SecurityForm(bool isTotalErase)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();
            TEF = this;
            _isTotalErase = isTotalErase;
            Random r = new Random();
            // Random.Next excludes its upper bound, so the digits run from 1000 to 9998. Two
            // capital letters are then inserted at positions 1 and 3. For example, "4821" with
            // "QK" becomes "4Q821" and then "4Q8K21", six characters in all.
            _captcha = r.Next(1000, 9999).ToString();
            string captchaStr = RandomString(2);
            _captcha = _captcha.Insert(1, captchaStr.Substring(0, 1));
            _captcha = _captcha.Insert(3, captchaStr.Substring(1, 1));
            try
            {
                this.Owner = MainWindow.main;
            }
            catch
            {
                //MainWindow closed
                this.Topmost = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.LoadWindowButtonsAndTitle(this, false, false);
            // The window is placed from Helper.GetPos and its height is fixed at 800 on every
            // load.
            Point p = Helper.GetPos(this);
            this.Top = p.X;
            this.Left = p.Y;
            this.Height = 800;
            CaptchaCode.Text = _captcha;
            USBExists = false;
            // The external-drive checkbox is enabled only when DriveList reports USB drives, and
            // it is shown only in total-erase mode.
            if (DriveList.drives.USBDrivesExist)
            {
                USBExists = true;
                chkDelExternal.IsEnabled = true;
            }
            if (_isTotalErase == false)
            {
                this.TitleText.Text = Strings.BootDriveForEraseSelectedWarningCaption;
                this.InfoText.Text = Strings.BootDriveForEraseSelectedWarning;
            }
            else chkDelExternal.Visibility = Visibility.Visible;

            System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>Implements the logic for the Apply button.
        /// <para>If captcha text and input don't match, don't save and let change</para>
        /// <para>If "delete portable data" is checked or no portable drive exists --> notify</para>
        /// </summary>
        public void ApplyChanges()
        {
            // The code holds only digits and capitals, so uppercasing the input lets lowercase
            // typing match.
            if (CaptchaCode.Text != CaptchaInput.Text.ToUpper())
            {
                QUALERIO.Controls.CustomMessageWindow window = new Controls.CustomMessageWindow(ControlStrings.invalidCaptcha, false, false, false);
                window.Show();

                //setup new captcha code - there may brute-force attacks
                Random r = new Random();
                String newCaptcha = r.Next(1000, 9999).ToString();
                string captchaStr = RandomString(2);
                newCaptcha = newCaptcha.Insert(1, captchaStr.Substring(0, 1));
                newCaptcha = newCaptcha.Insert(3, captchaStr.Substring(1, 1));
                CaptchaCode.Text = newCaptcha;
                CaptchaInput.Clear();
                // This must follow Clear, because clearing raises TextChanged, which enables
                // Finish again.
                FinishButton.IsEnabled = false;
                return;
            }
            else
            {
                // The modal warning blocks until it is dismissed. The report is then kept unless
                // the checkbox is checked, so with no USB drive and the box unchecked the warning
                // still shows and the report flag stays true.
                if (chkDelExternal.IsChecked == true || USBExists == false)
                {
                    ErrorForm form = new ErrorForm(QUALERIO.Controls.ControlStrings.NoReportWarning);
                    form.ShowDialog();
                }
                DiskErase.Instance.EngineTask.SaveTotalEraseReport = !(chkDelExternal.IsChecked == true);
                this.DialogResult = true;
                this.Close();
            }
        }

        private static string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();
            for (int i = 0; i < size; i++)
            {
                // 26 times a value in [0, 1) plus 65 floors to 65 through 90, the ASCII codes of
                // 'A' to 'Z'.
                char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            return builder.ToString().ToUpper(); //Only support capital letters, the text box input is auto capital anyway
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            QUALERIO.Services.SeHelp.ShowHelp(10);
        }

        /// <summary>
        /// Selects all rows of every drive grid whose first item is on the USB bus; an empty grid
        /// is passed over. Finish is enabled only if some input was typed. Any exception is
        /// swallowed.
        /// </summary>
        private void chkDelExternal_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var dg in Helper.GetVisualChildCollection<DataGrid>(DriveList.drives))
                {
                    if (dg.Items.Count != 0 && ((DriveCollectionViewModel.Partition)dg.Items[0]).Item.BusType == FunctionCore.XmlBusType.Usb)
                    {
                        dg.SelectAll();
                    }
                }               
                if (CaptchaInput.Text != string.Empty)
                    FinishButton.IsEnabled = true;
            }
            catch { }
        }

        /// <summary>
        /// Clears selection in the same USB grids that the Checked handler selects; selections in
        /// other grids are left as they are.
        /// </summary>
        private void chkDelExternal_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var dg in Helper.GetVisualChildCollection<DataGrid>(DriveList.drives))
            {
                if (dg.Items.Count != 0 && ((DriveCollectionViewModel.Partition)dg.Items[0]).Item.BusType == FunctionCore.XmlBusType.Usb)
                {
                    dg.UnselectAll();
                }
            }
        }

        public void RefreshButton_Click(Object sender, RoutedEventArgs e)
        {
            this.Refresh();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false closes a window opened with ShowDialog and reports
            // cancellation to the caller.
            DialogResult = false;
        }

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        private void CaptchaInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text change, including clearing the input, enables Finish; only ApplyChanges
            // disables it, after a mismatch.
            if (FinishButton.IsEnabled == true)
                return;
            FinishButton.IsEnabled = true;
        }
    }
}
