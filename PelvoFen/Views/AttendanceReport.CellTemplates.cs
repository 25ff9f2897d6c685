/*
 * Builds two data templates for attendance rows, each a colored icon label whose tap runs a
 * command on this page with the row's item as its parameter. Both templates fetch their icon font
 * through FindResource, which checks page resources before application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views {
    public partial class AttendanceReport : ContentPage {
        private DataTemplate CreateMarkAbsentTemplate () {
            // The factory runs once for each cell created, so every cell gets its own label and
            // tap recognizer.
            return new DataTemplate (() => {
                var label = new Label {
                        Text = "\ue53f",
                        FontSize = 24,
                        TextColor = Color.Red,
                        FontFamily = FindResource ("FontAwesomeSolid") as string,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                var tap = new TapGestureRecognizer ();
                // Because the source is the page itself, the command is read from the page rather
                // than from the row's binding context; the clock-in template does the same.
                tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("MarkAbsentCommand", source: this));
                // Path "." binds to the whole row item, which becomes the command parameter.
                tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                label.GestureRecognizers.Add (tap);
                return label;
            });
        }

        private DataTemplate CreateClockInTemplate () {
            return new DataTemplate (() => {
                var label = new Label {
                        Text = "\uf1da",
                        FontSize = 24,
                        TextColor = Color.Green,
                        FontFamily = FindResource ("FontAwesomeSolid") as string,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                var tap = new TapGestureRecognizer ();
                tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("ClockInCommand", source: this));
                tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                label.GestureRecognizers.Add (tap);
                return label;
            });
        }

        private object FindResource (string key) {
            // A key found on the page wins over the same key in application resources.
            if (Resources != null && Resources.TryGetValue (key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value;
            // Returns null when neither dictionary has the key; the "as string" cast in the
            // templates also gives null for a value that is not a string.
            return null;
        }
    }
}
