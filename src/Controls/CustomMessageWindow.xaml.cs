/*
 * Shows a message dialog that logs its text as a warning and, depending on constructor flags,
 * offers OK, buy and license, Yes/No or Yes/No/Other buttons. The Yes, No and license buttons
 * report back through DialogResult, while the plain button just closes the window. The wait cursor
 * set at construction is put back to the arrow once the window has loaded.
 */
namespace QUALERIO.Controls {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using QUALERIO.Services;
    using QUALERIO.Function;
    using System.Windows.Controls;

    public partial class CustomMessageWindow : Window {

        /// <summary>
        /// Holds the most recently constructed instance, because every constructor call overwrites
        /// it.
        /// </summary>
        public static CustomMessageWindow customWindow;
        public CustomMessageWindow(string e, bool BuyNow = false, bool customYesNo = false, bool ThreeButton = false) {
            Mouse.OverrideCursor = Cursors.Wait;
            InitializeComponent();
            FunctionCore.ServiceInterface.WriteToLog("Warning: " + e);
            MessageText.Text = e;
            // The flags are independent, so when several are set each one's visibility changes
            // apply. ThreeButton differs from customYesNo only by also showing OtherButton.
            if (BuyNow) {
                BuyButtons.Visibility = Visibility.Visible;
                OkButton.Visibility = Visibility.Hidden;
            }
            if (customYesNo) {
                OkButton.Visibility = Visibility.Hidden;
                YesButton.Content = Strings.Yes;
                NoButton.Content = Strings.No;
                ThreeButtonDock.Visibility = Visibility.Visible;
            }
            if (ThreeButton) {
                OkButton.Visibility = Visibility.Hidden;
                ThreeButtonDock.Visibility = Visibility.Visible;
                YesButton.Content = Strings.Yes;
                NoButton.Content = Strings.No;
                OtherButton.Visibility = Visibility.Visible;
            }
            customWindow = this;
            // If assigning the main window as owner throws, the dialog instead stays topmost and
            // takes its position from Helper.GetPos.
            try {
                Owner = MainWindow.main;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch (Exception) {
                Topmost = true;
                var intendedPos = Helper.GetPos(this);
                Top = intendedPos.X;
                Left = intendedPos.Y;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            Helper.LoadWindowButtonsAndTitle(this, false, false);
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e) {
            // The go link for the product name is inserted into the BuyNowLink format, and
            // UseShellExecute lets the shell open the result with its default handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(string.Format(Strings.BuyNowLink, FunctionCore.ManagedMethods.GetBuyNowGoLink(MainWindow.ProductName))) { UseShellExecute = true });
        }

        private void AddLicenseButton_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult ends a dialog shown with ShowDialog, so the registration
            // check's result becomes the caller's answer.
            DialogResult = ProgramInitAndShutdown.CheckRegistration();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private void OtherButton_Click(object sender, RoutedEventArgs e) {

        }
    }
}
