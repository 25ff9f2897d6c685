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
    /// A date picker dialog.
    /// </summary>
    public class SfDatePicker : View
    {
        /// <summary>Bindable Date.</summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), default(DateTime), BindingMode.TwoWay,
                defaultValueCreator: b => DateTime.Today);

        /// <summary>Bindable IsOpen.</summary>
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfDatePicker), false, BindingMode.TwoWay, propertyChanged: OnIsOpenChanged);

        /// <summary>Bindable OkCommand.</summary>
        public static readonly BindableProperty OkCommandProperty =
            BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(SfDatePicker), null);

        /// <summary>Bindable CancelCommand.</summary>
        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(SfDatePicker), null);

        /// <summary>Bindable HeaderText.</summary>
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SfDatePicker), null);

        private DateTime? _openedDate;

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

        /// <summary>Whether the dialog is shown.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>Run by ClickOk with the picked date.</summary>
        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        /// <summary>Run by ClickCancel with the restored date.</summary>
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

        /// <summary>Column layout.</summary>
        public DateFormat Format { get; set; }

        /// <summary>How the picker is shown.</summary>
        public PickerMode PickerMode { get; set; }

        /// <summary>
        /// Presses OK: raises OkButtonClicked (OldValue = date when opened, NewValue = Date), runs OkCommand with Date
        /// and closes the dialog.
        /// </summary>
        public void ClickOk()
        {
            DateTime opened = _openedDate ?? Date;
            OkButtonClicked?.Invoke(this, new DateChangedEventArgs(opened, Date));
            Execute(OkCommand, Date);
            Close();
        }

        /// <summary>
        /// Presses Cancel: restores the date the picker had when opened, raises CancelButtonClicked (OldValue and
        /// NewValue = that date), runs CancelCommand with it and closes the dialog.
        /// </summary>
        public void ClickCancel()
        {
            DateTime opened = _openedDate ?? Date;
            Date = opened;
            CancelButtonClicked?.Invoke(this, new DateChangedEventArgs(opened, Date));
            Execute(CancelCommand, Date);
            Close();
        }

        private void Close()
        {
            IsOpen = false;
            _openedDate = null;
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
            var picker = (SfDatePicker)bindable;
            picker._openedDate = (bool)newValue ? picker.Date : (DateTime?)null;
        }
    }

    /// <summary>
    /// A time picker dialog.
    /// </summary>
    public class SfTimePicker : View
    {
        /// <summary>Bindable Time.</summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(SfTimePicker), default(TimeSpan), BindingMode.TwoWay,
                defaultValueCreator: b => TimeSpan.FromMinutes(Math.Floor(DateTime.Now.TimeOfDay.TotalMinutes)));

        /// <summary>Bindable IsOpen.</summary>
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfTimePicker), false, BindingMode.TwoWay, propertyChanged: OnIsOpenChanged);

        /// <summary>Bindable OkCommand.</summary>
        public static readonly BindableProperty OkCommandProperty =
            BindableProperty.Create(nameof(OkCommand), typeof(ICommand), typeof(SfTimePicker), null);

        /// <summary>Bindable CancelCommand.</summary>
        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(SfTimePicker), null);

        /// <summary>Bindable HeaderText.</summary>
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SfTimePicker), null);

        private TimeSpan? _openedTime;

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

        /// <summary>Whether the dialog is shown.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>Run by ClickOk with the picked time.</summary>
        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        /// <summary>Run by ClickCancel with the restored time.</summary>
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

        /// <summary>Column layout.</summary>
        public TimeFormat Format { get; set; }

        /// <summary>How the picker is shown.</summary>
        public PickerMode PickerMode { get; set; }

        /// <summary>
        /// Presses OK: raises OkButtonClicked (OldValue = time when opened, NewValue = Time), runs OkCommand with Time
        /// and closes the dialog.
        /// </summary>
        public void ClickOk()
        {
            TimeSpan opened = _openedTime ?? Time;
            OkButtonClicked?.Invoke(this, new TimeChangedEventArgs(opened, Time));
            Execute(OkCommand, Time);
            Close();
        }

        /// <summary>
        /// Presses Cancel: restores the time the picker had when opened, raises CancelButtonClicked (OldValue and
        /// NewValue = that time), runs CancelCommand with it and closes the dialog.
        /// </summary>
        public void ClickCancel()
        {
            TimeSpan opened = _openedTime ?? Time;
            Time = opened;
            CancelButtonClicked?.Invoke(this, new TimeChangedEventArgs(opened, Time));
            Execute(CancelCommand, Time);
            Close();
        }

        private void Close()
        {
            IsOpen = false;
            _openedTime = null;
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
            var picker = (SfTimePicker)bindable;
            picker._openedTime = (bool)newValue ? picker.Time : (TimeSpan?)null;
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
