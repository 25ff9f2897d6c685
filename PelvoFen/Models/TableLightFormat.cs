using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace PelvoFen.Models
{
    /// <summary>
    /// A light grid style: every other row is light gray.
    /// </summary>
    public class TableLightFormat : DataGridStyle
    {
        public TableLightFormat()
        {
            AlternatingRowColor = Color.LightGray;
        }
    }
}
