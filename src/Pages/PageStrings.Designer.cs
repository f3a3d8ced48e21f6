namespace QUALERIO.Pages {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PageStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PageStrings() {
        }
        
        /// <summary>
        ///   Gibt die im Cache gespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QUALERIO.Pages.PageStrings", typeof(PageStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Acitivity {
            get {
                return ResourceManager.GetString("Acitivity", resourceCulture);
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }
        
        public static string Activities {
            get {
                return ResourceManager.GetString("Activities", resourceCulture);
            }
        }
        
        public static string AddFile {
            get {
                return ResourceManager.GetString("AddFile", resourceCulture);
            }
        }
        
        public static string AddFolder {
            get {
                return ResourceManager.GetString("AddFolder", resourceCulture);
            }
        }
        
        public static string AddQUALERIO {
            get {
                return ResourceManager.GetString("AddQUALERIO", resourceCulture);
            }
        }
        
        public static string ADKAddOnNeeded {
            get {
                return ResourceManager.GetString("ADKAddOnNeeded", resourceCulture);
            }
        }
        
        public static string AgentError {
            get {
                return ResourceManager.GetString("AgentError", resourceCulture);
            }
        }
        
        public static string AgentErrorTitle {
            get {
                return ResourceManager.GetString("AgentErrorTitle", resourceCulture);
            }
        }
        
        public static string Analysis {
            get {
                return ResourceManager.GetString("Analysis", resourceCulture);
            }
        }
        
        public static string AnalyzeOnly {
            get {
                return ResourceManager.GetString("AnalyzeOnly", resourceCulture);
            }
        }
        
        public static string AndFiles {
            get {
                return ResourceManager.GetString("AndFiles", resourceCulture);
            }
        }
        
        public static string BuyNow {
            get {
                return ResourceManager.GetString("BuyNow", resourceCulture);
            }
        }
        
        public static string CalculatingEstimatedTime {
            get {
                return ResourceManager.GetString("CalculatingEstimatedTime", resourceCulture);
            }
        }
        
        public static string CalculatingEstimatedTimeFailed {
            get {
                return ResourceManager.GetString("CalculatingEstimatedTimeFailed", resourceCulture);
            }
        }
        
        public static string CalculatingFiles {
            get {
                return ResourceManager.GetString("CalculatingFiles", resourceCulture);
            }
        }
        
        public static string CheckingforUpdates {
            get {
                return ResourceManager.GetString("CheckingforUpdates", resourceCulture);
            }
        }
        
        public static string ChooseAll {
            get {
                return ResourceManager.GetString("ChooseAll", resourceCulture);
            }
        }
        
        public static string Chosenmethod {
            get {
                return ResourceManager.GetString("Chosenmethod", resourceCulture);
            }
        }
        
        public static string Clean {
            get {
                return ResourceManager.GetString("Clean", resourceCulture);
            }
        }
        
        public static string CleanUp {
            get {
                return ResourceManager.GetString("CleanUp", resourceCulture);
            }
        }
        
        public static string ContinueStop {
            get {
                return ResourceManager.GetString("ContinueStop", resourceCulture);
            }
        }
        
        public static string Controlcenter {
            get {
                return ResourceManager.GetString("Controlcenter", resourceCulture);
            }
        }
        
        public static string DangerousFiles {
            get {
                return ResourceManager.GetString("DangerousFiles", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string days {
            get {
                return ResourceManager.GetString("days", resourceCulture);
            }
        }
        
        public static string DaysLeft {
            get {
                return ResourceManager.GetString("DaysLeft", resourceCulture);
            }
        }
        
        public static string Del_Browserdata {
            get {
                return ResourceManager.GetString("Del_Browserdata", resourceCulture);
            }
        }
        
        public static string Del_drives {
            get {
                return ResourceManager.GetString("Del_drives", resourceCulture);
            }
        }
        
        public static string Del_files {
            get {
                return ResourceManager.GetString("Del_files", resourceCulture);
            }
        }
        
        public static string Del_free_space {
            get {
                return ResourceManager.GetString("Del_free_space", resourceCulture);
            }
        }
        
        public static string Del_win_prog_data {
            get {
                return ResourceManager.GetString("Del_win_prog_data", resourceCulture);
            }
        }
        
        public static string DelReport {
            get {
                return ResourceManager.GetString("DelReport", resourceCulture);
            }
        }
        
        public static string DescBrowser {
            get {
                return ResourceManager.GetString("DescBrowser", resourceCulture);
            }
        }
        
        public static string DescBrowser1 {
            get {
                return ResourceManager.GetString("DescBrowser1", resourceCulture);
            }
        }
        
        public static string DescBrowser2 {
            get {
                return ResourceManager.GetString("DescBrowser2", resourceCulture);
            }
        }
        
        public static string DescChooseMethod {
            get {
                return ResourceManager.GetString("DescChooseMethod", resourceCulture);
            }
        }
        
        public static string DescChooseMethodOrGoBack {
            get {
                return ResourceManager.GetString("DescChooseMethodOrGoBack", resourceCulture);
            }
        }
        
        public static string DescDrives {
            get {
                return ResourceManager.GetString("DescDrives", resourceCulture);
            }
        }
        
        public static string DescFiles {
            get {
                return ResourceManager.GetString("DescFiles", resourceCulture);
            }
        }
        
        public static string DescFileshredder {
            get {
                return ResourceManager.GetString("DescFileshredder", resourceCulture);
            }
        }
        
        public static string DescFreeSpace {
            get {
                return ResourceManager.GetString("DescFreeSpace", resourceCulture);
            }
        }
        
        public static string DescMethods {
            get {
                return ResourceManager.GetString("DescMethods", resourceCulture);
            }
        }
        
        public static string DescMethods1 {
            get {
                return ResourceManager.GetString("DescMethods1", resourceCulture);
            }
        }
        
        public static string DescMethods2 {
            get {
                return ResourceManager.GetString("DescMethods2", resourceCulture);
            }
        }
        
        public static string DescPE {
            get {
                return ResourceManager.GetString("DescPE", resourceCulture);
            }
        }
        
        public static string DescProgress {
            get {
                return ResourceManager.GetString("DescProgress", resourceCulture);
            }
        }
        
        public static string DescProSettings {
            get {
                return ResourceManager.GetString("DescProSettings", resourceCulture);
            }
        }
        
        public static string DescReports {
            get {
                return ResourceManager.GetString("DescReports", resourceCulture);
            }
        }
        
        public static string DescScan {
            get {
                return ResourceManager.GetString("DescScan", resourceCulture);
            }
        }
        
        public static string DescSettings {
            get {
                return ResourceManager.GetString("DescSettings", resourceCulture);
            }
        }
        
        public static string DescSetTotalErase {
            get {
                return ResourceManager.GetString("DescSetTotalErase", resourceCulture);
            }
        }
        
        public static string DescUpdate {
            get {
                return ResourceManager.GetString("DescUpdate", resourceCulture);
            }
        }
        
        public static string DescWinProg {
            get {
                return ResourceManager.GetString("DescWinProg", resourceCulture);
            }
        }
        
        public static string done {
            get {
                return ResourceManager.GetString("done", resourceCulture);
            }
        }
        
        public static string DontStop {
            get {
                return ResourceManager.GetString("DontStop", resourceCulture);
            }
        }
        
        public static string DoUpgrade {
            get {
                return ResourceManager.GetString("DoUpgrade", resourceCulture);
            }
        }
        
        public static string DragDrop {
            get {
                return ResourceManager.GetString("DragDrop", resourceCulture);
            }
        }
        
        public static string duration {
            get {
                return ResourceManager.GetString("duration", resourceCulture);
            }
        }
        
        public static string ErrorOccuredTryADK {
            get {
                return ResourceManager.GetString("ErrorOccuredTryADK", resourceCulture);
            }
        }
        
        public static string ErrorOccuredTryFallback {
            get {
                return ResourceManager.GetString("ErrorOccuredTryFallback", resourceCulture);
            }
        }
        
        public static string estTime {
            get {
                return ResourceManager.GetString("estTime", resourceCulture);
            }
        }
        
        public static string ExtractNET1 {
            get {
                return ResourceManager.GetString("ExtractNET1", resourceCulture);
            }
        }
        
        public static string ExtractNET2 {
            get {
                return ResourceManager.GetString("ExtractNET2", resourceCulture);
            }
        }
        
        public static string ExtractNET3 {
            get {
                return ResourceManager.GetString("ExtractNET3", resourceCulture);
            }
        }
        
        public static string FallbackFailed {
            get {
                return ResourceManager.GetString("FallbackFailed", resourceCulture);
            }
        }
        
        public static string FilesFolders {
            get {
                return ResourceManager.GetString("FilesFolders", resourceCulture);
            }
        }
        
        public static string FinishedBoot {
            get {
                return ResourceManager.GetString("FinishedBoot", resourceCulture);
            }
        }
        
        public static string For {
            get {
                return ResourceManager.GetString("For", resourceCulture);
            }
        }
        
        public static string GetConsitentNET {
            get {
                return ResourceManager.GetString("GetConsitentNET", resourceCulture);
            }
        }
        
        public static string GettingInformations {
            get {
                return ResourceManager.GetString("GettingInformations", resourceCulture);
            }
        }
        
        public static string HeaderDelWinProgData {
            get {
                return ResourceManager.GetString("HeaderDelWinProgData", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string HelpInfo {
            get {
                return ResourceManager.GetString("HelpInfo", resourceCulture);
            }
        }
        
        public static string HideLog {
            get {
                return ResourceManager.GetString("HideLog", resourceCulture);
            }
        }
        
        public static string hours {
            get {
                return ResourceManager.GetString("hours", resourceCulture);
            }
        }
        
        public static string ImportFailed {
            get {
                return ResourceManager.GetString("ImportFailed", resourceCulture);
            }
        }
        
        public static string ImportNET {
            get {
                return ResourceManager.GetString("ImportNET", resourceCulture);
            }
        }
        
        public static string ImportReport {
            get {
                return ResourceManager.GetString("ImportReport", resourceCulture);
            }
        }
        
        public static string installADK {
            get {
                return ResourceManager.GetString("installADK", resourceCulture);
            }
        }
        
        public static string Kachel_Analysis {
            get {
                return ResourceManager.GetString("Kachel_Analysis", resourceCulture);
            }
        }
        
        public static string Kachel_Analysis_Header {
            get {
                return ResourceManager.GetString("Kachel_Analysis_Header", resourceCulture);
            }
        }
        
        public static string Kachel_Del_Browserdata {
            get {
                return ResourceManager.GetString("Kachel_Del_Browserdata", resourceCulture);
            }
        }
        
        public static string Kachel_Del_Browserdata_Header {
            get {
                return ResourceManager.GetString("Kachel_Del_Browserdata_Header", resourceCulture);
            }
        }
        
        public static string Kachel_Del_drives {
            get {
                return ResourceManager.GetString("Kachel_Del_drives", resourceCulture);
            }
        }
        
        public static string Kachel_Del_drives_Header {
            get {
                return ResourceManager.GetString("Kachel_Del_drives_Header", resourceCulture);
            }
        }
        
        public static string Kachel_Del_files {
            get {
                return ResourceManager.GetString("Kachel_Del_files", resourceCulture);
            }
        }
        
        public static string Kachel_Del_files_Header {
            get {
                return ResourceManager.GetString("Kachel_Del_files_Header", resourceCulture);
            }
        }
        
        public static string Kachel_Del_free_space {
            get {
                return ResourceManager.GetString("Kachel_Del_free_space", resourceCulture);
            }
        }
        
        public static string Kachel_Del_free_space_Header {
            get {
                return ResourceManager.GetString("Kachel_Del_free_space_Header", resourceCulture);
            }
        }
        
        public static string Kachel_Del_win_prog_data {
            get {
                return ResourceManager.GetString("Kachel_Del_win_prog_data", resourceCulture);
            }
        }
        
        public static string Kachel_Del_win_prog_data_Header {
            get {
                return ResourceManager.GetString("Kachel_Del_win_prog_data_Header", resourceCulture);
            }
        }
        
        public static string left {
            get {
                return ResourceManager.GetString("left", resourceCulture);
            }
        }
        
        public static string LessThan {
            get {
                return ResourceManager.GetString("LessThan", resourceCulture);
            }
        }
        
        public static string LoadBoot {
            get {
                return ResourceManager.GetString("LoadBoot", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string MethodChooser {
            get {
                return ResourceManager.GetString("MethodChooser", resourceCulture);
            }
        }
        
        public static string minutes {
            get {
                return ResourceManager.GetString("minutes", resourceCulture);
            }
        }
        
        public static string MoreInfo {
            get {
                return ResourceManager.GetString("MoreInfo", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NoADK {
            get {
                return ResourceManager.GetString("NoADK", resourceCulture);
            }
        }
        
        public static string NoAdminWarning {
            get {
                return ResourceManager.GetString("NoAdminWarning", resourceCulture);
            }
        }
        
        public static string NoAntiTracking {
            get {
                return ResourceManager.GetString("NoAntiTracking", resourceCulture);
            }
        }
        
        public static string NoBrowserSelected {
            get {
                return ResourceManager.GetString("NoBrowserSelected", resourceCulture);
            }
        }
        
        public static string NoLicenseWarning {
            get {
                return ResourceManager.GetString("NoLicenseWarning", resourceCulture);
            }
        }
        
        public static string NoRestart {
            get {
                return ResourceManager.GetString("NoRestart", resourceCulture);
            }
        }
        
        public static string NoScaringUnderPE {
            get {
                return ResourceManager.GetString("NoScaringUnderPE", resourceCulture);
            }
        }
        
        public static string NoSupportedBrowser {
            get {
                return ResourceManager.GetString("NoSupportedBrowser", resourceCulture);
            }
        }
        
        public static string Note {
            get {
                return ResourceManager.GetString("Note", resourceCulture);
            }
        }
        
        public static string NothingSelected {
            get {
                return ResourceManager.GetString("NothingSelected", resourceCulture);
            }
        }
        
        public static string NotInstalled {
            get {
                return ResourceManager.GetString("NotInstalled", resourceCulture);
            }
        }
        
        public static string NoTrialNotRegistered {
            get {
                return ResourceManager.GetString("NoTrialNotRegistered", resourceCulture);
            }
        }
        
        public static string NoTrialWarning {
            get {
                return ResourceManager.GetString("NoTrialWarning", resourceCulture);
            }
        }
        
        public static string NotSupported {
            get {
                return ResourceManager.GetString("NotSupported", resourceCulture);
            }
        }
        
        public static string NoUpdateAvailable {
            get {
                return ResourceManager.GetString("NoUpdateAvailable", resourceCulture);
            }
        }
        
        public static string NoUpdateAvailableButUpgrade {
            get {
                return ResourceManager.GetString("NoUpdateAvailableButUpgrade", resourceCulture);
            }
        }
        
        public static string of {
            get {
                return ResourceManager.GetString("of", resourceCulture);
            }
        }
        
        public static string OnlyAvailableWithLicense {
            get {
                return ResourceManager.GetString("OnlyAvailableWithLicense", resourceCulture);
            }
        }
        
        public static string OpenReport {
            get {
                return ResourceManager.GetString("OpenReport", resourceCulture);
            }
        }
        
        public static string OtherInstanceOpen {
            get {
                return ResourceManager.GetString("OtherInstanceOpen", resourceCulture);
            }
        }
        
        public static string Pass {
            get {
                return ResourceManager.GetString("Pass", resourceCulture);
            }
        }
        
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        public static string PEPage {
            get {
                return ResourceManager.GetString("PEPage", resourceCulture);
            }
        }
        
        public static string PrepareAbortQuestion {
            get {
                return ResourceManager.GetString("PrepareAbortQuestion", resourceCulture);
            }
        }
        
        public static string PrepareBoot {
            get {
                return ResourceManager.GetString("PrepareBoot", resourceCulture);
            }
        }
        
        public static string PreparingPEFailed {
            get {
                return ResourceManager.GetString("PreparingPEFailed", resourceCulture);
            }
        }
        
        public static string ProcessingFailed {
            get {
                return ResourceManager.GetString("ProcessingFailed", resourceCulture);
            }
        }
        
        public static string ProgressTitle {
            get {
                return ResourceManager.GetString("ProgressTitle", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Registered {
            get {
                return ResourceManager.GetString("Registered", resourceCulture);
            }
        }
        
        public static string RegisterNow {
            get {
                return ResourceManager.GetString("RegisterNow", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        public static string RestartAndStartPEQuestion {
            get {
                return ResourceManager.GetString("RestartAndStartPEQuestion", resourceCulture);
            }
        }
        
        public static string RestartNow {
            get {
                return ResourceManager.GetString("RestartNow", resourceCulture);
            }
        }
        
        public static string RestartRequestedByVelmeLio {
            get {
                return ResourceManager.GetString("RestartRequestedByVelmeLio", resourceCulture);
            }
        }
        
        public static string RunningTasks {
            get {
                return ResourceManager.GetString("RunningTasks", resourceCulture);
            }
        }
        
        public static string SaveReport {
            get {
                return ResourceManager.GetString("SaveReport", resourceCulture);
            }
        }
        
        public static string ScanNow {
            get {
                return ResourceManager.GetString("ScanNow", resourceCulture);
            }
        }
        
        public static string ScanNowBtn {
            get {
                return ResourceManager.GetString("ScanNowBtn", resourceCulture);
            }
        }
        
        public static string SEbookmarks {
            get {
                return ResourceManager.GetString("SEbookmarks", resourceCulture);
            }
        }
        
        public static string SEcache {
            get {
                return ResourceManager.GetString("SEcache", resourceCulture);
            }
        }
        
        public static string seconds {
            get {
                return ResourceManager.GetString("seconds", resourceCulture);
            }
        }
        
        public static string SEcookies {
            get {
                return ResourceManager.GetString("SEcookies", resourceCulture);
            }
        }
        
        public static string SEdownloads {
            get {
                return ResourceManager.GetString("SEdownloads", resourceCulture);
            }
        }
        
        public static string SEhistory {
            get {
                return ResourceManager.GetString("SEhistory", resourceCulture);
            }
        }
        
        public static string SEpasswords {
            get {
                return ResourceManager.GetString("SEpasswords", resourceCulture);
            }
        }
        
        public static string SEpreferences {
            get {
                return ResourceManager.GetString("SEpreferences", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string ShowLog {
            get {
                return ResourceManager.GetString("ShowLog", resourceCulture);
            }
        }
        
        public static string ShowReport {
            get {
                return ResourceManager.GetString("ShowReport", resourceCulture);
            }
        }
        
        public static string ShowSelectedItems {
            get {
                return ResourceManager.GetString("ShowSelectedItems", resourceCulture);
            }
        }
        
        public static string ShowUnp {
            get {
                return ResourceManager.GetString("ShowUnp", resourceCulture);
            }
        }
        
        public static string ShutDown {
            get {
                return ResourceManager.GetString("ShutDown", resourceCulture);
            }
        }
        
        public static string ShutDownNoSave {
            get {
                return ResourceManager.GetString("ShutDownNoSave", resourceCulture);
            }
        }
        
        public static string ShutDownNowQuestion {
            get {
                return ResourceManager.GetString("ShutDownNowQuestion", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string StartPrepareBoot {
            get {
                return ResourceManager.GetString("StartPrepareBoot", resourceCulture);
            }
        }
        
        public static string StopNow {
            get {
                return ResourceManager.GetString("StopNow", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Timeleft {
            get {
                return ResourceManager.GetString("Timeleft", resourceCulture);
            }
        }
        
        public static string ToDeleteBrowser {
            get {
                return ResourceManager.GetString("ToDeleteBrowser", resourceCulture);
            }
        }
        
        public static string ToDeleteChosen {
            get {
                return ResourceManager.GetString("ToDeleteChosen", resourceCulture);
            }
        }
        
        public static string ToDeleteObjects {
            get {
                return ResourceManager.GetString("ToDeleteObjects", resourceCulture);
            }
        }
        
        public static string TotalErase {
            get {
                return ResourceManager.GetString("TotalErase", resourceCulture);
            }
        }
        
        public static string Trial2GBWarning {
            get {
                return ResourceManager.GetString("Trial2GBWarning", resourceCulture);
            }
        }
        
        public static string TrialVersion {
            get {
                return ResourceManager.GetString("TrialVersion", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string UnhandeledFreeSpace {
            get {
                return ResourceManager.GetString("UnhandeledFreeSpace", resourceCulture);
            }
        }
        
        public static string UnloadBoot {
            get {
                return ResourceManager.GetString("UnloadBoot", resourceCulture);
            }
        }
        
        public static string Update_Info {
            get {
                return ResourceManager.GetString("Update_Info", resourceCulture);
            }
        }
        
        public static string UpdateAvailable {
            get {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        
        public static string UpdateCheck {
            get {
                return ResourceManager.GetString("UpdateCheck", resourceCulture);
            }
        }
        
        public static string UpdatedRequired {
            get {
                return ResourceManager.GetString("UpdatedRequired", resourceCulture);
            }
        }
        
        public static string WaitForAction {
            get {
                return ResourceManager.GetString("WaitForAction", resourceCulture);
            }
        }
        
        public static string WarningDrivesWillBeDeleted {
            get {
                return ResourceManager.GetString("WarningDrivesWillBeDeleted", resourceCulture);
            }
        }
        
        public static string WarningDriveWillBeDeleted {
            get {
                return ResourceManager.GetString("WarningDriveWillBeDeleted", resourceCulture);
            }
        }
        
        public static string YouAreSave {
            get {
                return ResourceManager.GetString("YouAreSave", resourceCulture);
            }
        }
    }
}
