/*
 * Builds the report view's data from an XML report file. The constructor reads and deserializes
 * the file, then reflects over the resulting object's public properties, turning arrays of task
 * elements into collapsible DataGroup sections and non-empty plain values into InfoRow entries.
 * The XML root name chooses between two report shapes, analyser reports and regular reports.
 * Groups, InfoRows and CurrentReport are rebuilt on each read, and Find and ClearFilter then set
 * each item's IsShown across those groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Linq;
using QUALERIO.Function;
using QUALERIO.Function.Properties;
using QUALERIO.Function.Xml;

namespace QUALERIO.QUALERIOReport {
    public class ReportViewModel: INotifyPropertyChanged {
        private bool _isProcessing;
        public List<InfoRow> InfoRows { get; set; }
        public List<DataGroup> Groups { get; set; }
        public Report CurrentReport { get; set; }
        /// <summary>
        /// The constructor sets this to true once ReadXml has returned.
        /// </summary>
        public bool IsNotProcessing { get { return _isProcessing; } set { _isProcessing = value; OnPropertyChanged("IsNotProcessing"); } }
        public ICommand ToggleDataGroup { get; set; }
        public ReportViewModel(string pathToReport) {
            ReadXml(pathToReport);
            IsNotProcessing = true;
            // The command receives the group as its parameter and inverts IsCollapsed, which
            // raises PropertyChanged for that flag.
            ToggleDataGroup = new RelayCommand<DataGroup>((dataGroup) => {
                dataGroup.IsCollapsed = !dataGroup.IsCollapsed;
            });

        }
        public void ReadXml(string xmlFilePath) {
            // The reader detects the encoding from a byte order mark. The root element's local
            // name decides whether the text is deserialized as an XmlAnalyserReport or an
            // XmlReport, and the matching task type name is passed on so ParseXmlObject knows
            // which array to turn into groups.
            using (StreamReader xmlStreamReader = new StreamReader(xmlFilePath, true)) {
                XDocument xml = XDocument.Load(xmlStreamReader);
                Serializer s = new Serializer();
                if (xml.Root.Name.LocalName == "XmlAnalyserReport") {
                    XmlAnalyserReport newReport = s.Deserialize<XmlAnalyserReport>(xml.ToString());
                    ParseXmlObject(newReport, "XmlAnalyserReportTask");
                } else {
                    XmlReport newReport = s.Deserialize<XmlReport>(xml.ToString());
                    ParseXmlObject(newReport, "XmlReportTask");
                }
            }
        }
        public void Find(string text) {
            // Whitespace-only text, e.g. "  ", restores every item. Other text is passed
            // untrimmed, so " foo" only matches where that leading space is present.
            if (text.Trim() == "") {
                ClearFilter();
            } else
                Groups.ForEach(group => group.DataItems.ForEach(item => item.Filter(text)));
        }
        public void ClearFilter() { Groups.ForEach(group => group.DataItems.ForEach(item => item.IsShown = true)); }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        /// <summary>
        /// Starts by replacing InfoRows, Groups and CurrentReport, so a second read discards the
        /// previous report; null properties are skipped entirely.
        /// </summary>
        private void ParseXmlObject(object obj, string elementType) {
            List<PropertyInfo> props = new List<PropertyInfo>(obj.GetType().GetProperties());
            InfoRows = new List<InfoRow>();
            Groups = new List<DataGroup>();
            CurrentReport = new Report();
            foreach (PropertyInfo info in props) {
                object propObj = info.GetValue(obj, null);
                if (propObj != null) {
                    Type type = propObj.GetType();
                    // Arrays are always groups
                    if (type.IsArray) {
                        Type elementT = type.GetElementType();
                        if (elementT != null) {
                            // Only arrays whose element type name equals elementType become
                            // groups; other arrays are ignored.
                            if (elementT.Name == elementType) {
                                if (elementType == "XmlAnalyserReportTask") {
                                    foreach (XmlAnalyserReportTask el in (XmlAnalyserReportTask[])propObj) {
                                        DataGroup pvg;
                                        // With the Max10000Files setting on, a list of exactly
                                        // 10001 entries is treated as capped. The title then shows
                                        // one less with a plus, e.g. "Name (10000+)", while
                                        // ItemCount stays 10001 and all entries are still added.
                                        if (Settings.Default.Max10000Files && el.XMLAnalyserReportObject.Length == 10001) {
                                            pvg = new DataGroup() { Title = el.Name + " (" + (el.XMLAnalyserReportObject.Length -1) + "+)", ItemCount = el.XMLAnalyserReportObject.Length, DataHeaders = new List<string>(), DataItems = new List<DataItem>(), IsCollapsed = true, IsCollapsable = true, IsBold = el.XmlAnalyserReportTaskType == XmlAnalyserReportTaskType.Error, ShowHint = el.XmlAnalyserReportTaskType == XmlAnalyserReportTaskType.Error };
                                            Groups.Add(pvg);
                                            foreach (string item in el.XMLAnalyserReportObject) {
                                                // Analyser entries carry no result, are never marked
                                                // failed, and set isAnalyse.
                                                pvg.AddData(new DataItem(item, null, false, true));
                                            }
                                        } else {
                                            pvg = new DataGroup() { Title = el.Name + " (" + el.XMLAnalyserReportObject.Length + ")", ItemCount = el.XMLAnalyserReportObject.Length, DataHeaders = new List<string>(), DataItems = new List<DataItem>(), IsCollapsed = true, IsCollapsable = true, IsBold = el.XmlAnalyserReportTaskType == XmlAnalyserReportTaskType.Error, ShowHint = el.XmlAnalyserReportTaskType == XmlAnalyserReportTaskType.Error };
                                            Groups.Add(pvg);
                                            foreach (string item in el.XMLAnalyserReportObject) {
                                                pvg.AddData(new DataItem(item, null, false, true));
                                            }
                                        }
                                        
                                    }
                                } else {
                                    foreach (XmlReportTask el in (XmlReportTask[])propObj) {
                                        // numObj starts as the raw entry count and drops by one
                                        // for each entry with an empty ObjectName, so the title
                                        // counts only added rows. ItemCount, IsBold and
                                        // IsCollapsable use the raw count; e.g. three entries with
                                        // one unnamed give the title "Name (2)" and an ItemCount
                                        // of 3.
                                        int numObj = el.XmlReportDeletedObject == null ? 0 : el.XmlReportDeletedObject.Length;
                                        var pvg = new DataGroup() { ItemCount = numObj, DataHeaders = new List<string>(), DataItems = new List<DataItem>(), IsCollapsed = true, IsBold = numObj != 0, IsCollapsable = numObj != 0, ShowHint = false };
                                        if (el.XmlReportDeletedObject != null)
                                            foreach (XmlReportDeletedObject item in el.XmlReportDeletedObject) {
                                                // An entry counts as failed unless its message is
                                                // null, empty, or equal to Strings.SecurelyDeleted,
                                                // Strings.Successful or Strings.FreeSpaceErased.
                                                bool failed = (item.AdditionalMessage == QUALERIO.Function.Strings.SecurelyDeleted || item.AdditionalMessage == string.Empty || item.AdditionalMessage == null || item.AdditionalMessage == Strings.Successful || item.AdditionalMessage == QUALERIO.Function.Strings.FreeSpaceErased) ?
                                                    false : true;

                                                if (item.ObjectName != "")
                                                    pvg.AddData(new DataItem(item.ObjectName, item.AdditionalMessage, failed, false));
                                                else
                                                    numObj--;
                                            }
                                        pvg.Title = el.Name + " (" + numObj + ")";
                                        Groups.Add(pvg);
                                    }
                                }
                                // The new Report holds the same Groups list object. If no property
                                // matches, CurrentReport stays the empty Report created above,
                                // with no DataGroups.
                                CurrentReport = new Report() { Type = elementType, DataGroups = Groups };
                            }
                        }
                    } else {
                        // Value
                        var s = "";
                        // Any non-array value becomes an info row labelled with the property name
                        // and holding its ToString text, unless that text is empty.
                        s = propObj.ToString();
                        if (s != "") {
                            InfoRows.Add(new InfoRow() { Label = info.Name, Data = s });
                        }
                    }
                }
            }
        }
    }
}
