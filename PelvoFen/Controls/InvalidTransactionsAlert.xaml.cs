/*
 * Shows an alert that tracks whether any attendance transactions from the previous server day
 * extend past clock-out, and lets the user open the matching report. Start creates a background
 * timer once, starts it and checks immediately; each tick repeats the check. Each check reports
 * show or hide to the host through the ShowControl callback. Stop halts the timer and later Start
 * calls reuse it.
 */
using PelvoFen.Classes;
using PelvoFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvalidTransactionsAlert : ContentView
    {
        public static readonly BindableProperty RefreshIntervalProperty = BindableProperty.Create("RefreshInterval", typeof(int), typeof(InvalidTransactionsAlert), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty NameProperty = BindableProperty.Create("Name", typeof(string), typeof(InvalidTransactionsAlert), default(string), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnNameChanged);
        public static readonly BindableProperty ShowControlProperty = BindableProperty.Create(nameof(ShowControl), typeof(Action<object, bool>), typeof(NoClockOutAlert), defaultBindingMode: BindingMode.TwoWay);

        private static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public Command LoadReportCommand { get; set; }
        public int RefreshInterval
        {
            get => (int)GetValue(RefreshIntervalProperty);
            set => SetValue(RefreshIntervalProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public Action<object, bool> ShowControl
        {
            get => (Action<object, bool>)GetValue(ShowControlProperty);
            set => SetValue(ShowControlProperty, value);
        }

        BackgroundTimer BackgroundTimer;

        public InvalidTransactionsAlert()
        {
            // Assigned before InitializeComponent because this property raises no change
            // notification, so anything bound to it later would not see a new value.
            LoadReportCommand = new Command(LoadReportTapped);
            InitializeComponent();
        }

        /// <summary>
        /// Start giving updates to parent control
        /// </summary>
        public async void Start()
        {
            // The timer is built only on the first Start, so Name or RefreshInterval changes made
            // after that are not passed to it.
            if (BackgroundTimer == null)
            {
                BackgroundTimer = new BackgroundTimer(Name, RefreshInterval, Refresh);
            }
            BackgroundTimer.Start();

            // Runs one check right away so the host gets a result without waiting a full refresh
            // interval.
            await GetTransactionsPastClockOut();
        }

        /// <summary>
        /// Stop giving refresh updates to parent page
        /// </summary>
        public void Stop()
        {
            BackgroundTimer?.Stop();
        }

        private async void Refresh(TimeSpan elapsed)
        {
            await GetTransactionsPastClockOut();
        }

        private async Task GetTransactionsPastClockOut()
        {
            var transactions = new AttendanceReportEmployees();
            // Queries for midnight one day before the server's current date, not the device clock.
            await transactions.GetTransactionsPastClockOut(App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1));
            // Zero results hide the panel and any positive count shows it.
            ShowPanel(transactions.TransactionsPastClockOut.Count > 0);
        }

        private void ShowPanel(bool showPanel)
        {
            // With no callback assigned, the result is dropped.
            ShowControl?.Invoke(this, showPanel);
        }

        
        private async void LoadReportTapped(object obj)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new TransactionsPastClockOut());
        }
    }
}
