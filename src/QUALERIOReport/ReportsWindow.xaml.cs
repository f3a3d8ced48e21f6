/*
 * Shows one loaded report, lets the user search it, print it as paged text or export it to an xlsx
 * file filled from a template. The constructor makes a view model from the report path as data
 * context and wires one background worker that both the print and save buttons start; printItNow
 * decides which job it runs. The worker dims the content, does the export off the UI thread and
 * hands UI work back through the Dispatcher, and the completed handler restores opacity,
 * IsNotProcessing and the flag. Static helpers find buttons and scale images through the last
 * constructed window.
 */
using QUALERIO.Function.Xml;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace QUALERIO.QUALERIOReport {
	/// <summary>
	/// Interaction logic for ReportWindow.xaml
	/// </summary>
	public partial class ReportWindow : Window {
		/// <summary>
		/// Supports cancellation; its DoWork and RunWorkerCompleted handlers are attached in the
		/// constructor, and this one instance serves both print and save.
		/// </summary>
		private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

		/// <summary>
		/// The save dialog suggests this path's file name without its extension.
		/// </summary>
		private string _pathToReport;

		private readonly ReportViewModel _vm;

		private bool _findBoxShown;

		/// <summary>
		/// Holds the most recently constructed window; FindButton and TransformToPixels read it, so
		/// with several windows open they act on the last one.
		/// </summary>
		public static ReportWindow reportwindow;
		public ReportWindow(string pathToReport) {
			InitializeComponent();

			// The view model reads the report from the path; header rows, search and the printed
			// and exported data all come from it.
			_vm = new ReportViewModel(pathToReport);
			DataContext = _vm;
			_pathToReport = pathToReport;
			// Starts in save mode until the print button sets the flag.
			printItNow = false;

			reportwindow = this;

			backgroundWorker.WorkerSupportsCancellation = true;
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

			// The find box toggle is exposed as a dependency property command so bindings can
			// reach it.
			ShowFindBox = new RelayCommand(ToggleFindBox);
		}

		public Point LastPosition { get; set; }

		public Size LastSize { get; set; }

		private void Mwnd_Loaded(object sender, RoutedEventArgs e) {
			// Only the Source of the 100 by 100 image that SetImage picks by DPI is kept.
			ReportImage.Source = SetImage("ReportImage.png", 100, 100).Source;
			Helper.LoadWindowButtonsAndTitle(this, true, true);



			// Places this window at the main window's top-left corner, so MainWindow.main must
			// exist when this window loads.
			Mwnd.Top = MainWindow.main.Top;
			Mwnd.Left = MainWindow.main.Left;

			SetInfoRows();
			// When AmIBlueCon returns true, saving is disabled while printing stays available.
			if(FunctionCore.Helper.AmIBlueCon()) 
				BtnSave.IsEnabled = false;
			Mouse.OverrideCursor = Cursors.Arrow;
		}

		/// <summary>
		/// Copies header values into named text blocks by each info row's label; unknown labels are
		/// ignored, and a later row with the same label overwrites an earlier one.
		/// </summary>
		private void SetInfoRows() {
			foreach (InfoRow item in _vm.InfoRows) {
				switch (item.Label) {
					case "ProductVersion":
						Version.Text = item.Data;
						break;
					case "ComputerName":
						PCName.Text = item.Data;
						break;
					case "Username":
						User.Text = item.Data;
						break;
					case "DeleteMethod":
						Method.Text = item.Data;
						break;
					case "StartTime":
						StartTime.Text = item.Data;
						break;
					case "EndTime":
						EndTime.Text = item.Data;
						break;
					case "StatusString":
						Status.Text = item.Data;
						break;
					case "Status":
						// Any status other than Success, FAILED or NotAllAction turns the status
						// text black; those three keep the colour they already had.
						if(item.Data != XmlReportStatus.Success.ToString() && item.Data != XmlReportStatus.FAILED.ToString() && item.Data != XmlReportStatus.NotAllAction.ToString())
							Status.Foreground = new SolidColorBrush(Colors.Black);
						break;
					default:
						break;
				}
			}
		}

		public ICommand ShowFindBox {
			get {
				return (ICommand)GetValue(ShowFindBoxProperty);
			}
			set { SetValue(ShowFindBoxProperty, value); }
		}

		public static readonly DependencyProperty ShowFindBoxProperty =
			DependencyProperty.Register("ShowFindBox", typeof(ICommand),
			typeof(ReportWindow), new PropertyMetadata(null));

		private void TbFind_TextChanged(object sender, TextChangedEventArgs e) {
			// Each text change reruns the search in the view model, including an empty string
			// after clearing.
			_vm.Find(TbFind.Text);
		}

		/// <summary>
		/// Opening the find box focuses its text box; closing it clears the text, which through
		/// TextChanged runs Find with an empty string.
		/// </summary>
		private void ToggleFindBox() {
			_findBoxShown = !_findBoxShown;
			FindBox.Visibility = _findBoxShown ? Visibility.Visible : Visibility.Collapsed;
			if(_findBoxShown) {
				TbFind.Focus();
			}
			else {
				TbFind.Text = "";
			}
		}

		private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
			//hide the IsShown property
			if(e.PropertyName == "IsShown") {
				// Cancelling generation keeps the IsShown property out of the grid's columns.
				e.Cancel = true;
			}
		}

		private void BtnCancel_OnClick(object sender, RoutedEventArgs e) {
			// Only requests cancellation; DoWork checks CancellationPending between steps, so a
			// step already running still finishes. IsNotProcessing is reset at once, not at
			// completion.
			if(backgroundWorker.IsBusy) {
				backgroundWorker.CancelAsync();
			}
			_vm.IsNotProcessing = true;
		}

		private void BtnClear_OnClick(object sender, RoutedEventArgs e) {
			// Emptying the text raises TextChanged, which runs Find with an empty string.
			TbFind.Text = "";
		}
		/// <summary>
		/// Picks the worker's job: true prints, false exports to xlsx; the completed handler sets
		/// it back to false after each run.
		/// </summary>
		private bool printItNow;
		private void BtnPrint_OnClick(object sender, RoutedEventArgs e) {
			// Set before the busy check, so a click while a job runs starts no print and the
			// completed handler clears the flag again.
			printItNow = true;
			if(!backgroundWorker.IsBusy) {
				_vm.IsNotProcessing = false;
				if(!backgroundWorker.IsBusy) {
					backgroundWorker.RunWorkerAsync();
				}
			}
		}

		private void BtnSave_OnClick(object sender, RoutedEventArgs e) {
			// For analyser reports ScanPage.keepReport is set to true, even when the worker is
			// busy and no export starts.
			if(_vm.CurrentReport.Type == "XmlAnalyserReportTask") {
				ScanPage.keepReport = true;
			}
			if(!backgroundWorker.IsBusy) {
				_vm.IsNotProcessing = false;
				// printItNow stays false here, so the worker takes the xlsx export path.
				backgroundWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Runs on the UI thread and restores the opacity, the enabled buttons and the print flag
		/// even after a cancel. A job that failed is logged and shown.
		/// </summary>
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// e.Error is set only when DoWork threw; an exception inside Generate is caught in
			// DoWork and does not arrive here.
			if (e.Error != null) {
				FunctionCore.Helper.LogException(e.Error);
				ErrorForm error = new ErrorForm(ReportStrings.ErrorOccured);
				error.Show();
			}
			// Queued at Render priority, after the dimming DoWork queued at the same priority.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => {
				MainContent.Opacity = 1;
			}));
			_vm.IsNotProcessing = true;
			printItNow = false;
		}
		System.IO.StreamReader reader;
		string strToPrint;

		/// <summary>
		/// Runs on a worker thread, so every UI change is queued through the Dispatcher. Printing
		/// is queued to the UI thread too, so DoWork returns right after queuing it and completion
		/// does not wait for the print.
		/// </summary>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
			// Each early return leaves e.Cancel unset, so a cancelled job completes like a normal
			// one with no error.
			if (backgroundWorker.CancellationPending) {
				return;
			}
			// RunWorkerCompleted sets the opacity back to 1.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => {
				MainContent.Opacity = 0.1;
			}));

			if (printItNow) {
				if (backgroundWorker.CancellationPending) {
					return;
				}

				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { PrintFile(); }));
			} else if (!printItNow) {
				// The relative template path is resolved against the current working directory.
				ClosedXML.Report.XLTemplate xlT = new ClosedXML.Report.XLTemplate(@"ReportTemplate.xlsx");


				Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
					ProgressText.Text = ReportStrings.GeneratingFile;
				}));

				// Each header value is added along with its localized title variable, and the
				// template needs both names. Location and signature stand in the report only
				// where the settings asked for them.
				xlT.AddVariable("Location", string.Empty);
				xlT.AddVariable("Signature", string.Empty);
				// Labels without a case add nothing; the Status row is not exported, only
				// StatusString.
				foreach (InfoRow item in _vm.InfoRows) {
					if (backgroundWorker.CancellationPending) {
						return;
					}
					switch (item.Label) {
						case "ProductVersion":
							xlT.AddVariable("Version", item.Data);
							xlT.AddVariable("VersionTitle", ReportStrings.Version);
							break;
						case "Username":
							xlT.AddVariable("User", item.Data);
							xlT.AddVariable("UserTitle", ReportStrings.User);
							break;
						case "ComputerName":
							xlT.AddVariable("PCName", item.Data);
							xlT.AddVariable("PCNameTitle", ReportStrings.PCName);
							break;
						case "StartTime":
							xlT.AddVariable("StartTime", item.Data);
							xlT.AddVariable("StartTimeTitle", ReportStrings.StartTime);
							break;
						case "EndTime":
							xlT.AddVariable("EndTime", item.Data);
							xlT.AddVariable("EndTimeTitle", ReportStrings.EndTime);
							break;
						case "DeleteMethod":
							xlT.AddVariable("Method", item.Data);
							xlT.AddVariable("MethodTitle", ReportStrings.Method);
							break;
						case "StatusString":
							xlT.AddVariable("Status", item.Data);
							xlT.AddVariable("StatusTitle", ReportStrings.Status);
							break;
						case "Location":
						case "Signature":
							xlT.AddVariable(item.Label, item.Data);
							break;
						default:
							break;
					}
				}

				if (backgroundWorker.CancellationPending) {
					return;
				}

				//Insert data into template
				xlT.AddVariable(_vm.CurrentReport);

				//Generate output
				try {
					// Template parse errors are only logged and the export goes on to the save
					// dialog; an exception is logged and ends the job before the dialog opens.
					ClosedXML.Report.XLGenerateResult result = xlT.Generate();
					if (result.HasErrors) {
						foreach (ClosedXML.Report.TemplateError item in result.ParsingErrors) {
							FunctionCore.ServiceInterface.WriteToLog("XLSX Report could not be created:" + item.Message);
						}
					}
				} catch (Exception e1) {
					FunctionCore.Helper.LogException(e1);
					return;
				}


				if (backgroundWorker.CancellationPending) {
					return;
				}

				if (backgroundWorker.CancellationPending) {
					return;
				}
				// The dialog is made and shown on the UI thread, over this window, while the worker
				// waits.
				Microsoft.Win32.SaveFileDialog saveFileDialog = null;
				// Cancelling the dialog returns false, so nothing is saved, but the template is
				// still disposed.
				bool? fileChosen = Dispatcher.Invoke(() => {
					saveFileDialog = new Microsoft.Win32.SaveFileDialog();
					saveFileDialog.DefaultExt = "*.xlsx";
					saveFileDialog.Filter = "Excel 2010 |*.xlsx";
					saveFileDialog.AddExtension = true;
					// Opens in the ReportsFolder setting with the report's name as file name; a
					// report scan1.xml suggests scan1.
					saveFileDialog.InitialDirectory = QUALERIO.Function.Properties.Settings.Default.ReportsFolder;
					saveFileDialog.FileName = Path.GetFileNameWithoutExtension(_pathToReport);
					return saveFileDialog.ShowDialog(this);
				});
				if (fileChosen == true) {
					Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
						ProgressText.Text = ReportStrings.SavingFile;
					}));

					// An exception thrown here reaches the completed handler as e.Error, which
					// logs it and shows the error form.
					xlT.SaveAs(saveFileDialog.FileName);
				}

				xlT.Dispose();
			} else {
				ErrorForm error = new ErrorForm(ReportStrings.ErrorOccured);
				error.Show();
			}
		}

		/// <summary>
		/// Runs on the UI thread. Builds a FixedDocument of text blocks, header rows first, then
		/// each group's title and items, starting a new page when a block's inline count reaches
		/// 55. Exceptions are logged, not shown.
		/// </summary>
		private void PrintFile() {
			System.Windows.Controls.PrintDialog PrintDialog1 = new System.Windows.Controls.PrintDialog();
			if (PrintDialog1.ShowDialog() == true) {

				try {
					FixedDocument fixedDocument = new FixedDocument();


					List<TextBlock> txtB = new List<TextBlock>();
					// Pages take the printer's printable area; each text block is 80 units
					// narrower than that.
					fixedDocument.DocumentPaginator.PageSize = new Size(PrintDialog1.PrintableAreaWidth, PrintDialog1.PrintableAreaHeight);
					List<FixedPage> fixedPages = new List<FixedPage>();
					TextBlock temp = new TextBlock();
					Style style = this.FindResource("TBPrintStyle") as Style;
					temp.Style = style;
					temp.Width = PrintDialog1.PrintableAreaWidth - 80;

					#region infos
					foreach (InfoRow item in _vm.InfoRows) {
						// Only these labels print, with the raw label as title; unlike the export,
						// Status is printed here instead of StatusString.
						if (item.Label == "ProductVersion" || item.Label == "Username" || item.Label == "ComputerName" || item.Label == "StartTime" || item.Label == "EndTime" || item.Label == "DeleteMethod" || item.Label == "Status") {
							temp.Inlines.Add(item.Label + "   ");
							temp.Inlines.Add(item.Data + Environment.NewLine);
						}
					}
					#endregion



					temp.Inlines.Add(Environment.NewLine);

					#region report data
					foreach (DataGroup item in _vm.Groups) {
						// The leading line break puts a blank line before each group title.
						string test = Environment.NewLine + item.Title;

						temp.Inlines.Add(new Run() { FontWeight = System.Windows.FontWeights.Regular, Text = test });

						temp.Inlines.Add(Environment.NewLine);

						foreach (DataItem item2 in item.DataItems) {
							temp.Inlines.Add(item2.DataValue + Environment.NewLine);
							// A non-empty result gets its own line between runs of asterisks.
							if (item2.Result != null && item2.Result != "") {
								temp.Inlines.Add("******************* " + item2.Result + " *******************" + Environment.NewLine);
							}
							// The limit counts inlines, not text lines: each header row and group
							// title adds two, each item one, or two with a result. The check
							// follows each item, so a page closes at 55 or slightly above, e.g. 54
							// plus a title and an item gives 57.
							if (temp.Inlines.Count >= 55) {
								FixedPage fp = new FixedPage();
								txtB.Add(temp);
								fp.Children.Add(txtB[txtB.Count - 1]);
								fp.Width = fixedDocument.DocumentPaginator.PageSize.Width;
								fp.Height = fixedDocument.DocumentPaginator.PageSize.Height;
								PageContent pageContent = new PageContent();
								((System.Windows.Markup.IAddChild)pageContent).AddChild(fp);
								fixedDocument.Pages.Add(pageContent);
								// The next page starts with a fresh block of the same style and
								// width.
								temp = new TextBlock();
								temp.Style = style;
								temp.Width = PrintDialog1.PrintableAreaWidth - 80;
							}
						}
					}
					#endregion

					// The leftover block becomes the last page only when it holds text, so a page
					// filled by the last item is not followed by an empty one.
					if (temp.Text != "" && temp.Text != null) {
						FixedPage fp = new FixedPage();
						fp.Width = fixedDocument.DocumentPaginator.PageSize.Width;
						fp.Height = fixedDocument.DocumentPaginator.PageSize.Height;
						fp.Children.Add(temp);
						PageContent pageContent = new PageContent();
						((System.Windows.Markup.IAddChild)pageContent).AddChild(fp);
						fixedDocument.Pages.Add(pageContent);
					}

					// The second argument is the job description shown in the print queue.
					PrintDialog1.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)fixedDocument).DocumentPaginator, "test");
				} catch (Exception e) {
					FunctionCore.Helper.LogException(e);
				}
			}
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
			if (e.ChangedButton == MouseButton.Left) {
				// DragMove needs the left button held, so only that button moves the window.
				DragMove();
			}
		}

		/// <summary>
		/// When maximized, the window fills the work area minus 20 units in width and content takes
		/// the height left after the info panel and bottom border. Otherwise content gets the
		/// window height minus 70 and both panels, only when positive: a 600 high window with a 150
		/// panel and 50 border gives 330.
		/// </summary>
		private void Mwnd_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (Mwnd.WindowState == WindowState.Maximized) {
				MainContent.Height = System.Windows.SystemParameters.WorkArea.Height - GeneralInfoPanel.ActualHeight - BottomBorder.ActualHeight;
				Mwnd.Height = System.Windows.SystemParameters.WorkArea.Height;
				Mwnd.Width = System.Windows.SystemParameters.WorkArea.Width - 20;
				return;
			}
			if ((Mwnd.Height - 30 - 40 - GeneralInfoPanel.ActualHeight - BottomBorder.ActualHeight) > 0)
				MainContent.Height = Mwnd.Height - 30 - 40 - GeneralInfoPanel.ActualHeight - BottomBorder.ActualHeight;
		}

		/// <summary>
		/// Collects every button under the last constructed window and returns the one named Name.
		/// findButton returns 404 when no name matches; an index past the list's end throws and the
		/// catch returns null.
		/// </summary>
		public static Button FindButton(string Name) {
			try {
				Allbuttons = GetVisualChildCollection<Button>(reportwindow);
				return Allbuttons[findButton(Name, Allbuttons)];
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Uses the 144dpi folder when 96 units map to more than 96 device pixels, else the 96dpi
		/// folder, both under Resources beside the executing assembly. At a 1.5 scale 96 units give
		/// 144 pixels, so the 144dpi image is chosen.
		/// </summary>
		public static Image SetImage(string ResourceName, int height, int width) {
			Image Bild = new Image();
			Bild.Height = height;
			Bild.Width = width;
			int pixelX;
			int pixelY;
			TransformToPixels(96, 96, out pixelX, out pixelY);
			if (pixelX > 96) {
				Bild.Source = new BitmapImage(new Uri(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Resources\\144dpi\\" + ResourceName, UriKind.Absolute));

				return Bild;
			} else {
				Bild.Source = new BitmapImage(new Uri(Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Resources\\96dpi\\" + ResourceName, UriKind.Absolute));
				return Bild;
			}
		}

		/// <summary>
		/// Refilled by each FindButton call.
		/// </summary>
		static List<Button> Allbuttons;
		/// <summary>
		/// Returns the zero-based index of the first button whose Name equals name, or 404 when
		/// none matches.
		/// </summary>
		public static int findButton(string name, List<Button> Allbuttons) {
			int count = -1;
			foreach (Button item in Allbuttons) {
				count++;
				if (name == item.Name) {
					return count;
				}
			}
			return (404);
		}

		/// <summary>
		/// Raised by OnReady after each collection pass; with no subscribers the null-conditional
		/// call does nothing.
		/// </summary>
		public static event ReadyEventHandler ready;

		public static void OnReady() {
			ready?.Invoke();
		}

		public static List<T> GetVisualChildCollection<T>(object parent) where T : System.Windows.DependencyObject {
			List<T> visualCollection = new List<T>();
			GetVisualChildCollection<T>(parent as System.Windows.DependencyObject, visualCollection);
			// The list is created just above and is never null, so ready fires on every call.
			if(visualCollection!=null)
				OnReady();
			return visualCollection;
		}

		/// <summary>
		/// Depth-first walk: a matching child is added before its descendants, and matching
		/// children are still searched further, so the list follows visual tree order.
		/// </summary>
		public static void GetVisualChildCollection<T>(System.Windows.DependencyObject parent, List<T> visualCollection) where T : System.Windows.DependencyObject {
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++) {
				System.Windows.DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (child != null) {
					System.Windows.DependencyObject v = (System.Windows.DependencyObject)child;
					if (child is T) {
						visualCollection.Add(child as T);
					}
					GetVisualChildCollection(v, visualCollection);
				}
			}
		}

		/// <summary>
		/// Converts device-independent units to device pixels by the window's X and Y scale,
		/// truncating the result; at a 1.25 scale 96 units give 120 pixels. When the window has no
		/// presentation source yet, a temporary HwndSource supplies the scale and is disposed.
		/// </summary>
		public static void TransformToPixels(double unitX, double unitY, out int pixelX, out int pixelY) {
			Visual ourVisual = null;
			if (reportwindow != null) {
				ourVisual = reportwindow;
			}
			Matrix transformToDevice;
			PresentationSource source = PresentationSource.FromVisual(ourVisual);
			if (source != null)
				transformToDevice = source.CompositionTarget.TransformToDevice;
			else {
				using (var src = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))

					transformToDevice = src.CompositionTarget.TransformToDevice;
			}

			pixelX = (int)(transformToDevice.M11 * unitX);
			pixelY = (int)(transformToDevice.M22 * unitY);
		}

		private void BtnClose_Click (object sender, RoutedEventArgs e) {
			this.Close();
		}
	}
}
