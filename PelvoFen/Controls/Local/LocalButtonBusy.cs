using Xamarin.Forms;

namespace PelvoFen.Controls.Local
{
    /// <summary>
    /// A localized button that hands itself to its command and is disabled while IsBusy.
    /// </summary>
    public class LocalButtonBusy : LocalButton
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(LocalButtonBusy), false, propertyChanged: (b, o, n) => ((LocalButtonBusy)b).IsEnabled = !(bool)n);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public LocalButtonBusy()
        {
            CommandParameter = this;
        }
    }
}
