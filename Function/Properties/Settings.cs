using System;
using System.Configuration;
using System.IO;

namespace QUALERIO.Function.Properties
{
    /// <summary>
    /// The user's settings, shared by the GUI and the engine.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AnalyseBrowserData { get => (bool)this[nameof(AnalyseBrowserData)]; set => this[nameof(AnalyseBrowserData)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AnalyseTempWinData { get => (bool)this[nameof(AnalyseTempWinData)]; set => this[nameof(AnalyseTempWinData)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AnonymizeReports { get => (bool)this[nameof(AnonymizeReports)]; set => this[nameof(AnonymizeReports)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutomaticClose { get => (bool)this[nameof(AutomaticClose)]; set => this[nameof(AutomaticClose)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutomaticSaveReports { get => (bool)this[nameof(AutomaticSaveReports)]; set => this[nameof(AutomaticSaveReports)] = value; }

        /// <summary>
        /// The answer to the question whether a volume is locked before it is written:
        /// AlwaysAsk, AlwaysIgnore or AlwaysUnlock.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("AlwaysAsk")]
        public string CbLockVolume { get => (string)this[nameof(CbLockVolume)]; set => this[nameof(CbLockVolume)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DelChrome { get => (bool)this[nameof(DelChrome)]; set => this[nameof(DelChrome)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DelEdge { get => (bool)this[nameof(DelEdge)]; set => this[nameof(DelEdge)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DelFirefox { get => (bool)this[nameof(DelFirefox)]; set => this[nameof(DelFirefox)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EraseClusterTips { get => (bool)this[nameof(EraseClusterTips)]; set => this[nameof(EraseClusterTips)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EraseFreeSpace { get => (bool)this[nameof(EraseFreeSpace)]; set => this[nameof(EraseFreeSpace)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EraseMFT { get => (bool)this[nameof(EraseMFT)]; set => this[nameof(EraseMFT)] = value; }

        [UserScopedSetting, DefaultSettingValue("2000-01-01")]
        public DateTime LastAnalysisDateTime { get => (DateTime)this[nameof(LastAnalysisDateTime)]; set => this[nameof(LastAnalysisDateTime)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public long LastFreeSpaceAmount { get => (long)this[nameof(LastFreeSpaceAmount)]; set => this[nameof(LastFreeSpaceAmount)] = value; }

        /// <summary>
        /// The main window's last position; a negative coordinate means there is none.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("-1, -1")]
        public System.Drawing.Point LastPostition { get => (System.Drawing.Point)this[nameof(LastPostition)]; set => this[nameof(LastPostition)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Max10000Files { get => (bool)this[nameof(Max10000Files)]; set => this[nameof(Max10000Files)] = value; }

        /// <summary>
        /// The name of the erase method of the run in Windows PE.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Gutmann")]
        public string MethodForPE { get => (string)this[nameof(MethodForPE)]; set => this[nameof(MethodForPE)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MinimizedToTray { get => (bool)this[nameof(MinimizedToTray)]; set => this[nameof(MinimizedToTray)] = value; }

        /// <summary>
        /// Where reports are written; empty means the program's folder in the user's documents.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ReportsFolder
        {
            get
            {
                string folder = (string)this[nameof(ReportsFolder)];
                return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "QUALERIO") : folder;
            }
            set => this[nameof(ReportsFolder)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ScanFreeSpace { get => (bool)this[nameof(ScanFreeSpace)]; set => this[nameof(ScanFreeSpace)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowLocationAndSignatureOnReports { get => (bool)this[nameof(ShowLocationAndSignatureOnReports)]; set => this[nameof(ShowLocationAndSignatureOnReports)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowUnpartitionedAreas { get => (bool)this[nameof(ShowUnpartitionedAreas)]; set => this[nameof(ShowUnpartitionedAreas)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StartLiveUpdateOnStart { get => (bool)this[nameof(StartLiveUpdateOnStart)]; set => this[nameof(StartLiveUpdateOnStart)] = value; }

        /// <summary>
        /// True while a total erase of all internal drives is chosen.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TotalErase { get => (bool)this[nameof(TotalErase)]; set => this[nameof(TotalErase)] = value; }
    }
}
