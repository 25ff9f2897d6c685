/*
 * Wraps an inner view named Button and exposes bindable properties for its key, font size, text
 * colour, command and busy state. Only two properties have callbacks here: NamedFontSize drives
 * the inner Button's font size, and IsBusy announces a change of IsNotBusy. ControlKey, TextColor
 * and Command are only stored in this code.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    /// <summary>
    /// A localized button that shows a spinner and is disabled while IsBusy.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitButton : ContentView
    {
        public static readonly BindableProperty ControlKeyProperty = BindableProperty.Create(nameof(ControlKey), typeof(string), typeof(WaitButton));
        /// <summary>
        /// On each change, converts the named size into a concrete font size for a Button on the
        /// current platform and sets it on the inner Button. The callback runs only when the value
        /// changes, so the default NamedSize.Default is never pushed to the Button by this code.
        /// </summary>
        public static readonly BindableProperty NamedFontSizeProperty = BindableProperty.Create(nameof(NamedFontSize), typeof(NamedSize), typeof(WaitButton), NamedSize.Default, propertyChanged: (b, o, n) => ((WaitButton)b).Button.FontSize = Device.GetNamedSize((NamedSize)n, typeof(Button)));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(WaitButton), Color.Default);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(WaitButton));
        /// <summary>
        /// IsNotBusy has no bindable property of its own, so this callback raises its change
        /// notification by hand; without it, bindings to IsNotBusy would keep a stale value.
        /// Setting IsBusy to the value it already holds raises nothing.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(WaitButton), false, propertyChanged: (b, o, n) => ((WaitButton)b).OnPropertyChanged(nameof(IsNotBusy)));

        public string ControlKey
        {
            get => (string)GetValue(ControlKeyProperty);
            set => SetValue(ControlKeyProperty, value);
        }

        public NamedSize NamedFontSize
        {
            get => (NamedSize)GetValue(NamedFontSizeProperty);
            set => SetValue(NamedFontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Computed on every read and holds no state of its own.
        /// </summary>
        public bool IsNotBusy => !IsBusy;

        public WaitButton()
        {
            InitializeComponent();
        }
    }
}
