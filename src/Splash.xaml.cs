using System.Windows;

namespace QUALERIO
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        /// <summary>
        /// Holds the most recently constructed splash. The click handler closes whichever window
        /// this refers to.
        /// </summary>
        public static Splash splash;

        public Splash()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the saved position overrides any position
            // set in the XAML.
            Top = QUALERIO.Function.Properties.Settings.Default.LastPostition.Y;
            Left = QUALERIO.Function.Properties.Settings.Default.LastPostition.X;
            splash = this;
        }

        /// <summary>
        /// Setting the corresponding splash image for the current product version.
        /// </summary>
        private void Splash_Loaded(object sender, RoutedEventArgs e)
        {
            // The product name is compared with the edition names from the resources. A name
            // matching none of them falls back to the "Splash" image.
            if (MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition)
            {
                Helper.setImage(splashImg, "SplashWELTEMEX");
            }
            else if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition)
            {
                Helper.setImage(splashImg, "SplashELVOLIX");
            }
            else if (MainWindow.ProductName == Properties.Resources.FileEraseEdition)
            {
                Helper.setImage(splashImg, "SplashMIVETRO");
            }
            else
            {
                Helper.setImage(splashImg, "Splash");
            }
        }

        /// <summary>
        /// Closes the splash when the user clicks on the window.
        /// </summary>
        private void Splash_Click(object sender, RoutedEventArgs e)
        {
            splash.Close();
        }
    }
}
