// Stand-in for Syncfusion.SfDataGrid.XForms (SfDataGrid): a headless data grid. It holds its rows, columns, sort and
// group descriptions, group summaries and selection; GetRows gives the display order, TapRow selects a row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    /// <summary>
    /// How columns share the grid's width.
    /// </summary>
    public enum ColumnSizer
    {
        None,
        Star,
        Auto,
        SizeToHeader
    }

    /// <summary>
    /// How many group columns may be set.
    /// </summary>
    public enum GroupingMode
    {
        Single
    }

    /// <summary>
    /// A headless data grid: rows from ItemsSource, shown through Columns, ordered by the group and sort descriptions.
    /// </summary>
    public class SfDataGrid : Xamarin.Forms.View
    {
        /// <summary>Bindable ItemsSource.</summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);

        /// <summary>Bindable SelectedItem.</summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfDataGrid), null, BindingMode.TwoWay);

        /// <summary>Creates an empty grid.</summary>
        public SfDataGrid()
        {
            View = new CollectionViewAdv(null);
        }

        /// <summary>Raised after TapRow changed the selection.</summary>
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        /// <summary>The rows (an IEnumerable).</summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The last selected row, or null.</summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>The selected rows, in the order they were selected.</summary>
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>None, Single or Multiple.</summary>
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

        /// <summary>The view over ItemsSource, passed to SummaryRecordEntry.GetSummaryDisplayText.</summary>
        public ICollectionViewAdv View { get; private set; }

        /// <summary>The columns shown.</summary>
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        /// <summary>The columns rows are grouped by.</summary>
        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();

        /// <summary>The columns rows are sorted by.</summary>
        public ObservableCollection<SortColumnDescription> SortColumnDescriptions { get; } = new ObservableCollection<SortColumnDescription>();

        /// <summary>Summary rows shown for each group.</summary>
        public ObservableCollection<GridGroupSummaryRow> GroupSummaryRows { get; } = new ObservableCollection<GridGroupSummaryRow>();

        /// <summary>Whether columns are made from the row type.</summary>
        public bool AutoGenerateColumns { get; set; } = true;

        /// <summary>Height of the header row.</summary>
        public double HeaderRowHeight { get; set; } = 50;

        /// <summary>Height of each row.</summary>
        public double RowHeight { get; set; } = 50;

        /// <summary>Whether groups can be expanded and collapsed.</summary>
        public bool AllowGroupExpandCollapse { get; set; }

        /// <summary>Whether groups start expanded.</summary>
        public bool AutoExpandGroups { get; set; } = true;

        /// <summary>Default sizing of the columns.</summary>
        public ColumnSizer ColumnSizer { get; set; }

        /// <summary>Colours of the grid.</summary>
        public DataGridStyle GridStyle { get; set; } = new DataGridStyle();

        /// <summary>Whether a grouped column stays visible.</summary>
        public bool ShowColumnWhenGrouped { get; set; }

        /// <summary>Grouping mode.</summary>
        public GroupingMode GroupingMode { get; set; }

        /// <summary>Group caption format, e.g. "{Key} - {ItemsCount} Items".</summary>
        public string GroupCaptionTextFormat { get; set; }

        /// <summary>
        /// Taps the row at index of GetRows(): Single mode replaces the selection, Multiple mode toggles the row in
        /// SelectedItems, None does nothing. Raises SelectionChanged.
        /// </summary>
        public void TapRow(int index)
        {
            var rows = GetRows();
            if (index < 0 || index >= rows.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), $"The grid has {rows.Count} rows.");
            }
            object item = rows[index];
            if (SelectionMode == SelectionMode.None)
            {
                return;
            }
            if (SelectionMode == SelectionMode.Multiple)
            {
                if (SelectedItems.Remove(item))
                {
                    SelectedItem = SelectedItems.LastOrDefault();
                }
                else
                {
                    SelectedItems.Add(item);
                    SelectedItem = item;
                }
            }
            else
            {
                SelectedItems.Clear();
                SelectedItems.Add(item);
                SelectedItem = item;
            }
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }

        /// <summary>
        /// The rows in display order: by each group column (its key, or its raw value when SortGroupRecords is set),
        /// then by the sort descriptions. A sort description on a group column sets that group's direction.
        /// </summary>
        public IList<object> GetRows()
        {
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            IOrderedEnumerable<object> ordered = null;
            foreach (var group in GroupColumnDescriptions)
            {
                bool descending = SortColumnDescriptions.Any(s => s.ColumnName == group.ColumnName && s.SortDirection == ListSortDirection.Descending);
                Func<object, object> key = group.SortGroupRecords
                    ? (Func<object, object>)(row => View.GetPropertyValue(row, group.ColumnName))
                    : (row => GetGroupKey(row, group));
                ordered = OrderBy(ordered, items, key, descending);
            }
            foreach (var sort in SortColumnDescriptions)
            {
                ordered = OrderBy(ordered, items, row => View.GetPropertyValue(row, sort.ColumnName), sort.SortDirection == ListSortDirection.Descending);
            }
            return ordered != null ? ordered.ToList() : items;
        }

        /// <summary>
        /// One summary entry per group (by the first group column) and per summary row that has summary columns, in
        /// display order.
        /// </summary>
        public IList<SummaryRecordEntry> GetGroupSummaries()
        {
            var entries = new List<SummaryRecordEntry>();
            var group = GroupColumnDescriptions.FirstOrDefault();
            if (group == null)
            {
                return entries;
            }
            foreach (var records in GetRows().GroupBy(row => GetGroupKey(row, group)))
            {
                foreach (var summaryRow in GroupSummaryRows.Where(r => r.SummaryColumns.Count > 0))
                {
                    entries.Add(new SummaryRecordEntry(records.Key, records.ToList(), summaryRow));
                }
            }
            return entries;
        }

        /// <summary>
        /// Text of a summary entry: its row's Title with each "{Name}" replaced by that summary's display text, or the
        /// display texts of its columns joined by spaces when there is no title.
        /// </summary>
        public string GetSummaryText(SummaryRecordEntry entry)
        {
            var columns = entry.SummaryRow.SummaryColumns.ToList();
            string title = entry.SummaryRow.Title;
            if (string.IsNullOrEmpty(title))
            {
                return string.Join(" ", columns.Select(c => entry.GetSummaryDisplayText(c.Name, View)));
            }
            foreach (var column in columns)
            {
                title = title.Replace("{" + column.Name + "}", entry.GetSummaryDisplayText(column.Name, View));
            }
            return title;
        }

        /// <summary>
        /// Text of a cell: the value at the column's MappingName, formatted with its Format; empty for null.
        /// </summary>
        public string GetCellText(object row, GridColumn column)
        {
            object value = View.GetPropertyValue(row, column.MappingName);
            if (value is IFormattable formattable && !string.IsNullOrEmpty(column.Format))
            {
                return formattable.ToString(column.Format, CultureInfo.CurrentCulture);
            }
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The cell of a template column for a row: the CellTemplate's content (a View, or a ViewCell's View), with the
        /// row as BindingContext and the grid as Parent. Null when the column has no template.
        /// </summary>
        public Xamarin.Forms.View GetCellView(object row, GridTemplateColumn column)
        {
            object content = column.CellTemplate?.CreateContent();
            var view = content as Xamarin.Forms.View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = row;
                view.Parent = this;
            }
            return view;
        }

        private object GetGroupKey(object row, GroupColumnDescription group)
        {
            // A converter gets the whole record and returns the key.
            return group.Converter != null
                ? group.Converter.Convert(row, typeof(object), null, CultureInfo.CurrentCulture)
                : View.GetPropertyValue(row, group.ColumnName);
        }

        private static IOrderedEnumerable<object> OrderBy(IOrderedEnumerable<object> ordered, IEnumerable<object> items, Func<object, object> key, bool descending)
        {
            var comparer = ValueComparer.Instance;
            if (ordered == null)
            {
                return descending ? items.OrderByDescending(key, comparer) : items.OrderBy(key, comparer);
            }
            return descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            grid.View = new CollectionViewAdv(newValue as IEnumerable);
            grid.SelectedItems.Clear();
            grid.SelectedItem = null;
        }

        /// <summary>Compares cell values: nulls first, same-type comparables by value, anything else by text.</summary>
        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }
                if (x.GetType() == y.GetType() && x is IComparable comparable)
                {
                    return comparable.CompareTo(y);
                }
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }
    }

    /// <summary>
    /// Event data of SfDataGrid.SelectionChanged.
    /// </summary>
    public class GridSelectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Colours of a grid. Apps derive their own styles from it.
    /// </summary>
    public class DataGridStyle
    {
        /// <summary>Background of every other row.</summary>
        public Color AlternatingRowColor { get; set; } = Color.Default;
    }
}
