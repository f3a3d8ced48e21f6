using FunctionCore;
using QUALERIO.Function;
using System;

namespace QUALERIO.NavigationAction {
	/// <summary>
	/// Task for the analysis scan in the processing queue
	/// </summary>
	class AnalyserScan : NavigationBase {
		private static AnalyserScan _instance;
		/// <summary>
		/// Singleton for the AnalyserScan because it can only exist one time
		/// </summary>
		internal static AnalyserScan Instance {
			// Created on first use; the finished event is subscribed only once, so the handler is
			// never attached twice.
			get {
				if(_instance == null) {
					_instance = new AnalyserScan();
					_instance.Name = Strings.Analyse;
					_instance.Description = Strings.Analyse;
					Analyser.AnalyserFinishedWorking += Analyser_AnalyserFinishedWorking;
				}
				return _instance;
			}
		}

		/// <summary>
		/// Marks the task as stopped whenever the analyser reports it has finished, whether it
		/// completed or was cancelled.
		/// </summary>
		private static void Analyser_AnalyserFinishedWorking(object sender, Function.Analyser.AnalyserFinishedEventArgs e) {
			Instance.OnStopped();
		}


		internal static void Start() {
			// Task start + UI Enabled Control
			Instance.OnStarted();
			Analyser.AnalyserParameter parameter = new Analyser.AnalyserParameter();

			// Browser and temporary Windows data are never analysed under AmIBlueCon, whatever the
			// settings say.
			parameter.AnalyseForUndeletedInternetFiles = !FunctionCore.Helper.AmIBlueCon() && QUALERIO.Function.Properties.Settings.Default.AnalyseBrowserData;
			parameter.AnalyseForUndeletedWindowsAndAppFiles = !FunctionCore.Helper.AmIBlueCon() && QUALERIO.Function.Properties.Settings.Default.AnalyseTempWinData;
			parameter.AnalyseSettingForUnsafeDeletedFiles = SettingsClass.GetAnalyseSettingForUnsafeDeletedFiles();
			parameter.AutomaticSaveReport = QUALERIO.Function.Properties.Settings.Default.AutomaticSaveReports;
			// An empty folder is passed here.
			parameter.SaveReportFolder = String.Empty;
			// Only analyses the drive; cleaning is left to the separate deletion tasks.
			parameter.DoCleanAfterAnalyse = false;
			Analyser.StartAnalysis(parameter);
		}
		/// <summary>
		/// Stop current running task
		/// </summary>
		internal static void Stop() {
			//Stop running task
			Analyser.CancelAnalyzeProcess();
		}
	}
}
