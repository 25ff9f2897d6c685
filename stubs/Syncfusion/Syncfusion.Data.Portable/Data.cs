// Stand-in for Syncfusion.Data.Portable (Syncfusion.Data): the sort direction, summary type, collection view and
// group summary entry the data grid uses. A summary entry computes its text from the records of its group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Syncfusion.Data
{
    /// <summary>
    /// Direction of a sort.
    /// </summary>
    public enum ListSortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// How a summary column aggregates its values.
    /// </summary>
    public enum SummaryType
    {
        /// <summary>Count, Sum, Average, Min and Max over the values read as doubles.</summary>
        DoubleAggregate
    }

    /// <summary>
    /// One aggregated column of a summary row.
    /// </summary>
    public interface ISummaryColumn
    {
        /// <summary>Name the summary is looked up by.</summary>
        string Name { get; }

        /// <summary>Property path of the records to aggregate.</summary>
        string MappingName { get; }

        /// <summary>Display format, e.g. "{Sum}" or "{Average:0.0}".</summary>
        string Format { get; }

        /// <summary>Kind of aggregate.</summary>
        SummaryType SummaryType { get; }
    }

    /// <summary>
    /// A summary row: a title and the columns it aggregates.
    /// </summary>
    public interface ISummaryRow
    {
        /// <summary>Title text, where "{Name}" stands for the display text of the summary column of that name.</summary>
        string Title { get; }

        /// <summary>The aggregated columns.</summary>
        IEnumerable<ISummaryColumn> SummaryColumns { get; }
    }

    /// <summary>
    /// The records a grid shows and how their values are read.
    /// </summary>
    public interface ICollectionViewAdv
    {
        /// <summary>The source collection, as given to the grid.</summary>
        IEnumerable SourceCollection { get; }

        /// <summary>Reads a property path ("a.b.c") of a record; null when any step is missing or null.</summary>
        object GetPropertyValue(object record, string propertyPath);
    }

    /// <summary>
    /// A collection view over a source collection, reading values by reflection.
    /// </summary>
    public class CollectionViewAdv : ICollectionViewAdv
    {
        /// <summary>Creates a view over source (null means no records).</summary>
        public CollectionViewAdv(IEnumerable source)
        {
            SourceCollection = source ?? Array.Empty<object>();
        }

        /// <inheritdoc />
        public IEnumerable SourceCollection { get; }

        /// <inheritdoc />
        public object GetPropertyValue(object record, string propertyPath)
        {
            return GetValue(record, propertyPath);
        }

        /// <summary>Reads a property path ("a.b.c") of a record; null when any step is missing or null.</summary>
        public static object GetValue(object record, string propertyPath)
        {
            if (string.IsNullOrEmpty(propertyPath))
            {
                return record;
            }
            object value = record;
            foreach (string name in propertyPath.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                var property = value.GetType().GetProperty(name);
                if (property != null)
                {
                    value = property.GetValue(value);
                    continue;
                }
                var field = value.GetType().GetField(name);
                if (field == null)
                {
                    return null;
                }
                value = field.GetValue(value);
            }
            return value;
        }
    }

    /// <summary>
    /// The summary of one group: its key, its records and the summary row that aggregates them.
    /// </summary>
    public class SummaryRecordEntry
    {
        private static readonly Regex Token = new Regex(@"\{(\w+)(?::([^}]*))?\}");

        /// <summary>Creates the summary entry of one group.</summary>
        public SummaryRecordEntry(object key, IList<object> records, ISummaryRow summaryRow)
        {
            Key = key;
            Records = records;
            SummaryRow = summaryRow;
        }

        /// <summary>Key of the group.</summary>
        public object Key { get; }

        /// <summary>Records of the group.</summary>
        public IList<object> Records { get; }

        /// <summary>The summary row this entry belongs to.</summary>
        public ISummaryRow SummaryRow { get; }

        /// <summary>
        /// Display text of the summary column found by Name (or, failing that, by MappingName): its Format with each
        /// "{Count}", "{Sum}", "{Average}", "{Min}" or "{Max}" (optionally "{Sum:0.00}") replaced by the aggregate of
        /// the group's records. Empty when no such column exists.
        /// </summary>
        public string GetSummaryDisplayText(string summaryColumnName, ICollectionViewAdv view)
        {
            var columns = SummaryRow?.SummaryColumns ?? Enumerable.Empty<ISummaryColumn>();
            var column = columns.FirstOrDefault(c => c.Name == summaryColumnName)
                ?? columns.FirstOrDefault(c => c.MappingName == summaryColumnName);
            if (column == null)
            {
                return string.Empty;
            }

            var values = new List<double>();
            foreach (object record in Records ?? new List<object>())
            {
                object value = view != null ? view.GetPropertyValue(record, column.MappingName) : CollectionViewAdv.GetValue(record, column.MappingName);
                if (value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
                {
                    values.Add(number);
                }
            }

            return Token.Replace(column.Format ?? "{Sum}", match =>
            {
                double? result = Aggregate(match.Groups[1].Value, values);
                if (result == null)
                {
                    return match.Value;
                }
                string format = match.Groups[2].Success ? match.Groups[2].Value : null;
                return result.Value.ToString(format, CultureInfo.CurrentCulture);
            });
        }

        private static double? Aggregate(string name, List<double> values)
        {
            switch (name)
            {
                case "Count":
                    return values.Count;
                case "Sum":
                    return values.Sum();
                case "Average":
                    return values.Count == 0 ? 0 : values.Average();
                case "Min":
                    return values.Count == 0 ? 0 : values.Min();
                case "Max":
                    return values.Count == 0 ? 0 : values.Max();
                default:
                    return null;
            }
        }
    }
}

namespace Syncfusion.Data.Extensions
{
    /// <summary>
    /// Placeholder: the app imports this namespace but uses nothing from it.
    /// </summary>
    public static class DataExtensionsPlaceholder
    {
    }
}
