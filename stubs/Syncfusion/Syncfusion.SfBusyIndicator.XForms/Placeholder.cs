// Stand-in for Syncfusion.SfBusyIndicator.XForms: only the namespace, which the app imports and never uses.
namespace Syncfusion.SfBusyIndicator.XForms
{
    /// <summary>
    /// Placeholder: the app imports this namespace but uses nothing from it.
    /// </summary>
    public static class BusyIndicatorPlaceholder
    {
    }
}
