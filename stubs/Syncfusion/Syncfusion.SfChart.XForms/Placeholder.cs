// Stand-in for Syncfusion.SfChart.XForms: only the namespace, which the app declares as an xmlns and never uses.
namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Placeholder: the app declares this namespace but uses nothing from it.
    /// </summary>
    public static class ChartPlaceholder
    {
    }
}
