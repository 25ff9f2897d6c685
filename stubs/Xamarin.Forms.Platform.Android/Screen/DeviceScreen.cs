// Stand-in for the device's camera, network and notification shade as the console screen shows and drives them:
// ZXingScannerView (`scan <text>` shows it a barcode), CameraView and MediaElement (a line each), `camera <file>` (the
// next photo or video the camera returns), `network off|on` and `notify` (a tap on the app's local notification).
using System.IO;
using System.Linq;
using Plugin.LocalNotification;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Essentials.StandIn;
using ZXing.Net.Mobile.Forms;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The device's camera views and the device commands.</summary>
    static class DeviceScreen
    {
        internal static void Register()
        {
            ScreenRegistry.Register(typeof(ZXingScannerView).FullName, new ScreenKind
            {
                Describe = o => Scanning((ZXingScannerView)o) ? "scanning (`scan <text>` shows it a barcode)" : "not scanning",
                Children = ScreenKinds.None,
            });
            ScreenRegistry.Register(typeof(CameraView).FullName, new ScreenKind
            {
                Describe = o => "camera preview (its shutter takes the file given by `camera <file>`)",
                Children = ScreenKinds.None,
            });
            ScreenRegistry.Register(typeof(MediaElement).FullName, new ScreenKind
            {
                Text = o => ((MediaElement)o).Source?.Uri,
                Describe = o => "video " + ScreenKinds.Quote(((MediaElement)o).Source?.Uri) + (((MediaElement)o).IsLooping ? " (looping)" : ""),
                Children = ScreenKinds.None,
            });
            ScreenRegistry.RegisterCommand("scan", "scan <text>               the barcode scanner on the screen reads a barcode with this text", Scan);
            ScreenRegistry.RegisterCommand("camera", "camera <file>             the next photo or video the camera (or media picker) returns", Camera);
            ScreenRegistry.RegisterCommand("network", "network off|on            take the device off the network, or back on", Network);
            ScreenRegistry.RegisterCommand("notify", "notify                    tap the app's local notification", Notify);
        }

        static bool Scanning(ZXingScannerView scanner) => scanner.IsScanning && scanner.IsAnalyzing;

        static bool Scan(string text)
        {
            text = ConsoleScreen.Unquote(text);
            if (text.Length == 0)
            {
                return false;
            }
            var scanners = ScreenBuilder.Build().Nodes.Select(n => n.Element).OfType<ZXingScannerView>().Distinct().ToList();
            ZXingScannerView scanner = scanners.FirstOrDefault(Scanning);
            if (scanner == null)
            {
                ScreenRegistry.Say(scanners.Count == 0 ? "! no barcode scanner on the screen" : "! the barcode scanner isn't scanning");
                return true;
            }
            scanner.ReportScan(text);
            return true;
        }

        static bool Camera(string file)
        {
            file = ConsoleScreen.Unquote(file);
            if (file.Length == 0)
            {
                return false;
            }
            try
            {
                DeviceHost.EnqueueFile(file);
                ScreenRegistry.Say("[device] Camera: the next capture is " + Path.GetFullPath(file));
            }
            catch (FileNotFoundException ex)
            {
                ScreenRegistry.Say("! " + ex.Message);
            }
            return true;
        }

        static bool Network(string state)
        {
            NetworkAccess access;
            switch (state.Trim().ToLowerInvariant())
            {
                case "off":
                    access = NetworkAccess.None;
                    break;
                case "on":
                    access = NetworkAccess.Internet;
                    break;
                default:
                    return false;
            }
            if (Connectivity.NetworkAccess == access)
            {
                ScreenRegistry.Say("network is already " + access);
            }
            DeviceHost.SetNetworkAccess(access);
            return true;
        }

        static bool Notify(string rest)
        {
            ScreenRegistry.Say("[device] Notification tapped");
            LocalNotificationCenter.Current.ReportTap();
            return true;
        }
    }
}
