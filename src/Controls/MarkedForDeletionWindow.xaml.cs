/*
 * Shows a dialog bound to a TaskCollectionViewModel and builds that model's collections on a
 * BackgroundWorker thread so the window stays responsive. A progress element is shown when the
 * work starts and hidden when it completes, both through the dispatcher. Mouse-wheel scrolling is
 * handled by hand, and several grid events force the arrow cursor.
 */
namespace QUALERIO.Controls {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public partial class MarkedForDeletionWindow : Window {
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private TaskCollectionViewModel model = null;
        public MarkedForDeletionWindow() {

            InitializeComponent();
            try {
                Owner = MainWindow.main;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch (Exception) {
                Topmost = true;
                var intendedPos = Helper.GetPos(this);
                Top = intendedPos.X;
                Left = intendedPos.Y;
            }
            // The model becomes the DataContext before the worker starts, so the bindings resolve
            // to the same instance that CreateCollections fills.
            model = new TaskCollectionViewModel();
            DataContext = model;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            if (!backgroundWorker.IsBusy) {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            Helper.LoadWindowButtonsAndTitle(this, false, false);
            Mouse.OverrideCursor = Cursors.Arrow;
        }


        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
            // DoWork runs off the UI thread, so the progress element is changed only through a
            // queued dispatcher call at ContextIdle priority.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => {
                this.Progressparent.Visibility = Visibility.Visible;
            }));
            model.CreateCollections();
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => {
                this.Progressparent.Visibility = Visibility.Hidden;
            }));
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, and the window closes right away without
        /// waiting for CreateCollections to return.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            backgroundWorker.CancelAsync();
            Close();
        }

        private void MainContent_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            var scrollViewer = (ScrollViewer)sender;
            // A positive Delta, from turning the wheel away from the user, lowers the offset: at
            // offset 300, one 120-unit notch gives 180. Marking the event handled stops it from
            // reaching inner controls that would scroll again.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// These three handlers each reset any override cursor to the arrow while the pointer is
        /// over the grid or a row.
        /// </summary>
        private void Dg_MouseEnter(object sender, MouseEventArgs e) {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void DataGridRow_MouseEnter(object sender, MouseEventArgs e) {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void DataGridRow_MouseDown(object sender, MouseButtonEventArgs e) {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
