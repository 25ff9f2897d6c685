// Stand-in for Syncfusion.SfPicker.XForms (SfDatePicker, SfTimePicker): headless date and time pickers. While open,
// Date/Time holds the value being picked; ClickOk and ClickCancel press the dialog's buttons.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    /// <summary>
    /// How the picker is shown.
    /// </summary>
    public enum PickerMode
    {
        Default,
        Dialog
    }

    /// <summary>
    /// Column layout of a date picker.
    /// </summary>
    public enum DateFormat
    {
        dd_MM_yyyy
    }

    /// <summary>
    /// Column layout of a time picker.
    /// </summary>
    public enum TimeFormat
    {
        HH_mm
    }

    /// <summary>
    /// Event data of the date picker's buttons: OldValue is the date when the picker opened, NewValue the date it
    /// holds after the button (the picked date for OK, the restored one for Cancel).
    /// </summary>
    public class DateChangedEventArgs : EventArgs
    {
        /// <summary>Creates the event data.</summary>
        public DateChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>The date when the picker opened (a DateTime).</summary>
        public object OldValue { get; }

        /// <summary>The date after the button (a DateTime).</summary>
        public object NewValue { get; }
    }

    /// <summary>
    /// Event data of the time picker's buttons: OldValue is the time when the picker opened, NewValue the time it
    /// holds after the button (the picked time for OK, the restored one for Cancel).
    /// </summary>
    public class TimeChangedEventArgs : EventArgs
    {
        /// <summary>Creates the event data.</summary>
        public TimeChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>The time when the picker opened (a TimeSpan).</summary>
        public object OldValue { get; }

        /// <summary>The time after the button (a TimeSpan).</summary>
        public object NewValue { get; }
    }

    /// <summary>
    /// A picker dialog of values of type T: while open, Value holds the value being picked; OK keeps it, Cancel puts
    /// back the value it had when opened.
    /// </summary>
    public abstract class PickerDialog<T> : View where T : struct
    {
        /// <summary>Bindable IsOpen.</summary>
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(PickerDialog<T>), false, BindingMode.TwoWay, propertyChanged: OnIsOpenChanged);

        /// <summary>Bindable OkCommand.</summary>
        public static readonly BindableProperty OkCommandProperty =
            BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(PickerDialog<T>), null);

        /// <summary>Bindable CancelCommand.</summary>
        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(PickerDialog<T>), null);

        /// <summary>Bindable HeaderText.</summary>
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(PickerDialog<T>), null);

        private T? _opened;

        /// <summary>The picked value (Date or Time).</summary>
        protected abstract T Value { get; set; }

        /// <summary>Raises OkButtonClicked or CancelButtonClicked with the value when opened and after.</summary>
        protected abstract void RaiseClicked(bool ok, T oldValue, T newValue);

        /// <summary>Whether the dialog is shown.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>Run by ClickOk with the picked value.</summary>
        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        /// <summary>Run by ClickCancel with the restored value.</summary>
        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        /// <summary>Header text of the dialog.</summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>Whether the header is shown.</summary>
        public bool ShowHeader { get; set; } = true;

        /// <summary>Whether the OK/Cancel footer is shown.</summary>
        public bool ShowFooter { get; set; }

        /// <summary>Width of the dialog.</summary>
        public double PickerWidth { get; set; } = 300;

        /// <summary>Height of the footer.</summary>
        public double FooterHeight { get; set; } = 40;

        /// <summary>Height of the column headers.</summary>
        public double ColumnHeaderHeight { get; set; } = 40;

        /// <summary>Font size of the selected item.</summary>
        public double SelectedItemFontSize { get; set; } = 16;

        /// <summary>Font size of the other items.</summary>
        public double UnselectedItemFontSize { get; set; } = 16;

        /// <summary>How the picker is shown.</summary>
        public PickerMode PickerMode { get; set; }

        /// <summary>
        /// Presses OK: raises OkButtonClicked (OldValue = value when opened, NewValue = the value), runs OkCommand with
        /// the value and closes the dialog.
        /// </summary>
        public void ClickOk()
        {
            T opened = _opened ?? Value;
            RaiseClicked(true, opened, Value);
            Execute(OkCommand, Value);
            Close();
        }

        /// <summary>
        /// Presses Cancel: restores the value the picker had when opened, raises CancelButtonClicked (OldValue and
        /// NewValue = that value), runs CancelCommand with it and closes the dialog.
        /// </summary>
        public void ClickCancel()
        {
            T opened = _opened ?? Value;
            Value = opened;
            RaiseClicked(false, opened, Value);
            Execute(CancelCommand, Value);
            Close();
        }

        private void Close()
        {
            IsOpen = false;
            _opened = null;
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private static void OnIsOpenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (PickerDialog<T>)bindable;
            picker._opened = (bool)newValue ? picker.Value : (T?)null;
        }
    }

    /// <summary>
    /// A date picker dialog.
    /// </summary>
    public class SfDatePicker : PickerDialog<DateTime>
    {
        /// <summary>Bindable Date.</summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), default(DateTime), BindingMode.TwoWay,
                defaultValueCreator: b => DateTime.Today);

        /// <summary>Raised by ClickOk.</summary>
        public event EventHandler<DateChangedEventArgs> OkButtonClicked;

        /// <summary>Raised by ClickCancel.</summary>
        public event EventHandler<DateChangedEventArgs> CancelButtonClicked;

        /// <summary>The selected date; while open, the date being picked.</summary>
        public DateTime Date
        {
            get { return (DateTime)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>Column layout.</summary>
        public DateFormat Format { get; set; }

        protected override DateTime Value
        {
            get => Date;
            set => Date = value;
        }

        protected override void RaiseClicked(bool ok, DateTime oldValue, DateTime newValue)
        {
            (ok ? OkButtonClicked : CancelButtonClicked)?.Invoke(this, new DateChangedEventArgs(oldValue, newValue));
        }
    }

    /// <summary>
    /// A time picker dialog.
    /// </summary>
    public class SfTimePicker : PickerDialog<TimeSpan>
    {
        /// <summary>Bindable Time.</summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), default(TimeSpan), BindingMode.TwoWay,
                defaultValueCreator: b => TimeSpan.FromMinutes(Math.Floor(DateTime.Now.TimeOfDay.TotalMinutes)));

        /// <summary>Raised by ClickOk.</summary>
        public event EventHandler<TimeChangedEventArgs> OkButtonClicked;

        /// <summary>Raised by ClickCancel.</summary>
        public event EventHandler<TimeChangedEventArgs> CancelButtonClicked;

        /// <summary>The selected time; while open, the time being picked.</summary>
        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>Column layout.</summary>
        public TimeFormat Format { get; set; }

        protected override TimeSpan Value
        {
            get => Time;
            set => Time = value;
        }

        protected override void RaiseClicked(bool ok, TimeSpan oldValue, TimeSpan newValue)
        {
            (ok ? OkButtonClicked : CancelButtonClicked)?.Invoke(this, new TimeChangedEventArgs(oldValue, newValue));
        }
    }
}

namespace Syncfusion.SfPicker.XForms
{
    /// <summary>
    /// Placeholder: the app imports this namespace but uses nothing from it.
    /// </summary>
    public static class PickerPlaceholder
    {
    }
}
