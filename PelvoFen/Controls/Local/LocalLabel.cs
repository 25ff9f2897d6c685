using PelvoFen.Helpers;
using Xamarin.Forms;

namespace PelvoFen.Controls.Local
{
    /// <summary>
    /// A label whose text is the localized text of its ControlKey in the user's language.
    /// </summary>
    public class LocalLabel : Label
    {
        public static readonly BindableProperty ControlKeyProperty = BindableProperty.Create(nameof(ControlKey), typeof(string), typeof(LocalLabel), null, propertyChanged: ControlKeyChanged);

        public string ControlKey
        {
            get => (string)GetValue(ControlKeyProperty);
            set => SetValue(ControlKeyProperty, value);
        }

        private static void ControlKeyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LocalLabel)bindable).Text = new LocalizationHelper().LocalizationText((string)newValue);
        }
    }
}
