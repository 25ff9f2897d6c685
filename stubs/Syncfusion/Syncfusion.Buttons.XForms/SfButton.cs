// Stand-in for Syncfusion.Buttons.XForms (SfButton, SwitchStateChangedEventArgs): a headless button that runs its
// Command when SendClicked is called, and the event data of a switch's state change.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// A button: text, look, and a command run when it is clicked.
    /// </summary>
    public class SfButton : View
    {
        /// <summary>Bindable Text.</summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), null);

        /// <summary>Bindable Command.</summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton), null);

        /// <summary>Bindable CommandParameter.</summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfButton), null);

        /// <summary>Bindable FontSize.</summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfButton), 14d);

        /// <summary>Bindable TextColor.</summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);

        /// <summary>Bindable CornerRadius.</summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfButton), default(Thickness));

        /// <summary>Text of the button.</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Run by SendClicked with CommandParameter.</summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>Parameter of Command.</summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>Font size; XAML also takes a named size such as "Small".</summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>Colour of the text.</summary>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>Corner radii (left-top, right-top, left-bottom, right-bottom).</summary>
        public Thickness CornerRadius
        {
            get { return (Thickness)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>Clicks the button: runs Command with CommandParameter when it can execute.</summary>
        public void SendClicked()
        {
            var command = Command;
            if (IsEnabled && command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>
    /// Event data of a switch's state change.
    /// </summary>
    public class SwitchStateChangedEventArgs : EventArgs
    {
        /// <summary>Creates the event data.</summary>
        public SwitchStateChangedEventArgs(bool? newValue)
        {
            NewValue = newValue;
        }

        /// <summary>The new state: on, off, or null when indeterminate.</summary>
        public bool? NewValue { get; }
    }
}
