/*
 * Builds a help link from the product, language, file version, help id and trial state, then opens
 * it in a way that depends on the runtime environment.
 */
using System.Diagnostics;
using System.Windows;
using QUALERIO.Controls;
using FunctionCore;
using QUALERIO.Function;
using QUALERIO.Pages;

namespace QUALERIO.Services
{
    /// <summary>
    /// Handles help site calls
    /// </summary>
    public static class SeHelp
    {
        public static void ShowHelp(int helpId = 0)
        {
            // Example: helpId 26 gives '0x0000001A'; the link ends '_<version>_0x0000001A', with
            // '_TRIAL' appended for trial registrations.
            string hexId = string.Format("0x{0:X8}", helpId);
            string helpIdString;
            int goId = getGoID();
            helpIdString = hexId;
            string helpLink = Properties.Resources.BaseHelpLink + goId + "_" + (SettingsClass.Language == "de" ? "GER" : "ENU") + "_" + Constants.AssemblyFileVersion + "_" + helpIdString + (Constants.RegistrationData.pbIsTrial ? "_TRIAL" : "");

            // In one environment the link opens in Firefox at a fixed path, in another a message
            // is shown instead, and elsewhere the shell's default handler opens it.
            if (Helper.AmIBlueCon())
            {
                Process.Start(@"x:\Program Files\Mozilla Firefox\firefox.exe", helpLink);
                return;
            }
            else if (Helper.AmIPE())
            {
                {
                    ErrorForm f = new ErrorForm(PageStrings.HelpInfo);
                    f.ShowDialog();
                }
                return;
            }
            Process.Start(new ProcessStartInfo(helpLink) { UseShellExecute = true });
        }

        /// <summary>
        /// Any product name that matches none of the editions gets the last id.
        /// </summary>
        private static int getGoID()
        {
            if (MainWindow.ProductName == Properties.Resources.FileEraseEdition)
            {
                return 91439;
            }
            if (MainWindow.ProductName == Properties.Resources.DiskEraseEdition)
            {
                return 91438;
            }
            if (MainWindow.ProductName == Properties.Resources.BrowserPrivacyEdition)
            {
                return 91437;
            }
            
            return 91393;
        }
    }
}
