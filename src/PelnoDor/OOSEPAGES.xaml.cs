/*
 * Forwards each navigation and action button click of PelnoDor.Events to the handler of the same
 * name on the static MainWindow.main instance, passing sender and arguments unchanged.
 * MainWindow.main must be set before any of these buttons is clicked, because every handler
 * dereferences it.
 */
using System.Windows;
using System.Windows.Controls;
using QUALERIO;

namespace PelnoDor
{
    /// <summary>
    /// Interaction logic for PelnoDor.xaml
    /// </summary>
    /// <remarks>
    /// IMPORTANT: To work this Parital Class must have the x:Class property in the XAML Page
    /// x:Class="PelnoDor.Events"
    /// </remarks>
    public partial class Events
    {
        /// <summary>
        /// None of these handlers does work itself, so any change in behaviour belongs in the
        /// matching MainWindow method.
        /// </summary>
        private void BackToStart_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.BackToStart_Click(sender, e);
		}

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.BackButton_Click(sender, e);
		}

        private void NextButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow.main.NextButton_Click(sender, e);
		}

        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.FinishButton_Click(sender, e);
		}

        private void DelNowButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.DelNowButton_Click(sender, e);
		}

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.HelpButton_Click(sender, e);
		}

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.UpdateButton_Click(sender, e);
		}

        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
			MainWindow.main.InfoButton_Click(sender, e);
		}
    }
}
