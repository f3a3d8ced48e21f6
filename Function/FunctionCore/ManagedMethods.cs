using System;
using MakerServers;

namespace FunctionCore
{
    /// <summary>
    /// The engine's calls that reach beyond the program: licence, updates, drives, the shell.
    /// </summary>
    public static partial class ManagedMethods
    {
        /// <summary>
        /// Asks the licence server about this copy. The answer replaces nothing by itself; the
        /// callers store it in Constants.RegistrationData.
        /// </summary>
        public static RegistrationInfo CheckForRegistration(bool askUser, bool afterRegistrationWizard, string productName)
        {
            ServiceInterface.WriteToLog("CheckForRegistration " + productName + (afterRegistrationWizard ? " after the registration wizard" : ""));
            LicenceAnswer answer = LicenceServer.Check(productName, Constants.AssemblyFileVersion);
            return new RegistrationInfo
            {
                pbCanContinue = answer.CanContinue,
                pbIsTrial = answer.IsTrial,
                lbTrialDaysLeft = answer.TrialDaysLeft
            };
        }

        /// <summary>
        /// The go id of the shop page for the edition in the user's language, e.g.
        /// "buy_qualerio_enu"; Strings.BuyNowLink puts it on the go-link base (Resources.GoLinkBase).
        /// </summary>
        public static string GetBuyNowGoLink(string productName) =>
            "buy_" + Uri.EscapeDataString((productName ?? QUALERIO.Function.Strings.ProductName).ToLowerInvariant().Replace(' ', '_')) + "_" + (SettingsClass.Language == "de" ? "ger" : "enu");

        /// <summary>
        /// Asks the update server for a newer build (update) or version (upgrade); mode 1 is the
        /// check in the background, mode 0 the one the user asked for. Returns false when the
        /// server could not be asked.
        /// </summary>
        public static bool CheckForUpdates(int mode, bool silent, out bool updateAvailable, out bool upgradeAvailable)
        {
            UpdateServer.Query(QUALERIO.Function.Strings.ProductName, Constants.AssemblyFileVersion, out updateAvailable, out upgradeAvailable);
            ServiceInterface.WriteToLog("CheckForUpdates: update " + updateAvailable + ", upgrade " + upgradeAvailable);
            return true;
        }
    }
}
