using System;
using System.Globalization;
using Xamarin.Forms;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.SfDataGrid.XForms;

namespace PelvoFen.Converters
{
    /// <summary>
    /// Converter used to format group summaries.
    /// </summary>
    public class GroupSummaryConverter : IValueConverter
    {
        /// <summary>
        /// Convert method to format the "qty" group summary as a counted label.
        /// </summary>
        /// <param name="value">value represent the group summary record entry.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">parameter represent the Syfdatagrid instance.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Returns the string value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a SummaryRecordEntry, including null, yields null, leaving the
            // summary text empty.
            if (value != null && value is SummaryRecordEntry summaryRecordEntry)
            {
                // The converter parameter must be the SfDataGrid; any other object throws an
                // InvalidCastException here.
                var grid = (SfDataGrid)parameter;
                // "qty" must match the summary column name defined on the grid, or no summary text
                // is found.
                string summaryValue = summaryRecordEntry.GetSummaryDisplayText("qty", grid.View);
                
                // For example, a group whose qty summary displays 12 shows "Counted: 12".
                return "Counted: " + summaryValue;
            }
            return null;
        }

        /// <summary>
        /// Unused.
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>Returns null.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
