/*
 * Holds the display model for a report view. A Report owns a list of DataGroup sections, each
 * DataGroup holds DataItem rows, and InfoRow carries label/value pairs shown beside them.
 * DataGroup and DataItem raise PropertyChanged for collapse, visibility and analyse flags, so a
 * bound view can follow them. Each item filters against a lowercased copy of its value and picks a
 * status bitmap from the main window according to its failed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using QUALERIO.Function;
using QUALERIO.Function.Xml;
using QUALERIO.Function.Properties;

namespace QUALERIO.QUALERIOReport {
    #region Report

    /// <summary>
    /// A label/value pair; the constructor starts both strings empty rather than null and Separator
    /// false.
    /// </summary>
    public class InfoRow {
        public InfoRow() {
            Label = "";
            Data = "";
            Separator = false;
        }
        public string Label { get; set; }
        public string Data { get; set; }
        public bool Separator { get; set; }
    }

    public class Report {
        public Report() {
            Name = "";
        }
        /// <summary>
        /// Recomputed on every read by summing each group's ItemCount, not Count, so it reflects
        /// whatever counts the groups were given. The private setter discards its value, and
        /// DataGroups must be assigned before this is read.
        /// </summary>
        public int ItemCount {
            get { return this.ItemCount = getItemcount(); }
            private set { }
        }
        private int getItemcount() {
            int n = 0;
            foreach (DataGroup g in DataGroups) {
                n += g.ItemCount;
            }
            return n;
        }
        public string Type { get; set; }
        public string Name { get; set; }
        public List<DataGroup> DataGroups { get; set; }
        /// <summary>
        /// Both hand out the report's groups.
        /// </summary>
        public System.Collections.IEnumerable MoveNext() {
            return DataGroups;
        }
        public System.Collections.IEnumerable GetEnumerator() {
            return DataGroups;
        }
    }

    public class DataGroup: INotifyPropertyChanged {
        /// <summary>
        /// DataHeaders and DataItems are left unassigned here, so callers must supply DataItems
        /// before AddData is used.
        /// </summary>
        public DataGroup() {
            Title = "";
            ItemCount = 0;
            IsCollapsed = false;
        }
        public string Title { get; set; }
        /// <summary>
        /// Set by the caller, this can differ from Count, which AddData keeps equal to the number
        /// of items actually added.
        /// </summary>
        public int ItemCount { get; set; }
        public List<string> DataHeaders { get; set; }
        public List<DataItem> DataItems { get; set; }
        private bool _isCollapsed;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count { get; private set; }
        public bool IsBold { get; set; }
        public bool ShowHint { get; set; }

        public bool IsCollapsed { get { return _isCollapsed; } set { _isCollapsed = value; OnPropertyChanged("IsCollapsed"); } }
        public bool IsCollapsable { get; set; }
        public void AddData(DataItem item) { DataItems.Add(item); Count = DataItems.Count; }
        protected virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
    }

    public class DataItem : INotifyPropertyChanged {
        private string _dataValue;
        private string _result;
        private string _searchStr;
        private bool _isAnalyse;
        private bool _isShown = true;

        public DataItem(string item, string result, bool _failed, bool isanalyse) {
            DataValue = item; failed = _failed; isAnalyse = isanalyse; Result = result;
        }
        /// <summary>
        /// Each assignment rebuilds the search string as the lowercased value plus a trailing
        /// space, e.g. "C:\Temp\A.TXT" gives "c:\temp\a.txt ", which Filter searches.
        /// </summary>
        public string DataValue { get { return _dataValue; } set { _dataValue = value; _searchStr = ""; _searchStr += (_dataValue.ToLower() + " "); } }
        public string Result { get { return _result; } set { _result = value; } }
        public bool IsShown { get { return _isShown; } set { _isShown = value; OnPropertyChanged("IsShown"); } }
        public bool isAnalyse { get { return _isAnalyse; } set { _isAnalyse = value; OnPropertyChanged("isAnalyse"); } }
        public bool failed { get; set; }

        /// <summary>
        /// Picks the OkSmall bitmap when failed is false and the ErrorSmall bitmap when it is true,
        /// using an index parsed from a resource string into the main window's StatusBitmaps. If
        /// the parse or lookup throws, the image stays null and null is returned.
        /// </summary>
        public BitmapSource ImgSource
        {
            get
            {
                try
                {
                    BitmapSource myImage = null;
                    if (!failed)
                    {
                        try
                        {
                            myImage = MainWindow.main.StatusBitmaps[int.Parse(Properties.Resources.OkSmall)];

                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    if (failed)
                    {
                        try
                        {
                            myImage = MainWindow.main.StatusBitmaps[int.Parse(Properties.Resources.ErrorSmall)];
                        }
                        catch (Exception ex)
                        {
                        }
                    }


                    return myImage;
                }
                catch (Exception e)
                {
                }
                return null;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Case-insensitive substring match: "TEMP" matches the example above, and because of the
        /// trailing space a query like "txt " also matches a value ending in txt.
        /// </summary>
        public void Filter(string text) { IsShown = _searchStr.Contains(text.ToLower()); }
        protected virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
    }

    #endregion
}
