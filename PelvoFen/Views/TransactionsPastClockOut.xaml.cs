/*
 * Shows the transactions that ran past clock-out for the day before the server's current date, in
 * a grid that loads asynchronously. The page is its own binding context, so the XAML binds to its
 * commands, labels and EditTransaction. Tapping a row's edit command stores that transaction in
 * EditTransaction and opens a popup. When the popup closes with Save, the grid is reloaded from
 * the server.
 */
using System;
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsPastClockOut : ContentPage
    {
        private TransactionPastClockOut editTransaction;
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        public Command CloseCommand { get; set; }
        public Command EditTransactionCommand { get; set; }
        public AttendanceReportEmployees AttendanceReportEmployees { get; set; }
        public TransactionPastClockOut EditTransaction
        {
            get { return editTransaction; }
            set
            {
                editTransaction = value;
                // The notification lets the popup pick up each newly chosen transaction, unlike
                // the label properties.
                OnPropertyChanged("EditTransaction");
            }
        }

        public string EditLabel { get; set; }
        public string EmployeeLabel { get; set; }
        public string LastTransactionTimeLabel { get; set; }
        public string ClockOutTimeLabel { get; set; }


        public TransactionsPastClockOut()
        {
            this.CloseCommand = new Command(CloseTapped);
            this.EditTransactionCommand = new Command(EditTransactionTapped);

            // The labels raise no change notification, so they are filled before BindingContext is
            // assigned.
            EmployeeLabel = LocalizationHelper.LocalizationText("TimeStudyScoreboardEmployee");
            EditLabel = LocalizationHelper.LocalizationText("NewVersionDrawerUpdate");
            LastTransactionTimeLabel = LocalizationHelper.LocalizationText("LastTransactionTime");
            ClockOutTimeLabel = LocalizationHelper.LocalizationText("ClockOutTimeLabel");

            InitializeComponent();

            BindPage();

            this.BindingContext = this;
        }

        /// <summary>
        /// This is async void, so callers go on at the first await and the grid fills later; any
        /// exception here is not returned to them.
        /// </summary>
        private async void BindPage()
        {
            AttendanceReportEmployees = new AttendanceReportEmployees();
            // Date drops the time of day, so any moment on a day gives midnight of the day before.
            await AttendanceReportEmployees.GetTransactionsPastClockOut(App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1));

            TransactionsPastClockOutGrid.ItemsSource = AttendanceReportEmployees.TransactionsPastClockOut;
        }

        private void EditTransactionTapped(object obj)
        {
            // A null argument is skipped; a non-null argument of another type makes this cast
            // throw.
            TransactionPastClockOut transaction = (TransactionPastClockOut)obj;
            if(transaction!=null)
            {
                EditTransaction = transaction;
                EditTransactionPopup.Show();
            }
        }

        private void CloseTapped(object obj)
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }


        private void PopupClosed(object sender, Controls.TransactionPastClockOutEdit.PopupClosedEventArgs e)
        {
            EditTransactionPopup.IsOpen = false;
            // Only Save reloads; any other button leaves the grid as it was.
            if(e.ButtonTapped == Controls.TransactionPastClockOutEdit.ButtonTapped.Save)
            {
                BindPage();
            }
        }
    }
}
