using System;
using System.Globalization;
using FunctionCore;
using QUALERIO.Function.Properties;

namespace QUALERIO.Function.Xml
{
    /// <summary>
    /// The header lines every report has. AnonymizeReports leaves the user's and the computer's
    /// names out; ShowLocationAndSignatureOnReports adds where the run took place and a line to
    /// sign.
    /// </summary>
    public abstract class XmlReportHeader
    {
        public string ProductVersion { get; set; }

        public string ComputerName { get; set; }

        public string Username { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string StatusString { get; set; }

        public string Location { get; set; }

        public string Signature { get; set; }

        internal void Describe(DateTime start)
        {
            ProductVersion = Strings.ProductName + " " + Constants.AssemblyFileVersion;
            StartTime = start;
            EndTime = DateTime.Now;
            if (!Settings.Default.AnonymizeReports)
            {
                ComputerName = Environment.MachineName;
                Username = Environment.UserName;
            }
            if (Settings.Default.ShowLocationAndSignatureOnReports)
            {
                Location = RegionInfo.CurrentRegion.DisplayName + ", " + TimeZoneInfo.Local.DisplayName;
                Signature = Strings.SignatureLine;
            }
        }

        /// <summary>
        /// An object's name as the report shows it: without the user's name when the reports are
        /// anonymous.
        /// </summary>
        internal static string ObjectName(string path)
        {
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return Settings.Default.AnonymizeReports && profile.Length > 0 && path != null ? path.Replace(profile, "%USERPROFILE%") : path;
        }
    }
}
