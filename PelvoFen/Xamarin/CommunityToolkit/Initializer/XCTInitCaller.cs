/*
 * Exposes the toolkit's static XCT.Init call through the instance method CallInit.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Initializer;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
