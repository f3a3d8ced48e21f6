/*
 * Shows an error message in a dialog window and offers buy and registration actions from it. The
 * constructor writes the message to the service log, displays it and stores the window in a static
 * field. It then tries to centre the window on the main window. Loading the window resets the wait
 * cursor that the constructor set.
 */
using QUALERIO.NavigationAction;
using QUALERIO.Function;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUALERIO
{
	/// <summary>
	/// Interaction logic for ErrorForm.xaml
	/// </summary>
	public partial class ErrorForm : Window
	{
        /// <summary>
        /// Holds the most recently constructed error form; each new instance overwrites it.
        /// </summary>
        public static ErrorForm errorForm;
		public ErrorForm(string e)
		{
			// The wait cursor stays in place until Window_Loaded sets it back to the arrow.
			System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
			InitializeComponent();
            FunctionCore.ServiceInterface.WriteToLog("############  Error occurred: " + e + "###############");
            this.ErrorFormText.Text = e.ToString();
            errorForm = this;
            // If assigning the owner throws, the window is made topmost and placed at the position
            // returned by Helper.GetPos instead of being centred.
            try
            {
                this.Owner = MainWindow.main;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch(Exception)
            {
                this.Topmost = true;
                Point p = Helper.GetPos(this);
                this.Top = p.X;
                this.Left = p.Y;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.LoadWindowButtonsAndTitle(this, false, false);
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void BuyNowButton_Click(object sender, RoutedEventArgs e)
        {
            string link = FunctionCore.ManagedMethods.GetBuyNowGoLink(MainWindow.ProductName);
            // The go-link for the product name is inserted into the Strings.BuyNowLink format, and
            // shell execution lets the operating system open the result with its default handler.
            ProcessStartInfo psi = new ProcessStartInfo(String.Format(Strings.BuyNowLink, link));
            psi.UseShellExecute = true;
            Process.Start(psi);
        }

        private void AddLicenseButton_Click(object sender, RoutedEventArgs e)
        {
            QUALERIO.Services.ProgramInitAndShutdown.CheckRegistration();
        }
    }
}
