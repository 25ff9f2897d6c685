/*
 * Shows supervisors the employees whose total off-job minutes exceed a configured limit,
 * refreshing the list on a timer and telling its host whether the panel should be visible. Start
 * creates a BackgroundTimer on its first call, starts it and loads the report at once; each tick
 * then reloads it through Refresh. The minute limit comes from app settings on first use and is
 * cached in OffJobLimit. Tapping runs LoadReportCommand, which tints the grid while it opens the
 * WorkChartList page. The view is its own binding context, so its XAML binds to these properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelvoFen.Classes;
using PelvoFen.Helpers;
using static PelvoFen.Models.WorkChartScreen;
using PelvoFen.Models;
using PelvoFen.ViewModels;
using PelvoFen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffTimeAlert : ContentView
    {
        /// <summary>
        /// One helper instance is shared by every OffTimeAlert.
        /// </summary>
        static SettingsHelper SettingsHelper = new SettingsHelper(); 

        public static readonly BindableProperty IsSupervisorProperty =
                BindableProperty.Create(propertyName: "IsSupervisor",
                                        returnType: typeof(bool),
                                        declaringType: typeof(OffTimeAlert));

        public static readonly BindableProperty RefreshIntervalProperty =
                BindableProperty.Create(propertyName: "RefreshInterval",
                                        returnType: typeof(int),
                                        declaringType: typeof(OffTimeAlert));

        public static readonly BindableProperty NameProperty =
                BindableProperty.Create(propertyName: "Name",
                                        returnType: typeof(string),
                                        declaringType: typeof(OffTimeAlert),
                                        defaultValue: default(string),
                                        propertyChanged: OnNameChanged);

        /// <summary>
        /// Set by the host and called with this view and whether it should be shown; while it is
        /// unset, visibility requests do nothing.
        /// </summary>
        public static readonly BindableProperty ShowControlProperty =
                BindableProperty.Create(propertyName: "ShowControl",
                                        returnType: typeof(Action<object, bool>),
                                        declaringType: typeof(OffTimeAlert));

        public ICommand LoadReportCommand { get; set; }
        public bool IsSupervisor
        {
            get { return (bool)GetValue(IsSupervisorProperty); }
            set { SetValue(IsSupervisorProperty, value); }
        }
        public int RefreshInterval
        {
            get { return (int)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }
        static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is string name)
            {
                bool isNull = string.IsNullOrEmpty(name);
            }
        }
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public Action<object, bool> ShowControl
        {
            get { return (Action<object, bool>)GetValue(ShowControlProperty); }
            set { SetValue(ShowControlProperty, value); }
        }

        private ObservableCollection<EmployeeRecord> employees;
        public ObservableCollection<EmployeeRecord> Employees
        {
            get
            {
                return employees;
            }
            set
            {
                employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        string gridBackgroundColor = "Transparent";
        public string GridBackgroundColor
        {
            get
            {
                return gridBackgroundColor;
            }
            set
            {
                gridBackgroundColor = value;
                OnPropertyChanged(nameof(GridBackgroundColor));
            }
        }
        /// <summary>
        /// Zero means the limit has not been loaded yet, so a stored limit of 0 is fetched again on
        /// every refresh.
        /// </summary>
        int OffJobLimit = 0;

        BackgroundTimer BackgroundTimer;
        public OffTimeAlert()
        {
            LoadReportCommand = new Command(LoadReportTapped);

            InitializeComponent();

            // Binding to itself lets the XAML reach Employees, GridBackgroundColor and
            // LoadReportCommand directly.
            this.BindingContext = this;
        }
        public async void Start()
        {
            // The timer is built only on the first Start, so Name and RefreshInterval are read
            // then; later changes to them do not reach the running timer.
            if (BackgroundTimer == null)
            {
                BackgroundTimer = BackgroundTimer = new BackgroundTimer(Name, RefreshInterval, new Action<TimeSpan>(Refresh));
            }
            BackgroundTimer.Start();
            await GetOffTimeReport();
        }
        /// <summary>
        /// Start must run first, because BackgroundTimer is only assigned there.
        /// </summary>
        public void Stop()
        {
            BackgroundTimer.Stop();
        }
        private async void Refresh(TimeSpan elapsed)
        {
            await GetOffTimeReport();
        }

        async Task GetOffTimeReport()
        {
            // Non-supervisors are hidden and never load the setting or the employee data.
            if (!IsSupervisor)
            {
                ShowPanel(false);
                return;
            }
            if (OffJobLimit == 0)
            {
                AppSetting item = await SettingsHelper.GetAppSetting("OffJobMinutesLimit");
                OffJobLimit = Convert.ToInt32(item.Value);
            }
            // Without monitor data the method returns before ShowPanel, so the panel keeps
            // whatever visibility it had.
            if (App.WorkChartMonitor == null) { return; }
            if (App.WorkChartMonitor.WorkChartScreen == null) { return; }

            // A plant supervisor sees every employee. Any other supervisor sees only the list
            // stored under their username; a crew with no rows yet lists nobody.
            if (App.IsPlantSupervisor)
            {
                // The comparison is strict: with a limit of 30, an employee at 45 minutes is
                // listed and one at exactly 30 is not.
                Employees = new ObservableCollection<EmployeeRecord>(
                App.WorkChartMonitor.WorkChartScreen.EmployeeRecords.Where(x => x.TotalOffTimeMinutes > OffJobLimit));
            }
            else
            {
                // The lookup key is the signed-in username, and the empty list default gives an
                // empty result instead of a missing-key error.
                Employees = new ObservableCollection<EmployeeRecord>(
                App.WorkChartMonitor.WorkChartScreen.EmployeeRecordsFiltered.GetValueOrDefault(App.DeviceInfoData.User.username, new List<EmployeeRecord>()).Where(x => x.TotalOffTimeMinutes > OffJobLimit));
            }
            // The panel is requested only when at least one employee passed the filter.
            ShowPanel(Employees.Count > 0);
        }
        void ShowPanel(bool showPanel)
        {
            ShowControl?.Invoke(this, showPanel);
        }
        private async void LoadReportTapped(object obj)
        {
            // The white tint marks the tap while the page is pushed, and it is reset to
            // transparent once PushAsync completes.
            Device.BeginInvokeOnMainThread(() =>
            {
                GridBackgroundColor = "White";
            });
            await Application.Current.MainPage.Navigation.PushAsync(new WorkChartList(App.WorkChartMonitor));

            Device.BeginInvokeOnMainThread(() =>
            {
                GridBackgroundColor = "Transparent";
            });
        }
    }
}
