// Stand-in for Syncfusion.SfDataGrid.XForms (columns, descriptions, summaries): what a data grid column, a sort or
// group description and a group summary row hold.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.Data;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    /// <summary>
    /// A column of SfDataGrid: the row property it shows and how.
    /// </summary>
    public class GridColumn : BindableObject
    {
        /// <summary>Bindable HeaderText.</summary>
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(GridColumn), null);

        /// <summary>Header of the column.</summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>Property path of the row shown in the column.</summary>
        public string MappingName { get; set; }

        /// <summary>Fixed width; NaN when sized by ColumnSizer.</summary>
        public double Width { get; set; } = double.NaN;

        /// <summary>How the column is sized.</summary>
        public ColumnSizer ColumnSizer { get; set; }

        /// <summary>Alignment of the cell text.</summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>Alignment of the header text.</summary>
        public TextAlignment HeaderTextAlignment { get; set; }

        /// <summary>.NET format string of the cell values, e.g. "F2" or "MM/dd/yyyy".</summary>
        public string Format { get; set; }

        /// <summary>Font attributes of the header.</summary>
        public FontAttributes HeaderFontAttribute { get; set; }
    }

    /// <summary>
    /// A column showing the value as text.
    /// </summary>
    public class GridTextColumn : GridColumn
    {
    }

    /// <summary>
    /// A column showing a date or time value.
    /// </summary>
    public class GridDateTimeColumn : GridColumn
    {
    }

    /// <summary>
    /// A column whose cells are made from a template, with the row as BindingContext.
    /// </summary>
    public class GridTemplateColumn : GridColumn
    {
        /// <summary>Template of each cell.</summary>
        public DataTemplate CellTemplate { get; set; }
    }

    /// <summary>
    /// Groups the rows by a column, or by the key a converter makes from each row.
    /// </summary>
    public class GroupColumnDescription
    {
        /// <summary>The column grouped by.</summary>
        public string ColumnName { get; set; }

        /// <summary>Makes the group key from the whole row, when set.</summary>
        public IValueConverter Converter { get; set; }

        /// <summary>Orders groups by the column's raw value rather than by their key.</summary>
        public bool SortGroupRecords { get; set; }
    }

    /// <summary>
    /// Sorts the rows by a column.
    /// </summary>
    public class SortColumnDescription
    {
        /// <summary>The column sorted by.</summary>
        public string ColumnName { get; set; }

        /// <summary>Ascending or descending.</summary>
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// A summary row shown for each group.
    /// </summary>
    public class GridGroupSummaryRow : ISummaryRow
    {
        /// <summary>Whether the summary is shown in the row's title.</summary>
        public bool ShowSummaryInRow { get; set; }

        /// <summary>Title, where "{Name}" stands for the summary column of that name.</summary>
        public string Title { get; set; }

        /// <summary>The aggregated columns.</summary>
        public ObservableCollection<GridSummaryColumn> SummaryColumns { get; } = new ObservableCollection<GridSummaryColumn>();

        IEnumerable<ISummaryColumn> ISummaryRow.SummaryColumns
        {
            get { return SummaryColumns; }
        }
    }

    /// <summary>
    /// One aggregated column of a summary row.
    /// </summary>
    public class GridSummaryColumn : ISummaryColumn
    {
        /// <summary>Name the summary is looked up by.</summary>
        public string Name { get; set; }

        /// <summary>Property path of the rows to aggregate.</summary>
        public string MappingName { get; set; }

        /// <summary>Display format, e.g. "{Sum}".</summary>
        public string Format { get; set; }

        /// <summary>Kind of aggregate.</summary>
        public SummaryType SummaryType { get; set; }

        /// <summary>Template of the summary cell, with the SummaryRecordEntry as BindingContext.</summary>
        public DataTemplate Template { get; set; }
    }
}

namespace Syncfusion.SfDataGrid.Events
{
    /// <summary>
    /// Placeholder: the app imports this namespace but uses nothing from it.
    /// </summary>
    public static class DataGridEventsPlaceholder
    {
    }
}
