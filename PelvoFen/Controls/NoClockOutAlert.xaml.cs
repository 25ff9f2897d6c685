/*
 * Periodically checks for employees with no clock-out under the default supervisor and tells the
 * host whether to show its alert through the ShowControl callback. Start creates the
 * BackgroundTimer once from Name and RefreshInterval, starts it and then runs an immediate check;
 * each tick runs the same check through Refresh. LoadReportCommand opens the attendance report for
 * the no-clock-out alert type.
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
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoClockOutAlert : ContentView
    {
        /// <summary>
        /// Stays null until the first Start, so Stop must not be called before Start.
        /// </summary>
        private BackgroundTimer BackgroundTimer;

        public static readonly BindableProperty RefreshIntervalProperty = BindableProperty.Create(
            propertyName: nameof(RefreshInterval),
            returnType: typeof(int),
            declaringType: typeof(NoClockOutAlert),
            propertyChanged: null);

        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            propertyName: nameof(Name),
            returnType: typeof(string),
            declaringType: typeof(NoClockOutAlert),
            defaultValue: default(string));

        /// <summary>
        /// Receives this control and true to show the panel or false to hide it; when unset,
        /// results are dropped by the null-conditional call in ShowPanel.
        /// </summary>
        public static readonly BindableProperty ShowControlProperty = BindableProperty.Create(
            propertyName: nameof(ShowControl),
            returnType: typeof(Action<object, bool>),
            declaringType: typeof(NoClockOutAlert),
            propertyChanged: null);

        private int showControlWidth;

        public int ShowControlWidth
        {
            get { return showControlWidth; }
            set
            {
                showControlWidth = value;
                OnPropertyChanged(nameof(ShowControlWidth));
            }
        }

        private int showControlHeight;

        public int ShowControlHeight
        {
            get { return showControlHeight; }
            set
            {
                showControlHeight = value;
                OnPropertyChanged(nameof(ShowControlHeight));
            }
        }

        public int ControlWidth = 110;
        public int ControlHeight = 80;

        public NoClockOutAlert()
        {
            // Set before the XAML loads because this property raises no change notification, so
            // later assignment would not reach existing bindings.
            LoadReportCommand = new Command(LoadReportTapped);

            InitializeComponent();
        }

        public async void Start()
        {
            if (BackgroundTimer == null)
            {
                // Name and RefreshInterval are read only here, so changing them after the first
                // Start does not affect the timer.
                BackgroundTimer = new BackgroundTimer(Name, RefreshInterval, Refresh);
            }

            BackgroundTimer.Start();
            // Checks at once instead of waiting a full interval for the first tick.
            await GetNoClockOutTransactions();
        }

        public void Stop()
        {
            BackgroundTimer.Stop();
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

        /// <summary>
        /// The elapsed time is ignored; every tick repeats the same query.
        /// </summary>
        private async void Refresh(TimeSpan elapsed)
        {
            await GetNoClockOutTransactions();
        }

        private async Task GetNoClockOutTransactions()
        {
            var transactions = new AttendanceReportEmployees();
            
            // Server time 14:30 gives a range from yesterday 00:00 to today 00:00.
            await transactions.GetNoClockOutReport(App.DefaultSupervisorId, App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1), App.TORRONIXServerTime.CurrentDateTime.Date);

            // Zero records hides the panel; one or more shows it.
            ShowPanel(transactions.NoClockOutEmployees.Data.Count > 0);
        }

        private void ShowPanel(bool showPanel)
        {
            ShowControl?.Invoke(this, showPanel);
        }

        private async void LoadReportTapped(object obj)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new AttendanceReport(App.DefaultSupervisorId, AlertControlType.NoClockOut));
        }
    }
}
