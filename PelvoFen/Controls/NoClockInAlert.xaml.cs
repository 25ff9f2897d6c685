/*
 * Periodically fetches the current server day's no-clock-in report for the default supervisor and
 * reports whether it has any employees through the ShowControl callback, so the host can show or
 * hide this view. Start builds a BackgroundTimer on the first call, starts it and fetches once at
 * once. Refresh, the timer's callback, fetches again. Stop halts the timer. LoadReportCommand
 * opens the attendance report page.
 */
using PelvoFen.Classes;
using PelvoFen.Models.Enums;
using PelvoFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NoClockInAlert : ContentView
    {
        #region Attributes
        public static readonly BindableProperty RefreshIntervalProperty = BindableProperty.Create(propertyName: nameof(RefreshInterval), returnType: typeof(int), declaringType: typeof(NoClockInAlert), defaultValue: null, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);
        public static readonly BindableProperty NameProperty = BindableProperty.Create(propertyName: nameof(Name), returnType: typeof(string), declaringType: typeof(NoClockInAlert), defaultValue: null, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: OnNameChanged);
        /// <summary>
        /// Host-supplied callback that receives this view and whether any employees lack a
        /// clock-in; when unset, results are dropped.
        /// </summary>
        public static readonly BindableProperty ShowControlProperty = BindableProperty.Create(propertyName: nameof(ShowControl), returnType: typeof(Action<object, bool>), declaringType: typeof(NoClockInAlert), defaultValue: null, defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: null);

        /// <summary>
        /// Created lazily by the first Start and reused by later Start and Stop calls.
        /// </summary>
        private BackgroundTimer BackgroundTimer;

        public Command LoadReportCommand { get; set; }
        #endregion

        #region Public Methods
        public int RefreshInterval
        {
            get => (int)GetValue(RefreshIntervalProperty);
            set => SetValue(RefreshIntervalProperty, value);
        }

        private static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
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
        #endregion

        #region Contructor
        public NoClockInAlert()
        {
            // LoadReportCommand raises no change notification, so it is set before
            // InitializeComponent for XAML bindings made during loading to see it.
            LoadReportCommand = new Command(LoadReportTapped);
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        public async void Start()
        {
            if (BackgroundTimer == null)
            {
                // Name and RefreshInterval are read only here, so changing them after the first
                // Start does not affect the timer.
                BackgroundTimer = new BackgroundTimer(Name, RefreshInterval, Refresh);
            }
            BackgroundTimer.Start();

            // Fetches right away so the view is updated without waiting for the timer's first
            // callback.
            await GetNoClockInTransactions();
        }

        public void Stop()
        {
            BackgroundTimer?.Stop();
        }
        #endregion

        #region Private Methods
        private async void Refresh(TimeSpan elapsed)
        {
            await GetNoClockInTransactions();
        }

        private async Task GetNoClockInTransactions()
        {
            AttendanceReportEmployees transactions = new AttendanceReportEmployees();
            // Start and end are both the server's current date, so the report covers one day.
            await transactions.GetNoClockInReport(App.DefaultSupervisorId, App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.Date);

            // For example, three employees without a clock-in give true and none give false.
            ShowPanel(transactions.NoClockInEmployees.Data.Count > 0);
        }

        private void ShowPanel(bool showPanel)
        {
            ShowControl?.Invoke(this, showPanel);
        }

        private async void LoadReportTapped(object obj)
        {
            // Opens the report filtered to the no-clock-in alert for the same supervisor.
            AttendanceReport report = new AttendanceReport(App.DefaultSupervisorId, AlertControlType.NoClockIn);
            await Application.Current.MainPage.Navigation.PushAsync(report);
        }
        #endregion
    }
}
