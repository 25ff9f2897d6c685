/*
 * Loads reference data through shared helpers into static App fields, lists employees for
 * selection, and on login saves the chosen user to the device record before swapping the main page
 * for the shell. BindPage runs each time the page appears and again when the connectivity service
 * reports that the internet is back, and a flag makes overlapping calls return at once. BindPage
 * must run before GetWorkSchedules reads the work center and before login uses the device record.
 * Login then loads supervisor status and the break and lunch time studies, in that order, before
 * navigating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Classes;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using Newtonsoft.Json;
using PelvoFen.Models;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Api;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Helpers are static, so every LoginPage instance shares the same helper objects.
        /// </summary>
        public static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        static OffLineStorageHelper OfflineStorageHelper = new OffLineStorageHelper();
        static DeviceInfoHelper DeviceInfoHelper = new DeviceInfoHelper();
        static WorkCenterHelper WorkCenterHelper = new WorkCenterHelper();
        static SettingsHelper SettingsHelper = new SettingsHelper();
        static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();

        ObservableCollection<Employee> allUsers;

        Employee selectedUser;
        List<string> recentUsers;
        string loginButtonText;
        /// <summary>
        /// Set for the length of a BindPage run so a second call made meanwhile returns instead of
        /// loading everything again.
        /// </summary>
        bool BindingPage = false;       
        public Command LoginCommand { get; }
        /// <summary>
        /// Reaches the same login path as LoginCommand; the command parameter is dropped.
        /// </summary>
        public Command LoginCommandNew { get; }

        /// <summary>
        /// Each property setter raises OnPropertyChanged so bound controls pick up the new value.
        /// </summary>
        public ObservableCollection<Employee> AllUsers
        {
            get => allUsers;
            set
            {
                allUsers = value;
                OnPropertyChanged(nameof(AllUsers));
            }
        }
        public Employee SelectedUser
        {
            get => selectedUser;
            set
            {
                selectedUser = value;
                OnPropertyChanged(nameof(SelectedUser));
            }
        }
        public List<string> RecentUsers
        {
            get => recentUsers;
            set
            {
                recentUsers = value;
                OnPropertyChanged(nameof(RecentUsers));
            }
        }
        public string LoginButtonText
        {
            get => loginButtonText;
            set
            {
                loginButtonText = value;
                OnPropertyChanged(nameof(LoginButtonText));
            }
        }

        public LoginPage()
        {
            // Commands are built before InitializeComponent, so any XAML binding evaluated during
            // initialization already finds them set.
            LoginCommand = new Command(OnLoginClicked);
            LoginCommandNew = new Command(LoginTapped);
            InitializeComponent();            
        }
        private void LoginTapped(object obj)
        {
           // OnLoginClicked never reads its argument, so null is enough here.
           OnLoginClicked(null);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            VersionNumber.Text = "Version: " + AppInfo.VersionString; 
            await BindPage();

            if (App.InternetConnectivity != null)
            {
                // Subscribing here and removing the handler in OnDisappearing keeps one handler
                // per visible page, instead of adding another on every appearance.
                App.InternetConnectivity.OnInternetRestored += OnInternetRestored;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribe from the event if the page disappears
            if (App.InternetConnectivity != null)
            {
                App.InternetConnectivity.OnInternetRestored -= OnInternetRestored;
            }
        }
        /// <summary>
        /// A restore that fires while a bind is still running is skipped by the BindingPage guard.
        /// </summary>
        private async void OnInternetRestored(object sender, EventArgs e)
        {
            //Data Service is calling internet restored. may need to update binding.
            await BindPage();
        }

        async Task GetSupervisors()
        {
            var supervisors = await WorkCenterHelper.GetSupervisors();
            // A null result is replaced by an empty list, so readers of App.Supervisors need no
            // null check.
            App.Supervisors = supervisors ?? new List<string>();
        }
        public async Task BindPage()
        {
            if (BindingPage) return;
            BindingPage = true;

            // Server time is set up first, ahead of the supervisor, localization and employee
            // loads.
            await InitTORRONIXServerTime();
            await GetSupervisors();
            
            var localizations = await LocalizationHelper.GetLocalizations();
            // A null or empty result keeps the localizations already held instead of wiping them.
            App.LocalizationRecords = localizations != null && localizations.Count > 0 ? localizations : App.LocalizationRecords;

            LoginButtonText = LocalizationHelper.LocalizationText("LoginLogin");

            var deviceInfo = await DeviceInfoHelper.GetDeviceInfo();
            // With no stored device record, the in-memory App.DeviceInfoData is saved; otherwise
            // the stored JSON replaces it, bringing back the last user and work center.
            if (deviceInfo == null)
            {
                await DeviceInfoHelper.AddDeviceInfo(App.DeviceInfoData);               
            }
            else
            {
                App.DeviceInfoData = JsonConvert.DeserializeObject<DeviceInfoData>(deviceInfo.data);
            }

            var employeeHelper = new EmployeeHelper();
            var users = await employeeHelper.GetAllUsers();
            // Missing users give an empty list; App.Users receives a separate List built from the
            // collection.
            AllUsers = users != null ? users.Users : new ObservableCollection<Employee>();
            App.Users = AllUsers.ToList();
            
            var notallowNoClockInOnACard = await SettingsHelper.GetAppSetting("NotAllowNoClockInOnACard");
            var NotAllowNoClockInOnACard = notallowNoClockInOnACard?.Value;

            // Convert.ToBoolean turns a missing (null) value into false and accepts "true"/"false"
            // in any case; any other text throws FormatException.
            App.NotAllowNoClockInOnACard = Convert.ToBoolean(NotAllowNoClockInOnACard);

            var notRestoreClockInOnACardSetting = await SettingsHelper.GetAppSetting("NotRestoreNoClockInOnACard");
            var NotRestoreNoClockInOnACard = notRestoreClockInOnACardSetting?.Value;

            App.NotRestoreNoClockInOnACard = Convert.ToBoolean(NotRestoreNoClockInOnACard);
            
            if (App.DeviceInfoData.User != null)
            {
                // Reselects the previously saved user by id; gives null if that employee is no
                // longer in the list.
                SelectedUser = AllUsers.FirstOrDefault(x => x.id == App.DeviceInfoData.User.id);
            }
            await GetWorkSchedules();           

            BindingPage = false;          
        }

        private async void OnLoginClicked(object obj)
        {
             Device.BeginInvokeOnMainThread(() => IsBusy = true);

            // With no user selected, only the busy flag toggles and the page stays put.
            if (SelectedUser != null)
            {
                App.DeviceInfoData.User = SelectedUser;
                // The chosen user is saved before the supervisor check, which reads
                // App.DeviceInfoData.User.
                await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
                await IsPlantSupervisor();
                await LoadBreakTS();
                await LoadLunchTS();


                // Replacing MainPage with the shell takes the login page out of navigation.
                Application.Current.MainPage = new AppShell();
            }
            Device.BeginInvokeOnMainThread(() => IsBusy = false);
        }

        private async Task LoadBreakTS()
        {
            var s = await SettingsHelper.GetAppSetting("BreakTSId");
            // The setting value is parsed as an id; a null value converts to 0, and non-numeric
            // text throws.
            var tmp = await TimeStudyHelper.GetTimeStudyById(Convert.ToInt32(s.Value));
            App.BreakTS = new TimeStudyEditControl(tmp, 0, false, autoBindPage: true);
            App.BreakTS.DisplayInMaster = false;
        }

        private async Task LoadLunchTS()
        {
            var s = await SettingsHelper.GetAppSetting("LunchTSId");
            var tmp = await TimeStudyHelper.GetTimeStudyById(Convert.ToInt32(s.Value));
            App.LunchTS = new TimeStudyEditControl(tmp, 0, false, autoBindPage: true);
            App.LunchTS.DisplayInMaster = false;
        }
        private async Task InitTORRONIXServerTime()
        {
            //just grab the value and leave it alone.
            var torronixRefreshInterval = await SettingsHelper.GetAppSetting("TORRONIXTimeServerRefreshInterval");
            // The setting value becomes the integer refresh interval passed to the server-time
            // object.
            App.TORRONIXServerTime = new TORRONIXServerTime(Convert.ToInt32(torronixRefreshInterval.Value));
        }

        async Task GetWorkSchedules()
        {        
            var x = await WorkCenterHelper.GetWorkCenters();
            App.WorkCenters = x ?? new List<WorkCenter>();

            // When the device has no work center yet, the first one loaded becomes its default.
            if (App.DeviceInfoData.WorkCenter == null && App.WorkCenters.Count > 0)
                App.DeviceInfoData.WorkCenter = App.WorkCenters.FirstOrDefault();
            
                // With no work center at all, -1 is sent as the id.
                var r = new GetWorkScheduleByWorkcenter() { workCenterId = App.DeviceInfoData.WorkCenter != null ? App.DeviceInfoData.WorkCenter.Id : -1 } ;
                try
                {
                var res = await ApiClient.Dispatch<List<WorkCenterSchedule>>(r);
                App.Schedules = res != null ? res.Content : new List<WorkCenterSchedule>();
                }
                catch (Exception ex)
                {
                    // On failure the exception text is shown and App.Schedules keeps whatever it
                    // held before.
                    await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
                }        
        }
        async Task IsPlantSupervisor()
        {
            //stick supervisor values in gloabal for faster access.
            var plantSupervisors = await SettingsHelper.GetAppSetting("PlantSupervisors");
            if (plantSupervisors != null)
            {
                var supervisors = JsonConvert.DeserializeObject<List<PlantSupervisor>>(plantSupervisors.Value);
                // A user counts as a plant supervisor when any listed entry's Username exactly
                // matches the user's username.
                App.IsPlantSupervisor = supervisors.Where(x => x.Username == App.DeviceInfoData.User.username).Count() > 0;
                if (App.IsPlantSupervisor)
                {
                    // Plant supervisors get 0 as the default supervisor id; everyone else defaults
                    // to their own employee id.
                    App.DefaultSupervisorId = 0;
                }
                else
                {
                    App.DefaultSupervisorId = App.DeviceInfoData.User.id;
                }
            }
        }
    }
}
