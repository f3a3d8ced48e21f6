// Stand-in for the ClosedXML.Report package, which is not served here. It fills an .xlsx template
// through ClosedXML: a cell's "{{Name}}" takes the variable Name. A defined name that names a list
// (a variable, or a property of the object added without a name) marks the rows that repeat for
// each element, where "{{item.Property}}" takes the element's property; a defined name
// "List_Inner" within them marks the rows that repeat for each element of the element's list Inner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace ClosedXML.Report
{
    public class TemplateError
    {
        internal TemplateError(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class XLGenerateResult
    {
        internal XLGenerateResult(List<TemplateError> errors)
        {
            ParsingErrors = errors;
        }

        public bool HasErrors => ParsingErrors.Any();

        public IEnumerable<TemplateError> ParsingErrors { get; }
    }

    public class XLTemplate : IDisposable
    {
        private static readonly Regex Placeholder = new Regex(@"\{\{(item\.)?(\w+)\}\}");
        private readonly XLWorkbook _workbook;
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();

        public XLTemplate(string fileName)
        {
            _workbook = new XLWorkbook(fileName);
        }

        public void AddVariable(string alias, object value) => _variables[alias] = value;

        /// <summary>
        /// Every property of the object becomes a variable of its own name.
        /// </summary>
        public void AddVariable(object value)
        {
            foreach (var property in value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                _variables[property.Name] = property.GetValue(value);
            }
        }

        public XLGenerateResult Generate()
        {
            var errors = new List<TemplateError>();
            var lists = _workbook.DefinedNames.Where(name => !name.Name.Contains('_') && _variables.TryGetValue(name.Name, out object value) && value is IEnumerable && !(value is string));
            foreach (IXLDefinedName list in lists.OrderByDescending(name => name.Ranges.First().RangeAddress.FirstAddress.RowNumber).ToList())
            {
                IXLDefinedName inner = _workbook.DefinedNames.FirstOrDefault(name => name.Name.StartsWith(list.Name + "_", StringComparison.Ordinal));
                Repeat(list.Ranges.First(), (IEnumerable)_variables[list.Name], inner, errors);
            }
            foreach (IXLCell cell in _workbook.Worksheets.SelectMany(sheet => sheet.CellsUsed()).ToList())
            {
                Fill(cell, null, errors);
            }
            return new XLGenerateResult(errors);
        }

        public void SaveAs(string file) => _workbook.SaveAs(file);

        public void Dispose() => _workbook.Dispose();

        /// <summary>
        /// Writes the template rows once for each element below them, then removes them.
        /// </summary>
        private void Repeat(IXLRange range, IEnumerable items, IXLDefinedName inner, List<TemplateError> errors)
        {
            IXLWorksheet sheet = range.Worksheet;
            int first = range.RangeAddress.FirstAddress.RowNumber, last = range.RangeAddress.LastAddress.RowNumber;
            int innerFirst = inner?.Ranges.First().RangeAddress.FirstAddress.RowNumber ?? 0, innerLast = inner?.Ranges.First().RangeAddress.LastAddress.RowNumber ?? -1;
            string innerList = inner?.Name.Substring(inner.Name.IndexOf('_') + 1);
            // Each row written: the template row it copies, and the element that fills it.
            var templateRows = new List<int>();
            var rowItems = new List<object>();
            foreach (object item in items)
            {
                for (int row = first; row <= last; row++)
                {
                    if (row < innerFirst || row > innerLast)
                    {
                        templateRows.Add(row);
                        rowItems.Add(item);
                    }
                    else if (row == innerFirst && Property(item, innerList) is IEnumerable innerItems)
                    {
                        foreach (object innerItem in innerItems)
                        {
                            for (int innerRow = innerFirst; innerRow <= innerLast; innerRow++)
                            {
                                templateRows.Add(innerRow);
                                rowItems.Add(innerItem);
                            }
                        }
                    }
                }
            }
            if (templateRows.Count > 0)
            {
                sheet.Row(last).InsertRowsBelow(templateRows.Count);
            }
            for (int i = 0; i < templateRows.Count; i++)
            {
                IXLRow target = sheet.Row(last + 1 + i);
                sheet.Row(templateRows[i]).CopyTo(target);
                foreach (IXLCell cell in target.CellsUsed())
                {
                    Fill(cell, rowItems[i], errors);
                }
            }
            sheet.Rows(first, last).Delete();
        }

        private void Fill(IXLCell cell, object item, List<TemplateError> errors)
        {
            string text = cell.GetString();
            if (!Placeholder.IsMatch(text))
            {
                return;
            }
            cell.Value = Placeholder.Replace(text, match =>
            {
                string name = match.Groups[2].Value;
                if (match.Groups[1].Success)
                {
                    return item == null ? Error(errors, "{{item." + name + "}} outside a list") : Property(item, name)?.ToString() ?? string.Empty;
                }
                return _variables.TryGetValue(name, out object value) ? value?.ToString() ?? string.Empty : Error(errors, "Unknown variable " + name);
            });
        }

        private static string Error(List<TemplateError> errors, string message)
        {
            errors.Add(new TemplateError(message));
            return string.Empty;
        }

        private static object Property(object item, string name) => item.GetType().GetProperty(name)?.GetValue(item);
    }
}
