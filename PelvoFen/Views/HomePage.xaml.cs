/*
 * Builds the home screen, whose buttons open the app's feature pages through Command properties,
 * and keeps the device's saved work center and language preference in step with the pickers. The
 * constructor wires every command, loads the XAML, and for supervisors starts the work chart
 * monitor and the alert panels before restoring language and work center from App.DeviceInfoData.
 * Each time the page appears, OnAppearing rebuilds the button grid from an app setting and the
 * user's role. Alert panels report back through ShowControl, which adds or removes them from
 * AlertControls, while the tap handlers toggle Loading around page pushes so the view can show
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Api.Requests;
using PelvoFen.Classes;
using PelvoFen.Controls;
using PelvoFen.Controls.Local;
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// These helpers are static, so every HomePage instance shares one of each; SettingsHelper
        /// is declared the same way further down.
        /// </summary>
        private static DeviceInfoHelper DeviceInfoHelper = new DeviceInfoHelper();
        private static WorkCenterHelper WorkCenterHelper = new WorkCenterHelper();
        private static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        public Command SupervisorDashboardCommand { get; set; }
        public Command TimeStudiesCommand { get; set; }
        public Command TimeStudiesNewCommand { get; set; }
        public Command ReviewAcardTimestudyCommand { get; set; }
        public Command DiagnosticCommand { get; set; }
        public Command RepackCommand { get; set; }
        public Command DropsCommand { get; set; }
        public Command UDOCommand { get; set; }
        public Command InventoryAdjustmentCommand { get; set; }
        public Command PhysicalInventoryCommand { get; set; }
        public Command ActiveEmployeesCommand { get; set; }
        public Command AttendanceCommand { get; set; }
        public Command WorkChartCommand { get; set; }
        public Command DailyInventoryCommand { get; set; }
        public Command EmployeeMaintenanceCommand { get; set; }
        public System.Windows.Input.ICommand AlertVisibilitySetCommand { get; set; }
        private bool buttonEnabled;
        /// <summary>
        /// Flips to true the first time a work center is chosen, through WorkCenterSelected, and is
        /// never set back to false in this class.
        /// </summary>
        public bool ButtonEnabled
        {
            get { return buttonEnabled; }
            set
            {
                buttonEnabled = value;
                OnPropertyChanged("ButtonEnabled");
            }
        }
        private WorkCenter selectedWorkcenter;
        private static SettingsHelper SettingsHelper = new SettingsHelper();

        /// <summary>
        /// The setter runs WorkCenterSelected before raising the change, so assigning here also
        /// writes App.DeviceInfoData.WorkCenter and persists it. Assigning null, as happens when no
        /// list entry matches, still goes through that path.
        /// </summary>
        public WorkCenter SelectedWorkcenter
        {
            get { return selectedWorkcenter; }
            set
            {
                selectedWorkcenter = value;
                WorkCenterSelected();
                OnPropertyChanged("SelectedWorkcenter");
            }
        }
        private List<WorkCenter> workCenters;
        public List<WorkCenter> WorkCenters
        {
            get { return workCenters; }
            set
            {
                workCenters = value;
                OnPropertyChanged("WorkCenters");
            }
        }

        /// <summary>
        /// The only two language options offered; the chosen string is stored as-is in
        /// App.DeviceInfoData.LanguagePreference.
        /// </summary>
        public List<string> LanguagePreferences { get; set; } = new List<string>
        {
            "English",
            "Espanol"
        };

        /// <summary>
        /// Read-only view of the shared App.DeviceInfoData, so reads here and writes through
        /// App.DeviceInfoData refer to the same object.
        /// </summary>
        public DeviceInfoData AppVariables { get => App.DeviceInfoData; }
        public List<string> languagePreference;
        public List<string> LanguagePreference
        {
            get { return languagePreference; }
            set
            {
                languagePreference = value;
                OnPropertyChanged("LanguagePreference");
            }
        }

        private string selectedLanguagePreference;
        /// <summary>
        /// Setting this always calls SaveLanguagePreference, which restarts the shell only when the
        /// value differs from the stored preference.
        /// </summary>
        public string SelectedLanguagePreference
        {
            get { return selectedLanguagePreference; }
            set
            {
                selectedLanguagePreference = value;
                OnPropertyChanged("SelectedLanguagePreference");
                SaveLanguagePreference(selectedLanguagePreference);
            }
        }

        private bool loading;
        public bool Loading
        {
            get { return loading; }
            set
            {
                loading = value;
                OnPropertyChanged("Loading");
            }
        }

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private AttendanceReportEmployees AttendanceReportEmployees;

        private ObservableCollection<ScreenButton> screenButtons;
        public ObservableCollection<ScreenButton> ScreenButtons
        {
            get { return screenButtons; }
            set
            {
                screenButtons = value;
                OnPropertyChanged("ScreenButtons");
            }
        }

        private ObservableCollection<WaitButton> waitButtons;
        public ObservableCollection<WaitButton> WaitButtons
        {
            get { return waitButtons; }
            set
            {
                waitButtons = value;
                OnPropertyChanged("WaitButtons");
            }
        }

        /// <summary>
        /// Starts as an empty collection so ShowControl can add to it before any binding sets it.
        /// </summary>
        private ObservableCollection<ContentView> alertControls = new ObservableCollection<ContentView>();
        public ObservableCollection<ContentView> AlertControls
        {
            get { return alertControls; }
            set
            {
                alertControls = value;
                OnPropertyChanged("AlertControls");
            }
        }

        /// <summary>
        /// Holds every alert panel created for supervisors, including those currently hidden;
        /// AlertControls holds only the ones shown.
        /// </summary>
        private List<ContentView> alertControlList;

        private bool alertPanelVisible = true;
        public bool AlertPanelVisible
        {
            get { return alertPanelVisible; }
            set
            {
                alertPanelVisible = value;
                OnPropertyChanged("AlertPanelVisible");
            }
        }

        private string testDateTime;
        public string TestDateTime
        {
            get { return testDateTime; }
            set
            {
                testDateTime = value;
                OnPropertyChanged("TestDateTime");
            }
        }

        private string blState;
        public string BLState
        {
            get { return blState; }
            set
            {
                blState = value;
                OnPropertyChanged("BLState");
            }
        }



        private BreakLunchTimer BreakLunchTimer;
        private ContentView cv;

        /// <summary>
        /// Commands are created before InitializeComponent so they already exist while the XAML
        /// loads. Language is restored before the work center, and both setters may write to
        /// App.DeviceInfoData.
        /// </summary>
        public HomePage()
        {
            // Registers this page in the static App.HomePage before any other setup.
            App.HomePage = this;
            SupervisorDashboardCommand = new Command(SupervisorDashboardTapped);
            TimeStudiesCommand = new Command(TimeStudiesTapped);
            TimeStudiesNewCommand = new Command(TimeStudiesNewTapped);
            ReviewAcardTimestudyCommand = new Command(ReviewAcardTimestudyTapped);
            DiagnosticCommand = new Command(DiagnosticTapped);
            RepackCommand = new Command(RepackTapped);
            DropsCommand = new Command(DropsTapped);
            UDOCommand = new Command(UDOTapped);
            InventoryAdjustmentCommand = new Command(InventoryAdjustmentTapped);
            PhysicalInventoryCommand = new Command(PhysicalInventoryTapped);
            ActiveEmployeesCommand = new Command(ActiveEmployeesTapped);
            AttendanceCommand = new Command(AttendanceTapped);
            WorkChartCommand = new Command(WorkChartTapped);
            DailyInventoryCommand = new Command(DailyInventoryTapped);
            EmployeeMaintenanceCommand = new Command(EmployeeMaintenanceTapped);
            AlertVisibilitySetCommand = new Command<bool>(AlertVisbilitySet);
            TestCommand = new Command(TestTapped);

            InitializeComponent();

            // Only supervisors and plant supervisors get the work chart monitor and alert panels;
            // WorkChartTapped reads App.WorkChartMonitor, and its button is added for these roles
            // only.
            if (App.IsPlantSupervisor || App.IsSupervisor)
            {
                InitWorkChart();
                InitAlertPanels();
            }

            Title = DeviceInfoHelper.AppVersionAndDeviceId;

            SetLanguagePreference();

            SetWorkCenter();

            // Subscribes to local notification taps so that a tapped notification opens the work
            // chart through ProcessPushNotificationTap.
            Plugin.LocalNotification.LocalNotificationCenter.Current.NotificationActionTapped += ProcessPushNotificationTap;
        }

        private void InitWorkChart()
        {
            // The monitor is seeded with the current server time from App.TORRONIXServerTime.
            App.WorkChartMonitor = new WorkChartMonitor(App.TORRONIXServerTime.CurrentDateTime);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The button collection is rebuilt on every appearance, so a changed
            // DisplayOldTimeStudyButton setting shows up the next time this page is displayed.
            await InitializeScreenButtons();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void InitAlertPanels()
        {
            alertControlList = new List<ContentView>();

            if (App.IsPlantSupervisor || App.IsSupervisor)
            {
                // Each panel gets ShowControl as its callback, which moves it in and out of
                // AlertControls, and the same RefreshInterval value.
                alertControlList.Add(new NewVersionAlert() { Name = "NewVersionAlert", ShowControl = ShowControl, RefreshInterval = 300000 });
                alertControlList.Add(new NoClockInAlert() { Name = "NoClockInAlert", ShowControl = ShowControl, RefreshInterval = 300000 });
                alertControlList.Add(new NoClockOutAlert() { Name = "NoClockOutAlert", ShowControl = ShowControl, RefreshInterval = 300000 });
                alertControlList.Add(new InvalidTransactionsAlert() { Name = "InvalidTransactionAlert", ShowControl = ShowControl, RefreshInterval = 300000 });
                // Only the off-time panel is told about the supervisor role, and the value is
                // always true here because of the enclosing check.
                alertControlList.Add(new OffTimeAlert() { Name = "OffTimeAlert", ShowControl = ShowControl, RefreshInterval = 300000, IsSupervisor = (App.IsSupervisor || App.IsPlantSupervisor) });
            }

            foreach (var c in alertControlList)
            {
                // The alert panel's public parameterless Start method is found on its runtime type
                // and invoked by reflection; every panel added above must expose such a method, or
                // GetMethod returns null and the Invoke call throws.
                Type type = c.GetType();
                System.Reflection.MethodInfo start = type.GetMethod("Start");
                start.Invoke(c, null);
            }
        }

        /// <summary>
        /// The sender must be a ContentView, or the cast throws. The Contains check keeps a panel
        /// from being listed twice when it reports "show" repeatedly, and removing a panel that is
        /// not listed leaves the collection unchanged.
        /// </summary>
        private void ShowControl(object sender, bool showControl)
        {
            if (showControl)
            {
                if (!AlertControls.Contains((ContentView)sender))
                {
                    AlertControls.Add((ContentView)sender);
                }
            }
            else
            {
                AlertControls.Remove((ContentView)sender);
            }
        }

        /// <summary>
        /// Loading is raised and lowered within one synchronous call, so the view sees both changes
        /// back to back.
        /// </summary>
        private void SetWorkCenter()
        {
            Loading = true;
            WorkCenters = App.WorkCenters;
            if (App.DeviceInfoData.WorkCenter != null)
            {
                // Matches by Id against App.WorkCenters, which must not be null at this point or
                // FirstOrDefault throws. With no match the result is null, and the
                // SelectedWorkcenter setter then stores null in App.DeviceInfoData.WorkCenter.
                SelectedWorkcenter = WorkCenters.FirstOrDefault(x => x.Id == App.DeviceInfoData.WorkCenter.Id);
            }

            Loading = false;
        }

        /// <summary>
        /// Called from the constructor with the stored value, so the resulting
        /// SaveLanguagePreference call finds the same language and only toggles Loading.
        /// </summary>
        private void SetLanguagePreference()
        {
            if (AppVariables.LanguagePreference != null)
            {
                SelectedLanguagePreference = AppVariables.LanguagePreference;
            }
        }

        /// <summary>
        /// When the language changes, for example from "English" to "Espanol", the preference is
        /// saved to the device record first. The app's MainPage is then replaced with a new
        /// AppShell, which discards the current navigation stack, including this page.
        /// </summary>
        private async void SaveLanguagePreference(string language)
        {
            Loading = true;
            if (App.DeviceInfoData.LanguagePreference != language)
            {
                App.DeviceInfoData.LanguagePreference = language;
                await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
                Application.Current.MainPage = new AppShell();
            }

            Loading = false;
        }

        private async void SupervisorDashboardTapped(object parameters)
        {
            Loading = true;
            await Navigation.PushAsync(new SupervisorListPage());
            Loading = false;
        }

        private async void TimeStudiesTapped(object parameters)
        {
            Loading = true;
            var page = new TimeStudyList();
            // UseOld and UseNew select which time study edit screen the list opens; the two
            // handlers differ only in this value.
            page.TimeStudyEditScreen = TimeStudyEditScreen.UseOld;
            await Navigation.PushAsync(page);
            Loading = false;
        }

        private async void TimeStudiesNewTapped(object obj)
        {
            Loading = true;
            var page = new TimeStudyList();
            page.TimeStudyEditScreen = TimeStudyEditScreen.UseNew;
            await Navigation.PushAsync(page);
            Loading = false;
        }

        private async void ReviewAcardTimestudyTapped(object parameters)
        {
            Loading = true;
            await Navigation.PushAsync(new ReviewAcardTimestudyPage());
            Loading = false;
        }

        private async void RepackTapped(object parameters)
        {
            Loading = true;

            // The close handler is attached before the user picks a work center, so it is in place
            // for whichever choice opens the view.
            var repack = new RepackAcardView();
            repack.OnFormClosed += ProcessRepack;

            // DisplayActionSheet returns the text of the chosen button, so "Cancel" or a dismissal
            // falls through to the default case.
            var response = await Application.Current.MainPage.DisplayActionSheet("Select Work Center", "Cancel", null, "Repack", "Woodshop");

            switch (response)
            {
                case "Repack":
                    // App.DeviceInfoData.WorkCenter is written directly here, not through
                    // SelectedWorkcenter, so the picker is not updated and UpdateDeviceInfo is not
                    // called. If no work center has that exact name, null is stored.
                    App.DeviceInfoData.WorkCenter = App.WorkCenters.FirstOrDefault(wc => wc.Workcenter == "Repack");
                    await Navigation.PushAsync(repack);
                    break;

                case "Woodshop":
                    App.DeviceInfoData.WorkCenter = App.WorkCenters.FirstOrDefault(wc => wc.Workcenter == "Woodshop");
                    await Navigation.PushAsync(repack);
                    break;

                default:
                    // Any choice other than the two work centers pops the current page off the
                    // navigation stack.
                    await Navigation.PopAsync();
                    break;
            }

            Loading = false;
        }

        private async void ProcessRepack(object o, RepackAcardView.FormClosedEventArgs e)
        {
            // Only a saved form continues; any other FormState ends without a page push or a
            // change to Loading.
            if (e.FormState == RepackAcardView.FormState.Saved)
            {
                Loading = true;
                // The type pattern skips the push when the lookup returns null or some other type,
                // so a study that cannot be loaded leaves the user on the current screen.
                if ((await TimeStudyHelper.GetTimeStudyById(e.TimeStudy.Id)) is EditTimestudyRequest timeStudy)
                {
                    var page = new EditTimeStudy(timeStudy);
                    await Navigation.PushAsync(page);
                }
                Loading = false;
            }
        }

        private async void DropsTapped(object parameters)
        {
            // Sets the page's built-in IsBusy as well as Loading, unlike the other tap handlers.
            IsBusy = true;
            Loading = true;
            await Navigation.PushAsync(new DropIndexPage());
            Loading = false;
            IsBusy = false;
        }

        private async void UDOTapped(object parameters)
        {
            Loading = true;
            await Navigation.PushAsync(new UDOIndexPage());
            Loading = false;
        }

        private async void InventoryAdjustmentTapped(object parameters)
        {
            Loading = true;
            await Navigation.PushAsync(new InventoryAdjustmentList());
            Loading = false;
        }

        private async void PhysicalInventoryTapped(object parameter)
        {
            Loading = true;
            var page = new PhysicalInventoryReceiving();
            await Navigation.PushAsync(page);
            Loading = false;
        }

        private void ActiveEmployeesTapped(object parameters)
        {
            Navigation.PushAsync(new ActiveEmployees());
        }

        private void AttendanceTapped(object parameters)
        {
            // The attendance report always opens on the NoClockIn screen for
            // App.DefaultSupervisorId when started from the home button.
            ShowAttandanceReport(AlertControlType.NoClockIn);
        }

        private void ShowAttendanceReport(object sender, AttendanceReportControl.ShowReportArgs e) { ShowAttandanceReport(e.Screen); }

        private async void ShowAttandanceReport(AlertControlType intialScreen)
        {
            await Navigation.PushAsync(new AttendanceReport(App.DefaultSupervisorId, intialScreen));
        }

        private void DiagnosticTapped(object parameters)
        {
            // TimeStudyEditScreen is left unset, so TimeStudyList uses its own default, unlike the
            // two time study buttons.
            Navigation.PushAsync(new TimeStudyList());
        }


        /// <summary>
        /// ButtonEnabled and the device's work center are set before the first await. The device
        /// record is saved after PopulateWorkCenterSchedule completes.
        /// </summary>
        private async void WorkCenterSelected()
        {
            ButtonEnabled = true;
            App.DeviceInfoData.WorkCenter = SelectedWorkcenter;
            await PopulateWorkCenterSchedule();
            await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
        }

        private async Task PopulateWorkCenterSchedule()
        {
        }

        private async void WorkChartTapped(object parameters)
        {
            // The work chart opens only after the monitor reports a LastUpdated other than
            // DateTime.MinValue and its screen has a Supervisors list; before that, the user gets
            // an alert and nothing is pushed.
            if (App.WorkChartMonitor.LastUpdated == DateTime.MinValue || App.WorkChartMonitor.WorkChartScreen.Supervisors == null)
            {
                await DisplayAlert("Alert", "Work chart initializing. Try again in a few minutes", "Ok");
                return;
            }

            await Navigation.PushAsync(new WorkChartList(App.WorkChartMonitor));
        }

        private async void DailyInventoryTapped(object parameters)
        {
            await Navigation.PushAsync(new DailyInventory(App.TORRONIXServerTime.CurrentDateTime));
        }

        private async void EmployeeMaintenanceTapped(object parameters)
        {
            await Navigation.PushAsync(new EmployeeMaintenance());
        }

        /// <summary>
        /// Only a tap on the notification itself, with IsTapped true, opens the work chart; other
        /// notification actions are ignored.
        /// </summary>
        public void ProcessPushNotificationTap(Plugin.LocalNotification.EventArgs.NotificationActionEventArgs e)
        {
            if (e.IsTapped)
            {
                WorkChartTapped(null);
            }
        }

        /// <summary>
        /// The counter and the flag are instance state shared across all calls to
        /// AlertVisbilitySet.
        /// </summary>
        private int AlertPanelCount = 0;
        private bool AlertPanelVisibilityChange = false;
        /// <summary>
        /// Each call counts one panel's report, and the flag becomes true once any call passes true
        /// and stays true. Visibility is applied only on the call where the count equals
        /// AlertControls.Count. With three shown panels reporting false, true, false, the third
        /// call sets AlertPanelVisible to true.
        /// </summary>
        private void AlertVisbilitySet(bool visibilty)
        {
            AlertPanelCount++;
            if (!AlertPanelVisibilityChange)
                AlertPanelVisibilityChange = visibilty;
            if (AlertPanelCount == AlertControls.Count)
            {
                AlertPanelVisible = AlertPanelVisibilityChange;
            }
        }


        private async Task InitializeScreenButtons()
        {
            // Read on each call, so the old time study button's visibility follows the
            // DisplayOldTimeStudyButton setting at the moment the page appears.
            var oldTimeStudyButton = await SettingsHelper.GetAppSetting("DisplayOldTimeStudyButton");

            // Assigning a new collection, rather than clearing the old one, raises ScreenButtons
            // through the property setter so the bound grid picks up the replacement.
            ScreenButtons = new ObservableCollection<ScreenButton>
            {
            new ScreenButton { ControlKey = "HomeSupervisorDashboard", Command = SupervisorDashboardCommand, FontSize = NamedSize.Medium, BackgroundColor = App.BlueColor },
            new ScreenButton { ControlKey = "HomeRepack", Command = RepackCommand, FontSize = NamedSize.Medium, BackgroundColor = "Red"},
            new ScreenButton { ControlKey = "HomeTimeStudies", Command = TimeStudiesCommand, FontSize = NamedSize.Medium, BackgroundColor = "Orange", IsVisable = Convert.ToBoolean(oldTimeStudyButton.Value) },
            new ScreenButton { ControlKey = "HomeDrops", Command = DropsCommand, FontSize = NamedSize.Medium, BackgroundColor = "DarkGray" },
            new ScreenButton { ControlKey = "NewTimeStudies", Command = TimeStudiesNewCommand, FontSize = NamedSize.Medium, BackgroundColor = "DarkGreen" },
            new ScreenButton { ControlKey = "HomeInventoryAdjustment", Command = InventoryAdjustmentCommand, FontSize = NamedSize.Medium, BackgroundColor = App.BlueColor },
            new ScreenButton { ControlKey = "HomePhysicalInventory", Command = PhysicalInventoryCommand, FontSize = NamedSize.Medium, BackgroundColor = "Red" },
            new ScreenButton { ControlKey = "HomeDailyInventory", Command = DailyInventoryCommand, FontSize = NamedSize.Medium, BackgroundColor = "Orange" },
            new ScreenButton { ControlKey = "HomeUDO", Command = UDOCommand, FontSize = NamedSize.Medium, BackgroundColor = "DarkGray" }
            };

            // Supervisor-only buttons are appended after the common ones, so in the two-column
            // grid they always follow the nine shared buttons.
            if (App.IsSupervisor || App.IsPlantSupervisor)
            {
                ScreenButtons.Add(new ScreenButton { ControlKey = "HomeActiveEmployees", Command = ActiveEmployeesCommand, FontSize = NamedSize.Medium, BackgroundColor = "DarkGray" });

                ScreenButtons.Add(new ScreenButton { ControlKey = "HomeAttendance", Command = AttendanceCommand, FontSize = NamedSize.Medium, BackgroundColor = "DarkGreen" });

                ScreenButtons.Add(new ScreenButton { ControlKey = "HomeEmployeeMaintenance", Command = EmployeeMaintenanceCommand, FontSize = NamedSize.Medium, BackgroundColor = App.BlueColor });
                ScreenButtons.Add(new ScreenButton { ControlKey = "ReviewAcardTimestudy", Command = ReviewAcardTimestudyCommand, FontSize = NamedSize.Medium, BackgroundColor = "Red" });
                ScreenButtons.Add(new ScreenButton { ControlKey = "HomeWorkChartList", Command = WorkChartCommand, FontSize = NamedSize.Medium, BackgroundColor = "Orange" });
            }
        }

        private void InWarning(WorkCenterSchedule current)
        {
            // BLState holds a display string: "Warning", the server time text while in break or
            // lunch, or "Exit" afterwards.
            BLState = "Warning";
        }

        private void InBreakLunch(WorkCenterSchedule current)
        {
            BLState = App.TORRONIXServerTime.CurrentDateTime.ToString();
        }

        private void ExitBreakLunch(WorkCenterSchedule current)
        {
            BLState = "Exit";
        }

        public System.Windows.Input.ICommand TestCommand { get; set; }

        /// <summary>
        /// The command parameter must be a LocalButtonBusy, because the as cast yields null for
        /// anything else and the next line would throw. The time study is added before the page is
        /// pushed, so the page opens already filled, and the button stays busy for that whole span.
        /// </summary>
        private async void TestTapped(object parms)
        {
            var button = parms as LocalButtonBusy;
            button.IsBusy = true;

            EditTimeStudyNew ets = new EditTimeStudyNew();
            await ets.AddTimeStudy(855577, true);
            await Navigation.PushAsync(ets);

            button.IsBusy = false;
        }
    }
}
