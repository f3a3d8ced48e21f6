/*
 * Turns the tasks marked for execution into groups of display lines for a WPF list.
 * CreateCollections swaps in a new Tasks collection, walks every marked task, and picks how to
 * label its targets by the task's name or parent. Results go into nested Task groups, each holding
 * Item lines. A single static lock guards Tasks and every group's Items, and WPF is told to use
 * it. The ToggleTask command flips a group's collapsed state.
 */
using FunctionCore;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Data;

namespace QUALERIO
{
    internal class TaskCollectionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every view model and every nested Task.AddData lock on the same object.
        /// Registering it with EnableCollectionSynchronization makes WPF take this lock while it
        /// reads the bound collection.
        /// </summary>
        private static object _syncLock = new object();

        #region Properties
        /// <summary>
        /// The setter raises no notification. CreateCollections replaces this collection, so it
        /// raises PropertyChanged for Tasks by hand at the end.
        /// </summary>
        public ObservableCollection<Task> Tasks { get; set; }

        public ICommand ToggleTask { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Creates a new instance of <see cref="TaskCollectionViewModel"/> class.
        /// </summary>
        public TaskCollectionViewModel()
        {
            Tasks = new ObservableCollection<Task>();
            // The command parameter is the bound group. Flipping IsCollapsed raises that group's
            // own PropertyChanged, so only its view updates.
            ToggleTask = new RelayCommand<Task>(task =>
            {
                task.IsCollapsed = !task.IsCollapsed;
            });

            // This must happen before the collection is bound. Otherwise WPF would not take the
            // lock when the collection changes from another thread.
            BindingOperations.EnableCollectionSynchronization(Tasks, _syncLock);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Builds the collections that later fill the ItemsControl in the GUI.
        /// </summary>
        public void CreateCollections()
        {
            // A new collection is created on every call, so groups from an earlier call are not
            // carried over. It is filled off the UI thread, under the same lock as the first one.
            Tasks = new ObservableCollection<Task>();
            BindingOperations.EnableCollectionSynchronization(Tasks, _syncLock);

            // The order of MarkedForExecution sets the order of the groups. The branches below
            // compare task names or parents, and a task that matches none of them adds nothing.
            foreach (BaseTask task in Function.TasksToExecute.MarkedForExecution)
            {
                if (task.Name == Function.Task.DeleteFilesFoldersTask.Instance.Name)
                {
                    // One group per delete-files task, with one line per target holding the raw
                    // object path.
                    Task taskForObservableCollection = new Task(task.Name, new ObservableCollection<Item>());

                    foreach (XmlFileSystemObject fsObject in task.PredefinedAndUserTargetObjects)
                    {
                        taskForObservableCollection.AddData(new Item() { Path = fsObject.ObjectPath });
                    }

                    lock (_syncLock)
                    {
                        Tasks.Add(taskForObservableCollection);
                    }
                }

                else if (task.Name == Function.Task.DiskEraseTask.Instance.Name)
                {
                    Task taskForObservableCollection = new Task(task.Name, new ObservableCollection<Item>());

                    foreach (XmlFileSystemObject fsObject in task.PredefinedAndUserTargetObjects)
                    {
                        if (fsObject.ObjectType == XmlFileSystemObjectType.VOLUME)
                        {
                            // Volume label, for example ObjectName "C:" with DriveNumber 0 gives
                            // "C: (Disk 0)". Targets that are neither volumes nor partitions are
                            // skipped.
                            taskForObservableCollection.AddData(new Item() { Path = fsObject.ObjectName + " (Disk " + fsObject.DriveNumber + ")" });
                        }
                        else if (fsObject.ObjectType == XmlFileSystemObjectType.PARTITION)
                        {
                            // Partition label, for example DriveNumber 1 with ObjectName "E:"
                            // gives "Disk 1: E:".
                            taskForObservableCollection.AddData(new Item() { Path = "Disk " + fsObject.DriveNumber + ": " + fsObject.ObjectName });
                        }
                    }

                    lock (_syncLock)
                    {
                        Tasks.Add(taskForObservableCollection);
                    }
                }
                else if (task.Name == Function.Task.FreeSpaceWipingTask.Instance.Name)
                {
                    // Uses the same volume and partition labels as the disk erase branch.
                    Task taskForObservableCollection = new Task(task.Name, new ObservableCollection<Item>());

                    foreach (XmlFileSystemObject fsObject in task.PredefinedAndUserTargetObjects)
                    {
                        if (fsObject.ObjectType == XmlFileSystemObjectType.VOLUME)
                        {
                            taskForObservableCollection.AddData(new Item() { Path = fsObject.ObjectName + " (Disk " + fsObject.DriveNumber + ")" });
                        }
                        else if (fsObject.ObjectType == XmlFileSystemObjectType.PARTITION)
                        {
                            taskForObservableCollection.AddData(new Item() { Path = "Disk " + fsObject.DriveNumber + ": " + fsObject.ObjectName });
                        }
                    }

                    lock (_syncLock)
                    {
                        Tasks.Add(taskForObservableCollection);
                    }
                }

                else if ((task.Parent == Function.Task.DeleteWindowsAndAppFilesTask.Instance))
                {
                    Task taskForFKCollection = new Task(task.Name, new ObservableCollection<Item>());
                    // A single summary line counts the task's targets, for example 12 targets
                    // gives "12 " followed by the header text.
                    taskForFKCollection.AddData(new Item() { Path = task.PredefinedAndUserTargetObjects.Count + " " + Pages.PageStrings.Kachel_Del_files_Header });
                    if (!Tasks.Contains(taskForFKCollection))
                    {
                        lock (_syncLock)
                        {
                            Tasks.Add(taskForFKCollection);
                        }
                    }
                }
                else if ((task.Parent == Function.Task.DeleteInternetFilesTask.Instance))
                {
                    bool wasInserted = false;
                    Task taskForFKCollection = new Task(task.Name, new ObservableCollection<Item>());
                    // Child tasks of the internet-files task that share a name go into one group.
                    // Each one adds its own program line to a group that already exists.
                    foreach (Task inCollection in Tasks)
                    {
                        if (inCollection.Name == task.Name)
                        {
                            // For example, program "X" with 5 targets gives "X (5 " + header +
                            // ")".
                            inCollection.AddData(new Item() { Path = task.ProgramName + " (" + task.PredefinedAndUserTargetObjects.Count + " " + Pages.PageStrings.Kachel_Del_files_Header + ")" });
                            wasInserted = true;
                        }
                    }
                    // No group with this name exists yet, so the first matching child creates it.
                    if (!wasInserted)
                    {
                        taskForFKCollection.AddData(new Item() { Path = task.ProgramName + " (" + task.PredefinedAndUserTargetObjects.Count + " " + Pages.PageStrings.Kachel_Del_files_Header + ")" });
                        if (!Tasks.Contains(taskForFKCollection))
                        {
                            lock (_syncLock)
                            {
                                Tasks.Add(taskForFKCollection);
                            }
                        }
                    }
                }
            }
            // The window bound the collection made before this one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Tasks)));
        #endregion
        }

        #region events
        /// <summary>
        /// Raised only from CreateCollections, telling the binding that Tasks now points to a new
        /// collection.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region nested classes
        public class Task : INotifyPropertyChanged
        {
            private bool _isCollapsed;
            private bool _isSelected;


            #region Properties
            public string Name { get; set; }

            public ObservableCollection<Item> Items { get; set; }

            /// <summary>
            /// Set only by AddData, so it equals Items.Count after the most recent add. A change to
            /// Count raises no notification.
            /// </summary>
            public int Count { get; private set; }

            public bool IsCollapsed
            {
                get { return _isCollapsed; }

                set
                {
                    _isCollapsed = value;
                    // The string must match the property name for WPF bindings to pick up the
                    // change.
                    OnPropertyChanged("IsCollapsed");
                }
            }
            #endregion

            #region constructors
            public Task(string name, ObservableCollection<Item> items)
            {
                Items = items;
                // Going through the property raises PropertyChanged, but nothing has subscribed
                // yet. Groups start expanded.
                IsCollapsed = false;
                Name = name;
            }
            #endregion


            #region public methods
            public void AddData(Item item)
            {
                // Uses the outer class's static lock, the same one that guards Tasks.
                lock (_syncLock)
                {
                    if (!Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                }
                // Read after the lock is released.
                Count = Items.Count;
            }
            #endregion

            #region protected methods
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            #region events
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
        }

        public class Item : INotifyPropertyChanged
        {
            #region private fields
            /// <summary>
            /// Lines start visible until something sets IsShown to false.
            /// </summary>
            private bool _isShown = true;
            #endregion

            #region properties
            public string Path { get; set; }

            public bool IsShown
            {
                get { return _isShown; }

                set
                {
                    _isShown = value;
                    // The string must match the property name for bindings on IsShown to refresh.
                    OnPropertyChanged("IsShown");
                }
            }
            #endregion

            #region protected methods
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            #region events
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
        }
        #endregion
    }
}
