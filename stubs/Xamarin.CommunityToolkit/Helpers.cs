// Stand-in for Xamarin.CommunityToolkit (XCT.Init and the namespaces the app imports without using a type).
namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Toolkit start-up.
    /// </summary>
    public static class XCT
    {
        /// <summary>
        /// Starts the toolkit; the stand-in needs nothing started.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// Placeholder so the namespace exists; the app imports it without using a type.
    /// </summary>
    public static class ToolkitExtensionsPlaceholder
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Placeholder so the namespace exists; the app imports it without using a type.
    /// </summary>
    public static class ToolkitObjectModelPlaceholder
    {
    }
}
