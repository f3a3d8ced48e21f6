using QUALERIO;
using System.Windows;
using System.Windows.Input;

namespace GalroVia
{
    /// <summary>
    /// Interaktionslogik für GalroVia.xaml
    /// </summary>
    public partial class Events : ResourceDictionary
    {
        /// <summary>
        /// These handlers are wired through EventSetters in the styles of GalroVia.xaml, so any
        /// button using one of those styles forwards its click to the static MainWindow.main
        /// instance, which must be set before any click arrives.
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

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.main.AbortButton_Click(sender, e);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.main.SaveButton_Click(sender, e);
        }

        /// <summary>
        /// The cursor is set through Mouse.OverrideCursor, which applies to the whole application,
        /// so it stays a hand until MouseLeave resets it to the arrow.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
