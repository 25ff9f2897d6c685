/*
 * Lets a user edit a transaction's end time and its clock-out time as separate date and time
 * values, then save them. Setting Transaction calls SetTimes, which splits the transaction's CST
 * timestamps into four properties that raise change notifications. Pickers and the two copy
 * commands then change those properties. On save, GetTimes writes each date-plus-time back into
 * the transaction, the transaction is sent through TimeStudyHelper, and OnPopupClosed reports
 * which button closed the control. Four flags, each toggled by its own command, track whether each
 * picker is open.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.Models.Enums;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionPastClockOutEdit : ContentView
    {
        /// <summary>
        /// Edited values are held here rather than in Transaction until GetTimes copies them back,
        /// so cancelling leaves the transaction's fields untouched.
        /// </summary>
        private DateTime lastTransactionDate;
        private TimeSpan lastTransactionTime;
        private DateTime clockOutDate;
        private TimeSpan clockOutTime;

        public Command CancelCommand { get; set; }
        public Command SaveCommand { get; set; }

        public Command CopyUpCommand { get; set; }
        public Command CopyDownCommand { get; set; }

        public Command OpenCloseLastTransactionDateCommand { get; set; }
        public Command OpenCloseLastTransactionTimeCommand { get; set; }
        public Command OpenCloseClockOutDateCommand { get; set; }
        public Command OpenCloseClockOutTimeCommand { get; set; }

        /// <summary>
        /// Raised only from ClosePopup, with Cancel or Save in the event arguments.
        /// </summary>
        public event PopupClosed OnPopupClosed;

        /// <summary>
        /// Change callback for the Transaction bindable property. It assumes the owner is this
        /// control and reloads all four edit fields from the new transaction, so any unsaved edits
        /// are overwritten.
        /// </summary>
        private static void TransactionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TransactionPastClockOutEdit)bindable;
            control.SetTimes();
        }

        public TransactionPastClockOut Transaction
        {
            get => (TransactionPastClockOut)GetValue(TransactionProperty);
            set
            {
                SetValue(TransactionProperty, value);
                OnPropertyChanged(nameof(Transaction));
            }
        }

        /// <summary>
        /// These are plain properties with no change notification. They are filled once in the
        /// constructor, before InitializeComponent, and are not expected to change later.
        /// </summary>
        public String LastTransactionDateLabel { get; set; }
        public String LastTransactionTimeLabel { get; set; }
        public String ClockOutDateLabel { get; set; }
        public String ClockOutTimeLabel { get; set; }
        public DateTime LastTransactionDate 
        { 
            get => lastTransactionDate;
            set
            {
                lastTransactionDate = value;
                OnPropertyChanged(nameof(LastTransactionDate));
            }
        }
        public TimeSpan LastTransactionTime
        {
            get => lastTransactionTime;
            set
            {
                lastTransactionTime = value;
                OnPropertyChanged(nameof(LastTransactionTime));
            }
        }
        public DateTime ClockOutDate 
        { 
            get => clockOutDate;
            set
            {
                clockOutDate = value;
                OnPropertyChanged(nameof(ClockOutDate));
            }
        }
        public TimeSpan ClockOutTime 
        { 
            get => clockOutTime;
            set
            {
                clockOutTime = value;
                OnPropertyChanged(nameof(ClockOutTime));
            }
        }

        /// <summary>
        /// Each open flag starts false, is flipped by its OpenClose command, and raises a
        /// notification so the view can show or hide the matching picker.
        /// </summary>
        private bool lastTransactionDateOpen;
        public bool LastTransactionDateOpen
        {
            get
            {
                return lastTransactionDateOpen;
            }
            set
            {
                lastTransactionDateOpen = value;
                OnPropertyChanged(nameof(LastTransactionDateOpen));
            }
        }

        private bool lastTransactionTimeOpen;
        public bool LastTransactionTimeOpen
        {
            get
            {
                return lastTransactionTimeOpen;
            }
            set
            {
                lastTransactionTimeOpen = value;
                OnPropertyChanged(nameof(LastTransactionTimeOpen));
            }
        }

        private bool clockOutDateOpen;
        public bool ClockOutDateOpen
        {
            get
            {
                return clockOutDateOpen;
            }
            set
            {
                clockOutDateOpen = value;
                OnPropertyChanged(nameof(ClockOutDateOpen));
            }
        }

        private bool clockOutTimeOpen;
        public bool ClockOutTimeOpen
        {
            get
            {
                return clockOutTimeOpen;
            }
            set
            {
                clockOutTimeOpen = value;
                OnPropertyChanged(nameof(ClockOutTimeOpen));
            }
        }

        public TransactionPastClockOutEdit()
        {
            CancelCommand = new Command(CancelTapped);
            SaveCommand = new Command(SaveTapped);
            CopyUpCommand = new Command(CopyUpTapped);
            CopyDownCommand = new Command(CopyDownTapped);

            OpenCloseLastTransactionDateCommand = new Command(OpenCloseLastTransactionDateTapped);
            OpenCloseLastTransactionTimeCommand = new Command(OpenCloseLastTransactionTimeTapped);
            OpenCloseClockOutDateCommand = new Command(OpenCloseClockOutDateTapped);
            OpenCloseClockOutTimeCommand = new Command(OpenCloseClockOutTimeTapped);

            LastTransactionDateLabel = LocalizationHelper.LocalizationText("LastTransactionDate");
            LastTransactionTimeLabel = LocalizationHelper.LocalizationText("LastTransactionTime");
            ClockOutDateLabel = LocalizationHelper.LocalizationText("ClockOutDate");
            ClockOutTimeLabel = LocalizationHelper.LocalizationText("ClockOutTime");

            // Called last so that the commands and labels are already assigned when the view is
            // built.
            InitializeComponent();
        }

        private void CancelTapped(Object obj)
        {
            ClosePopup(ButtonTapped.Cancel);
        }

        /// <summary>
        /// GetTimes runs first so that the transaction carries the edited values when it is sent.
        /// The popup closes with Save only after the update call completes.
        /// </summary>
        private async void SaveTapped(Object obj)
        {
            GetTimes();
            StatusResponse response = await TimeStudyHelper.UpdateTransactionsPastClockOut(Transaction);
            ClosePopup(ButtonTapped.Save);
        }

        /// <summary>
        /// Makes the last-transaction date and time equal to the clock-out values. For example, a
        /// clock-out of 17:30 becomes the last-transaction time of 17:30 on the same day.
        /// </summary>
        private void CopyUpTapped(Object obj)
        {
            LastTransactionDate = ClockOutDate;
            LastTransactionTime = ClockOutTime;
        }

        /// <summary>
        /// The reverse of CopyUpTapped: the clock-out fields take the last-transaction date and
        /// time.
        /// </summary>
        private void CopyDownTapped(Object obj)
        {
            ClockOutDate = LastTransactionDate;
            ClockOutTime = LastTransactionTime;
        }

        /// <summary>
        /// Shared by Cancel and Save, so listeners learn how the popup ended from ButtonTapped
        /// alone.
        /// </summary>
        private void ClosePopup(ButtonTapped buttonTapped)
        {
            OnPopupClosed?.Invoke(this, new PopupClosedEventArgs { ButtonTapped = buttonTapped });
        }

        private void SetTimes()
        {
            // Date keeps only the calendar day at midnight, and the time part is rebuilt from
            // hours and minutes, so the seconds are dropped.
            LastTransactionDate = Transaction.endTimeCST.Date;
            LastTransactionTime = new TimeSpan(Transaction.endTimeCST.TimeOfDay.Hours, Transaction.endTime.TimeOfDay.Minutes, 0);
            ClockOutDate = Transaction.clockoutCST.Date;
            // For example, a clock-out CST time of 14:37:52 becomes a ClockOutTime of 14:37:00.
            ClockOutTime = new TimeSpan(Transaction.clockoutCST.TimeOfDay.Hours, Transaction.clockoutCST.TimeOfDay.Minutes, 0);
        }

        private void GetTimes()
        {
            // Adding the time span to the midnight date gives the full timestamp. For example, the
            // chosen day plus 14:37 gives 14:37 on that day.
            Transaction.endTime = LastTransactionDate + LastTransactionTime;
            Transaction.clockout = ClockOutDate + ClockOutTime;
        }

        private void OpenCloseLastTransactionDateTapped(Object obj)
        {
            LastTransactionDateOpen = !LastTransactionDateOpen;
        }

        private void OpenCloseLastTransactionTimeTapped(Object obj)
        {
            LastTransactionTimeOpen = !LastTransactionTimeOpen;
        }

        private void OpenCloseClockOutDateTapped(Object obj)
        {
            ClockOutDateOpen = !ClockOutDateOpen;
        }

        private void OpenCloseClockOutTimeTapped(Object obj)
        {
            ClockOutTimeOpen = !ClockOutTimeOpen;
        }

        /// <summary>
        /// A confirmed date from the picker replaces the field directly.
        /// </summary>
        private void LastTransactionDateSaved(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            LastTransactionDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// Applies the picker's new value unless it is DateTime.MinValue, which is treated as no
        /// date, so the field keeps its current value.
        /// </summary>
        private void LastTransactionDateCanceled(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            var date = (DateTime)e.NewValue;
            if (date != DateTime.MinValue)
            {
                LastTransactionDate = date;
            }
        }

        /// <summary>
        /// A confirmed time from the picker replaces the field directly.
        /// </summary>
        private void LastTransactionTimeSaved(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {

            LastTransactionTime = (TimeSpan)e.NewValue;
            
        }

        /// <summary>
        /// Restores the picker's previous time. An old value of TimeSpan.Zero (00:00) is treated as
        /// empty and skipped, so a midnight time is never restored this way.
        /// </summary>
        private void LastTransactionTimeCanceled(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            var time = (TimeSpan)e.OldValue;
            if (time != TimeSpan.Zero)
            {
                LastTransactionTime = time;
            }
        }

        /// <summary>
        /// Same handling as the last-transaction date: the confirmed date is copied into
        /// ClockOutDate.
        /// </summary>
        private void ClockOutDateSaved(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            ClockOutDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// As with the last-transaction date, a MinValue date is ignored and ClockOutDate stays as
        /// it was.
        /// </summary>
        private void ClockOutDateCanceled(object sender, Syncfusion.XForms.Pickers.DateChangedEventArgs e)
        {
            var date = (DateTime)e.NewValue;
            if (date != DateTime.MinValue)
            {
                ClockOutDate = date;
            }
        }

        /// <summary>
        /// The confirmed clock-out time replaces the field directly.
        /// </summary>
        private void ClockOutTimeSaved(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            ClockOutTime = (TimeSpan)e.NewValue;
        }

        /// <summary>
        /// Restores the previous clock-out time, skipping an old value of 00:00 just as the
        /// last-transaction time handler does.
        /// </summary>
        private void ClockOutTimeCanceled(object sender, Syncfusion.XForms.Pickers.TimeChangedEventArgs e)
        {
            var time = (TimeSpan)e.OldValue;
            if (time != TimeSpan.Zero)
            {
                ClockOutTime = time;
            }
        }
    }
}
