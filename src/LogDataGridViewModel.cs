/*
 * Feeds the status grid shown during erase operations. Each row carries a success flag, message,
 * task status and timestamp, and picks a small status bitmap from MainWindow by its flag. Two
 * UpdateLogDatagridRow overloads filter messages before appending them; duplicate filtering
 * applies only when Settings.Default.TotalErase is false or AmIPE or AmIBlueCon returns true. All
 * appends take the static lock that is also registered for WPF collection synchronization.
 */
using QUALERIO.Function.Engine.Controller;
using QUALERIO.Function;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using QUALERIO.Function.Task;
using QUALERIO.Function.Properties;
using FunctionCore;

namespace QUALERIO
{
    /// <summary>
    /// Das ViewModel für das DataGrid, welches bei Start des Löschvorgangs zur Anzeige kommt.
    /// </summary>
    class LogDataGridViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static lock shared by every instance, with WPF binding and with the locked Add calls
        /// below.
        /// </summary>
        private static readonly object _syncLock = new object();
        /// <summary>
        /// Representation einer DataGridRow.
        /// </summary>
        public class LogDataGridViewRow : INotifyPropertyChanged
        { 
            private LastPage.TaskStatus _progressStatus;
            public LogDataGridViewRow(bool result, string message, LastPage.TaskStatus progressStatus, DateTime date)
            {
                Result = result;
                _progressStatus = progressStatus;
                Message = message;
                Date = date;
            }
            internal LastPage.TaskStatus ProgressStatus { get { return _progressStatus; } set { _progressStatus = value; } }
            public string Message { get; set; }
            public DateTime Date { get; set; }
            /// <summary>
            /// The resource strings OkSmall and ErrorSmall are parsed as integer indexes into
            /// MainWindow.main.StatusBitmaps. A parse failure, a bad index or a missing main window
            /// yields null instead of an exception.
            /// </summary>
            public BitmapSource ImgSource
            {
                get
                {
                    try
                    {
                        BitmapSource result = null;
                        if (Result)
                        {
                            try
                            {
                                result = MainWindow.main.StatusBitmaps[Int32.Parse(QUALERIO.Properties.Resources.OkSmall)];
                            }
                            catch (Exception) { };
                        }
                        if (!Result)
                        {
                            try
                            {
                                result = MainWindow.main.StatusBitmaps[Int32.Parse(QUALERIO.Properties.Resources.ErrorSmall)];
                            }
                            catch (Exception) { };
                        }
                        return result;
                    }
                    catch (Exception) { };
                    return null;
                }
            }
            public bool Result { get; set; }
            
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

            /// <summary>
            /// Registers the collection with the shared lock so rows added from worker threads can
            /// update the bound grid.
            /// </summary>
            public LogDataGridViewModel()
            {
                this.LogMessages = new ObservableCollection<LogDataGridViewRow>();
                BindingOperations.EnableCollectionSynchronization(this.LogMessages, _syncLock);
            }

