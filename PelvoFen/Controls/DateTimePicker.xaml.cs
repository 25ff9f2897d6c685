/*
 * A reusable date-and-time picker view. It keeps one open flag for each picker and the chosen date
 * and time, and each raises a property change so bound XAML can show or hide the pickers and read
 * the values. The constructor wires six commands that open, cancel or confirm each picker.
 * Confirming closes the picker and raises OnFormClosed with state Saved and the current date. The
 * time confirm first merges the chosen time into the date.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateTimePicker : ContentView
    {
        #region Properties

        /// <summary>
        /// Raised only by the two confirm commands; the cancel commands just close their picker
        /// without notifying subscribers.
        /// </summary>
        public event FormClosed OnFormClosed;

        public Command CancelDateCommand { get; }
        public Command SelectDateCommand { get; }
        public Command ChangeDateCommand { get; }

        public Command CancelTimeCommand { get; }
        public Command SelectTimeCommand { get; }
        public Command ChangeTimeCommand { get; }


        private bool isDatePickerOpen = false;
        public bool IsDatePickerOpen
        {
            get => isDatePickerOpen;
            set
            {
                isDatePickerOpen = value;
                OnPropertyChanged();
            }
        }

        private bool isTimePickerOpen = false;
        public bool IsTimePickerOpen
        {
            get => isTimePickerOpen;
            set
            {
                isTimePickerOpen = value;
                OnPropertyChanged();
            }
        }

        private DateTime selectedDate;
        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                selectedDate = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan selectedTime;
        public TimeSpan SelectedTime
        {
            get => selectedTime;
            set
            {
                selectedTime = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public DateTimePicker()
        {
            InitializeComponent();
            CancelDateCommand = new Command(CancelDateTapped);
            // The commands are get-only and assigned after InitializeComponent, so this change
            // notice lets bindings made during InitializeComponent pick up the new command
            // objects.
            OnPropertyChanged(nameof(CancelDateCommand));

            SelectDateCommand = new Command(SelectDateTapped);
            OnPropertyChanged(nameof(SelectDateCommand));

            ChangeDateCommand = new Command(ChangeDateTapped);
            OnPropertyChanged(nameof(ChangeDateCommand));

            CancelTimeCommand = new Command(CancelTimeTapped);
            OnPropertyChanged(nameof(CancelTimeCommand));

            SelectTimeCommand = new Command(SelectTimeTapped);
            OnPropertyChanged(nameof(SelectTimeCommand));


            ChangeTimeCommand = new Command(ChangeTimeTapped);
            OnPropertyChanged(nameof(ChangeTimeCommand));

            // The initial time comes from the server clock; for example, 5 March 14:30 gives
            // SelectedTime 14:30.
            SelectedDate = App.TORRONIXServerTime.CurrentDateTime;
            SelectedTime = selectedDate.TimeOfDay;
        }

        private void CancelDateTapped()
        {
            IsDatePickerOpen = false;
        }

        private void SelectDateTapped()
        {
            // The picker is closed before the event is raised, so handlers already see it as
            // closed.
            IsDatePickerOpen = false;
            OnFormClosed?.Invoke(this, new FormClosedEventArgs()
            {
                State = FormState.Saved,
                SelectedDate = SelectedDate,
            });
        }

        private void ChangeDateTapped()
        {
            IsDatePickerOpen = true;
        }

        private void CancelTimeTapped()
        {
            IsTimePickerOpen = false;
        }

        private void SelectTimeTapped()
        {
            IsTimePickerOpen = false;
            // Date drops the existing time of day before adding the picked time. For example, 5
            // March 09:00 plus 14:30 gives 5 March 14:30, not 23:30.
            SelectedDate = SelectedDate.Date + SelectedTime;
            OnFormClosed?.Invoke(this, new FormClosedEventArgs()
            {
                State = FormState.Saved,
                SelectedDate = SelectedDate,
            });
        }

        private void ChangeTimeTapped()
        {
            IsTimePickerOpen = true;
        }

        public class FormClosedEventArgs : EventArgs
        {
            public FormState State { get; set; }
            public DateTime SelectedDate { get; set; }
        }

        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        public enum FormState
        {
            Saved,
            Cancel
        }
    }
}
