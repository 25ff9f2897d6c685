// Stand-in for Xamarin.Essentials (DeviceDisplay, DisplayInfo): a 1280x800 tablet screen at density 1.
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Size and density of a display.
    /// </summary>
    public readonly struct DisplayInfo
    {
        /// <summary>
        /// Creates display facts from a width in pixels and a density.
        /// </summary>
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Pixels per device-independent unit.
        /// </summary>
        public double Density { get; }
    }

    /// <summary>
    /// The device's main display.
    /// </summary>
    public static class DeviceDisplay
    {
        private static bool keepScreenOn;

        /// <summary>
        /// Whether the screen is kept from turning off; a change is reported as device activity.
        /// </summary>
        public static bool KeepScreenOn
        {
            get { return keepScreenOn; }
            set
            {
                if (keepScreenOn != value)
                {
                    keepScreenOn = value;
                    DeviceHost.ReportActivity(value ? "Screen: kept on" : "Screen: may turn off");
                }
            }
        }

        /// <summary>
        /// The main display: 1280 pixels wide at density 1.
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get { return new DisplayInfo(1280, 1); }
        }
    }
}
