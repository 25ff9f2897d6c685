// Stand-in for the device's screen and touch input (part of the console screen) over the app's own localized controls
// (PelvoFen.Controls.Local.LocalButton and LocalLabel, PelvoFen.Controls.WaitButton): each shows its ControlKey beside
// its text and commands find it by that key, so a button whose localized text is still empty can be tapped. They live
// in the app's assembly, which this one doesn't reference, so they are matched by type name and read by reflection.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The app's localized control kinds.</summary>
    static class LocalControlsScreen
    {
        internal static void Register()
        {
            ScreenKind button = ScreenRegistry.Find(typeof(Button));
            ScreenRegistry.Register("PelvoFen.Controls.Local.LocalButton", Keyed(button));
            ScreenRegistry.Register("PelvoFen.Controls.Local.LocalLabel", Keyed(ScreenRegistry.Find(typeof(Label))));
            // A ContentView wrapping a LocalButton (and a spinner while busy): tapping it taps that button.
            ScreenRegistry.Register("PelvoFen.Controls.WaitButton", new ScreenKind
            {
                Quiet = true,
                Key = ControlKey,
                Describe = o => "key=" + ControlKey(o) + (Property(o, "IsBusy") is true ? " (busy)" : ""),
                Tap = o =>
                {
                    Button inner = Descendants((Element)o).OfType<Button>().FirstOrDefault();
                    if (inner == null)
                    {
                        ScreenRegistry.Say("! the WaitButton holds no button");
                        return true;
                    }
                    return button.Tap(inner);
                },
            });
        }

        // The kind of the base control, with the ControlKey as a key and printed after the text.
        static ScreenKind Keyed(ScreenKind kind) => new ScreenKind
        {
            Text = kind.Text,
            Children = kind.Children,
            Tap = kind.Tap,
            Key = ControlKey,
            Describe = o => (kind.Describe != null ? kind.Describe(o) : ScreenKinds.Quote(kind.Text(o))) + " key=" + ControlKey(o),
        };

        static string ControlKey(object o) => Property(o, "ControlKey") as string;

        static object Property(object o, string name) => o.GetType().GetProperty(name)?.GetValue(o);

        static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }
}