        /// <summary>
        /// Die ItemSource für das DataGrid welches auf der LastPage der Disk- Löschoperationen den Status anzeigt
        /// </summary>
        public ObservableCollection<LogDataGridViewRow> LogMessages { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public methods
        /// <summary>
        /// Fügt dem LogDataGrid eine DataGridRow hinzu.
        /// </summary>
        /// <param name="result">True or false</param>
        /// <param name="message">Text für die Tabellenspalte "Message"</param>
        /// <param name="taskStatus">Idle, InProgress or Done</param>
        /// <param name="date">Row's time of creation</param>
        public void AddRow(bool result, string message, LastPage.TaskStatus taskStatus , DateTime date)
        {
            // The lock matches the one registered with BindingOperations, so the UI does not read
            // the collection while it grows.
            lock (_syncLock) {
            this.LogMessages.Add(new LogDataGridViewRow(
                result: result, message: message, progressStatus: taskStatus, date: date));
            }
        }
        /// <summary>
        /// Aktualisiert die Tabelle mit Löschstatus, wobei Duplikate vermieden werden.
        /// </summary>
        /// <param name="progress"></param>
        public void UpdateLogDatagridRow(QUALERIO.Function.Engine.Controller.EngineProgressEventArgs.EngineProgress progress)
        {
            // Progress events without a grid message add nothing.
            if (string.IsNullOrEmpty(progress.DataGridLogMessage))
                return;
            // A progress event that announces a new next row yields InProgress; any other event
            // yields Idle.
            LastPage.TaskStatus status = progress.DataGridNextRowIsNewRow ? LastPage.TaskStatus.InProgress : LastPage.TaskStatus.Idle;
            // Once a FreeSpaceWipingTask has passed 1000 errors, its failing messages are dropped,
            // while successful ones still pass through.
            if (progress.ErrorCount > 1000 && (progress.Task is FreeSpaceWipingTask) && progress.Result == false)
                return;
            // While a FreeSpaceWipingTask's error count is exactly 1000, the TooManyErrors row is
            // added in place of the incoming message, whatever its result.
            if (progress.ErrorCount == 1000 && progress.Task is FreeSpaceWipingTask)
            {
                lock (_syncLock)
                {
                    LogMessages.Add(new LogDataGridViewRow(result : false, message : Strings.TooManyErrors, progressStatus: status, date: System.DateTime.Now));
                }
                return;
            }
            LogDataGridViewRow row = new LogDataGridViewRow(progress.Result, progress.DataGridLogMessage, status, System.DateTime.Now);
            int max = this.LogMessages.Count;
            
                // The last three rows are compared by message and result, clamped with Math.Max.
                // With only one row, all three indexes are 0. The last row is also compared by
                // substring in either direction, ignoring result. For example, if the last row is
                // "Erasing disk 1", then "Erasing disk 1 done" is skipped.
                if (max > 0 && (!Settings.Default.TotalErase || FunctionCore.Helper.AmIPE() || FunctionCore.Helper.AmIBlueCon()))
                {
                    {
                        //do NOT update messages that equal (don't prevent duplicates, if auto job is running)
                        if (this.LogMessages[Math.Max(0, max - 3)].Message == row.Message && this.LogMessages[Math.Max(0, max - 3)].Result == row.Result
                            || this.LogMessages[Math.Max(0, max - 2)].Message == row.Message && this.LogMessages[Math.Max(0, max - 2)].Result == row.Result 
                            || this.LogMessages[Math.Max(0, max - 1)].Message == row.Message && this.LogMessages[Math.Max(0, max - 1)].Result == row.Result
                            || this.LogMessages[Math.Max(0, max - 1)].Message.Contains(row.Message) || row.Message.Contains(this.LogMessages[Math.Max(0, max - 1)].Message))
                            {
                        return;
                        }
                    }
                }
                lock (_syncLock)
                {
                    this.LogMessages.Add(row);
                }
        }
        /// <summary>
        /// Aktualisiert die Tabelle mit angegebener Statusmeldung, wobei Duplikate vermieden werden.
        /// </summary>
        /// <param name="DataGridLogMessage">Statusmeldung</param>
        /// <param name="result">True or false</param>
        public void UpdateLogDatagridRow(string DataGridLogMessage, bool result)
        {
            if (string.IsNullOrEmpty(DataGridLogMessage))
                return;
            // Rows from this overload are always marked InProgress.
            LastPage.TaskStatus status = LastPage.TaskStatus.InProgress;
            LogDataGridViewRow row = new LogDataGridViewRow(result, DataGridLogMessage, status, System.DateTime.Now);
                // Unlike the progress overload, every existing row is compared, and only exact
                // matches of message and result are skipped. The settings test sits inside the
                // loop, so when it is false the loop runs to the end without returning.
                foreach (LogDataGridViewRow item in this.LogMessages)
                {
                    if (!Settings.Default.TotalErase || FunctionCore.Helper.AmIPE() || FunctionCore.Helper.AmIBlueCon())
                    {
                        if ((item.Message == row.Message) && (item.Result == row.Result))
                        {   
                            return;
                        }
                    }
                }
                lock (_syncLock)
                {
                    this.LogMessages.Add(row);
                }
        }
        #endregion
    }
}
