/*
 * Collects one time for one attendance transaction and reports the user's choice through a single
 * event. The host fills HeaderLabel, ClockInOutLabel, Employee and TransactionType. SelectedTime
 * binds two-way by default, so a bound view can write the picked time back into it. Save and
 * Cancel raise the same event with the same payload and differ only in CommandType, so a
 * subscriber must check CommandType before using SaveTime.
 */
using System;
using PelvoFen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    /// <summary>
    /// Picks the time of a missing clock-in or a corrected clock-out for one employee; Save hands
    /// the time back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualTATransactionControl : ContentView
    {
        /// <summary>
        /// Tells a subscriber which button raised OnCommandTapped.
        /// </summary>
        public enum CommandType
        {
            Save,
            Cancel
        }

        /// <summary>
        /// Both buttons send this payload. TransactionType and SaveTime are value types copied from
        /// the control at the moment of the tap, so changing the control afterwards does not alter
        /// an event already raised.
        /// </summary>
        public class CommandTappedEventArgs : EventArgs
        {
            public CommandType CommandType { get; set; }
            public AttendanceReport.TransactionType TransactionType { get; set; }
            public TimeSpan SaveTime { get; set; }
        }

        public delegate void CommandTapped(object sender, CommandTappedEventArgs e);

        /// <summary>
        /// Both handlers raise this with ?.Invoke, so a tap with no subscriber does nothing.
        /// </summary>
        public event CommandTapped OnCommandTapped;

        public static readonly BindableProperty HeaderLabelProperty = BindableProperty.Create(nameof(HeaderLabel), typeof(string), typeof(ManualTATransactionControl));
        public static readonly BindableProperty ClockInOutLabelProperty = BindableProperty.Create(nameof(ClockInOutLabel), typeof(string), typeof(ManualTATransactionControl));
        public static readonly BindableProperty EmployeeProperty = BindableProperty.Create(nameof(Employee), typeof(string), typeof(ManualTATransactionControl));
        public static readonly BindableProperty TransactionTypeProperty = BindableProperty.Create(nameof(TransactionType), typeof(AttendanceReport.TransactionType), typeof(ManualTATransactionControl));
        /// <summary>
        /// This is the only property here that binds TwoWay by default. Its default is
        /// TimeSpan.Zero (00:00), which is what Save reports if no time was ever set.
        /// </summary>
        public static readonly BindableProperty SelectedTimeProperty = BindableProperty.Create(nameof(SelectedTime), typeof(TimeSpan), typeof(ManualTATransactionControl), default(TimeSpan), BindingMode.TwoWay);

        public string HeaderLabel
        {
            get => (string)GetValue(HeaderLabelProperty);
            set => SetValue(HeaderLabelProperty, value);
        }

        public string ClockInOutLabel
        {
            get => (string)GetValue(ClockInOutLabelProperty);
            set => SetValue(ClockInOutLabelProperty, value);
        }

        public string Employee
        {
            get => (string)GetValue(EmployeeProperty);
            set => SetValue(EmployeeProperty, value);
        }

        public AttendanceReport.TransactionType TransactionType
        {
            get => (AttendanceReport.TransactionType)GetValue(TransactionTypeProperty);
            set => SetValue(TransactionTypeProperty, value);
        }

        public TimeSpan SelectedTime
        {
            get => (TimeSpan)GetValue(SelectedTimeProperty);
            set => SetValue(SelectedTimeProperty, value);
        }

        public ManualTATransactionControl()
        {
            InitializeComponent();
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            // SaveTime is read from SelectedTime at the moment of the tap, not when the control
            // was created.
            OnCommandTapped?.Invoke(this, new CommandTappedEventArgs { CommandType = CommandType.Save, TransactionType = TransactionType, SaveTime = SelectedTime });
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            OnCommandTapped?.Invoke(this, new CommandTappedEventArgs { CommandType = CommandType.Cancel, TransactionType = TransactionType, SaveTime = SelectedTime });
        }
    }
}
