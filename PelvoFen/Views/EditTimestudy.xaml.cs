/*
 * Hosts one or more time-study edit controls on a single page, showing the selected one in
 * TimeStudyContainer and listing the others in a popup. Every control goes through AddTimeStudy,
 * which rejects duplicates by ACard header, wires the control's close, existing-employee,
 * scoreboard and employee-tap events to page handlers, and logs the open. A 15-second background
 * timer compares server time with the work center's break and lunch schedule. It moves the BLEvent
 * field from Nothing to Warning to BLPeriod (or Continue) and back, pausing running studies,
 * moving their employees into a break or lunch study, and restarting the paused studies afterward.
 * One Syncfusion popup shows one of four panels at a time. Closing a study shows its scoreboard,
 * then either selects the last remaining study or pops the page when none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Helpers;
using PelvoFen.Api;
using PelvoFen.Classes;
using static PelvoFen.Classes.TimeStudyTypesAndStates;
using PelvoFen.Controls;
using PelvoFen.Api.Requests;
using System.Collections.ObjectModel;
using PelvoFen.Models;
using Syncfusion.XForms.PopupLayout;
using static PelvoFen.Controls.TimeStudyEditControl;
using static PelvoFen.Controls.TimeStudyEmployees;
using static PelvoFen.Controls.IndirectOptions;
using System.ComponentModel;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTimeStudy : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses which of the four panels ShowTimeStudyPopup makes visible; each opening of the
        /// popup shows exactly one of them.
        /// </summary>
        public enum PopupControl
        {
            TimeStudies,
            Actions,
            ExistingEmployees,
            Scoreboard
        }

        #region Properties

        /// <summary>
        /// Get-only commands, assigned in both constructors before BindingContext is set to this
        /// page, so the XAML bindings see non-null commands.
        /// </summary>
        public Command ReloadSchedulesCommand { get; }
        public Command ContinueTimeStudiesCommand { get; }
        public Command ExistingEmployeesCancelCommand { get; }
        public Command ExistingEmployeesAddCommand { get; }
        public Command CloseScoreboardCommand { get; }
        public Command NewTimeStudyCommand { get; }
        public Command SuspendTimeStudyCommand { get; }
        /// <summary>
        /// The setter raises a change notification so the bound list rebinds when the whole
        /// collection is replaced; adds and removes are reported by the ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<TimeStudyEditControl> TimeStudies
        {
            set
            {
                timeStudies = value;
                OnPropertyChanged("TimeStudies");
            }
            get => timeStudies;
        }
        public ObservableCollection<Employee> ExistingEmployees
        {
            set
            {
                existingEmployees = value;
                OnPropertyChanged("ExistingEmployees");
            }
            get => existingEmployees;
        }
        /// <summary>
        /// True when the device's work center id equals either of the two wood-cutting ids held on
        /// App.
        /// </summary>
        public bool IsWoodShop {
            get => App.DeviceInfoData.WorkCenter.Id == App.WoodCutting || App.DeviceInfoData.WorkCenter.Id == App.WoodCardCutting;
        }

        /// <summary>
        /// Static helpers, shared by every instance of this page.
        /// </summary>
        private static TimeZoneHelper TimeZoneHelper { get; set; } = new TimeZoneHelper();
        private static TimeStudyHelper TimeStudyHelper { get; set; } = new TimeStudyHelper();
        private static SettingsHelper SettingsHelper { get; set; } = new SettingsHelper();

        /// <summary>
        /// Text shown in the break panel: the fixed warning during the Warning state, otherwise the
        /// matched schedule's own message (see SetBreakDescription).
        /// </summary>
        private string breakMessage;
        public string BreakMessage
        {
            set
            {
                breakMessage = value;
                OnPropertyChanged("BreakMessage");
            }
            get => breakMessage;
        }

        private string breakDescription;
        public string BreakDescription
        {
            set
            {
                breakDescription = value;
                OnPropertyChanged("BreakDescription");
            }
            get => breakDescription;
        }

        /// <summary>
        /// A plain auto-property with no change notification, so changing it after binding does not
        /// update the view.
        /// </summary>
        public bool IsReloadScheduleButtonVisible { get; set; } = false;

        /// <summary>
        /// ShowTimeStudyPopup resets this flag and the three below it together, then sets exactly
        /// one of them to true.
        /// </summary>
        private bool timeStudyListVisible;
        public bool TimeStudyListVisible
        {
            set
            {
                timeStudyListVisible = value;
                OnPropertyChanged("TimeStudyListVisible");
            }
            get => timeStudyListVisible;
        }
    
        private bool timeStudyActionsVisible;
        public bool TimeStudyActionsVisible
        {
            set
            {
                timeStudyActionsVisible = value;
                OnPropertyChanged("TimeStudyActionsVisible");
            }
            get => timeStudyActionsVisible;
        }
        
        private bool existingEmployeesVisible;
        public bool ExistingEmployeesVisible
        {
            set
            {
                existingEmployeesVisible = value;
                OnPropertyChanged("ExistingEmployeesVisible");
            }
            get => existingEmployeesVisible;
        }
        
        private bool scoreBoardVisible;
        public bool ScoreBoardVisible
        {
            set
            {
                scoreBoardVisible = value;
                OnPropertyChanged("ScoreBoardVisible");
            }
            get => scoreBoardVisible;
        }
        
        /// <summary>
        /// The control currently placed in TimeStudyContainer; within this class it is set only by
        /// SetCurrentTimeStudy.
        /// </summary>
        private TimeStudyEditControl selectedTimeStudy;
        public TimeStudyEditControl SelectedTimeStudy
        {
            set
            {
                selectedTimeStudy = value;
                OnPropertyChanged("SelectedTimeStudy");
            }
            get => selectedTimeStudy;
        }

        /// <summary>
        /// The study whose figures the scoreboard panel shows; ShowScoreboard sets it only after
        /// the calculation succeeds.
        /// </summary>
        private EditTimestudyRequest scoreboardTimestudy;
        public EditTimestudyRequest ScoreboardTimestudy
        {
            set
            {
                scoreboardTimestudy = value;
                OnPropertyChanged("ScoreboardTimestudy");
            }
            get => scoreboardTimestudy;
        }

        /// <summary>
        /// The setter raises no notification; ShowScoreboard raises it by hand once the calculation
        /// has finished.
        /// </summary>
        public ScoreboardCalcs ScoreboardCalcs { get; set; }
        /// <summary>
        /// Identifies this page instance; AddTimeStudy passes it with every study it logs.
        /// </summary>
        private string GuidString { get; set; }
        #endregion
        #region Member Variables
        #endregion

        private ObservableCollection<TimeStudyEditControl> timeStudies = new ObservableCollection<TimeStudyEditControl>();
        private ObservableCollection<Employee> existingEmployees;

        /// <summary>
        /// Studies that were running when a break or lunch period began; IsBreakLunch restarts them
        /// when the period ends, if the schedule's ContinueAfterBreak is set.
        /// </summary>
        private List<TimeStudyEditControl> PausedTimeStudies = new List<TimeStudyEditControl>();
        /// <summary>
        /// The App-level break or lunch study chosen by LoadBLTimeStudy; during a period it
        /// receives the employees of every open study.
        /// </summary>
        private TimeStudyEditControl BreakLunchTimeStudyEditControl;
        private bool SavingBreakLunchTimeStudy = false;
        /// <summary>
        /// Break and lunch state driven by IsBreakLunch: Nothing to Warning inside the warning
        /// window, Warning to BLPeriod once the start time is reached, and back to Nothing after
        /// the window ends. ContinueTimeStudyTapped can set Continue instead.
        /// </summary>
        private BLEvent BLEvent;

        /// <summary>
        /// Created once by StartBLTimer; stopped, disposed and set to null by CleanUpOnClose or
        /// TimeStudyClosedCleanUp.
        /// </summary>
        private BackgroundTimer BreakLunchTimer;

        /// <summary>
        /// Hardware back button: stops every study and the timer before the default back navigation
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CleanUpOnClose();
            return base.OnBackButtonPressed();
        }


        /// <summary>
        /// GetTabletLogSetting is async void, so the constructor carries on while the setting
        /// loads.
        /// </summary>
        public EditTimeStudy(EditTimestudyRequest timeStudy) 
        {
            GuidString = Guid.NewGuid().ToString();

            ReloadSchedulesCommand = new Command(ReloadSchedulesTapped);
            ContinueTimeStudiesCommand = new Command(ContinueTimeStudyTapped);
            ExistingEmployeesCancelCommand = new Command(ExistingEmployeesCancelled);
            ExistingEmployeesAddCommand = new Command(ExistingEmployeesAdded);
            CloseScoreboardCommand = new Command(CloseScoreboardTapped);
            NewTimeStudyCommand = new Command(NewTimeStudyTapped);
            SuspendTimeStudyCommand = new Command(SuspendTimeStudyTapped);

            GetTabletLogSetting(timeStudy.Id, timeStudy.AcardNumber, timeStudy.IntlPart, timeStudy.PONum);
            InitializeComponent();
            IsBusy = true;

            var timeStudyEditControl = new TimeStudyEditControl(timeStudy, (int)New_Active_Complete.New, true, true);
            // Constructors cannot await, so AddTimeStudy is started without waiting. Its first
            // step awaits the lunch and break settings, so the control can reach TimeStudies only
            // after the constructor has returned.
            AddTimeStudy(timeStudyEditControl);
            SetBackButtonBehavior();
            App.TORRONIXServerTime.TrueUpToServer();

            BindingContext = this;
            IsBusy = false;
        }

        /// <summary>
        /// Resumes an existing control and saves it as Active on open.
        /// </summary>
        public EditTimeStudy(TimeStudyEditControl timeStudyEditControl) 
        {
            IsReloadScheduleButtonVisible = false;
            GuidString = Guid.NewGuid().ToString();
            ReloadSchedulesCommand = new Command(ReloadSchedulesTapped);
            ContinueTimeStudiesCommand = new Command(ContinueTimeStudyTapped);
            ExistingEmployeesCancelCommand = new Command(ExistingEmployeesCancelled);
            ExistingEmployeesAddCommand = new Command(ExistingEmployeesAdded);
            CloseScoreboardCommand = new Command(CloseScoreboardTapped);
            NewTimeStudyCommand = new Command(NewTimeStudyTapped);
            SuspendTimeStudyCommand = new Command(SuspendTimeStudyTapped);

            GetTabletLogSetting(timeStudyEditControl.TimeStudy.Id, timeStudyEditControl.TimeStudy.AcardNumber, timeStudyEditControl.TimeStudy.IntlPart, timeStudyEditControl.TimeStudy.PONum);
            InitializeComponent();
            IsBusy = true;

            // The control is added before it is saved as Active, on the same unawaited path as the
            // first constructor.
            AddTimeStudy(timeStudyEditControl);
            timeStudyEditControl.SaveTimeStudy(timeStudyEditControl.TimeStudy, (int)New_Active_Complete.Active, false, false);
            SetBackButtonBehavior();
            App.TORRONIXServerTime.TrueUpToServer();

            BindingContext = this;
            IsBusy = false;
        }

        /// <summary>
        /// OnAppearing can run more than once, and the auto-save interval is read each time.
        /// StartBLTimer and ReloadSchedules run only when no timer is running, which is on the
        /// first appearance or after the timer has been released.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await GetAutoSaveInterval();
            if ((BreakLunchTimer == null || !BreakLunchTimer.IsRunning)) {
                StartBLTimer();
                await ReloadSchedules();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Convert.ToInt32 turns a null Value into 0 and throws FormatException on text that is not
        /// a number.
        /// </summary>
        private  async Task GetAutoSaveInterval()
        {
            var autoSaveSetting = await SettingsHelper.GetAppSetting("TimeStudyTimePointSaveInterval");
            App.AutoSaveInterval = Convert.ToInt32(autoSaveSetting.Value);
        }

        /// <summary>
        /// Returns early when a timer already exists, so repeated calls never create a second one.
        /// The 15000 ms interval means a schedule check about every 15 seconds.
        /// </summary>
        private void StartBLTimer()
        {
            if (BreakLunchTimer != null) {
                return;
            }

            BreakLunchTimer = new BackgroundTimer("BreakLunchTimer", 15000, (elapsed) =>
            {
                // The tick's work is sent to the main thread because it changes Title and reads
                // the bound TimeStudies collection.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Title is replaced with the server clock on every tick, including any
                    // woodshop title set by SetCurrentTimeStudy.
                    Title = App.TORRONIXServerTime.CurrentDateTime.ToString();
                    var anyRunning = false;

                    foreach (var timestudy in TimeStudies) {
                        if (timestudy.IsRunning) {
                            anyRunning = true;
                            break;
                        }
                    }

                    // Schedules are checked only while some study is running or a break cycle is
                    // under way. With every study stopped and BLEvent at Nothing, a warning window
                    // passes without any popup.
                    if (anyRunning || BLEvent != BLEvent.Nothing) {
                        await IsBreakLunch();
                    }
                });
            });

            BreakLunchTimer.Start();
        }

        /// <summary>
        /// Tap handler for the study list; the tap's Parameter carries the control that was tapped.
        /// </summary>
        private async void TimeStudySelected(object sender, EventArgs e)
        {
            IsBusy = true;
            var tappedEvent = (TappedEventArgs)e;

            SetCurrentTimeStudy((TimeStudyEditControl)tappedEvent.Parameter);
            IsBusy = false;
        }

        /// <summary>
        /// The container holds one control at a time. The previous control leaves the container but
        /// stays in TimeStudies, and it stays the same object with its own state. Every list button
        /// is reset to the unselected color before the chosen one is highlighted.
        /// </summary>
        private void SetCurrentTimeStudy(TimeStudyEditControl timeStudyControl)
        {
            TimeStudyContainer.Children.Clear();
            TimeStudyContainer.Children.Add(timeStudyControl);
            SelectedTimeStudy = timeStudyControl;

            foreach (var tStudy in TimeStudies) {
                tStudy.ButtonBackgroundColor = tStudy.ButtonUnSelectedBackgroundColor;
            }

            timeStudyControl.ButtonBackgroundColor = timeStudyControl.ButtonSelectedBackgroundColor;

            if (App.IsWoodShop) {
                Title = $"Time Study: {timeStudyControl.TimeStudy.WoodshopId}";
            }
        }

        /// <summary>
        /// The chosen form reports its result through its OnFormClosed event, not through this
        /// await. PushModalAsync finishes once the form is shown, so IsBusy is cleared right away.
        /// </summary>
        private async void NewTimeStudyTapped(object parms)
        {
            IsBusy = true;
            if (App.DeviceInfoData.WorkCenter.Workcenter == "Repack") {
                var form = new RepackAcardView();
                form.OnFormClosed += OnRepackFormClosed;
                await Application.Current.MainPage.Navigation.PushModalAsync(form);
            } else {
                var form = new ACardModal(App.DeviceInfoData.WorkCenter.Id);
                form.ACardInfo.OnFormClosed += OnACardFormClosed;
                await Application.Current.MainPage.Navigation.PushModalAsync(form);
            }

            IsBusy = false;
        }
        
        /// <summary>
        /// The study picked in TimeStudyPicker comes back through TimeStudyPicked.
        /// </summary>
        private async void SuspendTimeStudyTapped(object parms)
        {
            var form = new TimeStudyPicker();
            form.OnFormClosed += TimeStudyPicked;
            await Navigation.PushAsync(form);
        }

        private async void OnRepackFormClosed(object sender, RepackAcardView.FormClosedEventArgs e)
        {
            // Only a saved form adds anything. The refetched study is wrapped as New, and a null
            // lookup result is ignored.
            if (e.FormState == RepackAcardView.FormState.Saved && e.FormState == RepackAcardView.FormState.Saved) {
                var timeStudy = await TimeStudyHelper.GetTimeStudyById(e.TimeStudy.Id); // Need to get it again to get the acard
                if (timeStudy != null) {
                    var timestudyControl = new TimeStudyEditControl(timeStudy, (int)New_Active_Complete.New, true, true);
                    await AddTimeStudy(timestudyControl);
                }
            }
        }

        /// <summary>
        /// On a saved form the returned study is logged, then wrapped as New and added through
        /// AddTimeStudy. Any other form state leaves the page unchanged.
        /// </summary>
        private async void OnACardFormClosed(object sender, ACardControl.FormClosedEventArgs e)
        {
            IsBusy = true;

            if (e.FormState == ACardControl.FormState.Saved) {
                var timeStudy = await TimeStudyHelper.GetTimeStudyById(e.TimeStudy.Id);
                await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, $"Add New Timestudy Return", FormatTimeStudy(timeStudy));
                var timestudyControl = new TimeStudyEditControl(timeStudy, (int)New_Active_Complete.New, true, true);
                await AddTimeStudy(timestudyControl);
            }

            IsBusy = false;
        }

        /// <summary>
        /// The control is stopped and removed before branching, so TimeStudyClosedCleanUp sees the
        /// reduced count. Completed and Saved go to the scoreboard, whose close later runs the
        /// cleanup. Cancel runs the cleanup at once. Any other state removes the control without
        /// selecting another one.
        /// </summary>
        private async void TimeStudyClosed(object sender, FormClosedEventArgs args)
        {
            IsBusy = true;

            var timeStudyEditControl = (TimeStudyEditControl)sender;
            timeStudyEditControl.StopTimeStudies();
            TimeStudies.Remove(timeStudyEditControl);

            if (args.FormState == TimeStudyEditControl.FormState.Completed || args.FormState == TimeStudyEditControl.FormState.Saved) {
                await ShowScoreboard(timeStudyEditControl.TimeStudy);
            } else if (args.FormState  == TimeStudyEditControl.FormState.Cancel) {
                await TimeStudyClosedCleanUp();
            }

            IsBusy = false;
        }
        
        /// <summary>
        /// A null TimeStudy means the picker closed without a choice, so nothing is added.
        /// </summary>
        private async void TimeStudyPicked(object sender, TimeStudyPicker.FormClosedEventArgs e)
        {
            if (e.TimeStudy != null) {
                IsBusy = true;
                var timestudyControl = new TimeStudyEditControl(e.TimeStudy, (int)New_Active_Complete.New, true, true);
                await AddTimeStudy(timestudyControl);
                IsBusy = false;
            }
        }

        /// <summary>
        /// A schedule name containing uppercase "BREAK" selects App.BreakTS, and any other name
        /// selects App.LunchTS. For example, "AM BREAK" gives the break study and "Lunch" gives the
        /// lunch study. Employees from every open study are gathered; one who appears in two
        /// studies is added twice. They are then added to that control, which is started.
        /// </summary>
        private async Task LoadBLTimeStudy(int blWorkCenter, WorkCenterSchedule schedule)
        {
            if(schedule.name.Contains("BREAK"))
            {
                BreakLunchTimeStudyEditControl = App.BreakTS;
            }
            else
            {
                BreakLunchTimeStudyEditControl = App.LunchTS;
            }

            var employees = new ObservableCollection<Employee>();

            foreach (var timestudy in TimeStudies) {
                foreach (var button in timestudy.TimeStudyEmployees.TimeStudyEmployeeList) {
                    employees.Add(button.Employee);
                }
            }
            if (BreakLunchTimeStudyEditControl == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            if (BreakLunchTimeStudyEditControl.TimeStudyEmployees == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            if (employees == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            BreakLunchTimeStudyEditControl.TimeStudyEmployees.AddTimeStudyEmployees(employees);


            BreakLunchTimeStudyEditControl.StartTimeStudies();
        }

        /// <summary>
        /// Builds today's DateTime values from the schedule's start and end TimeSpans, then shows
        /// both one hour earlier. For example, start 10:00:00 and end 10:15:00 give "name - 09:00
        /// AM - 09:15 AM".
        /// </summary>
        private void SetBreakDescription(WorkCenterSchedule workCenterSchedule, BLEvent blEvent, WorkCenterSchedule schedule)
        {
            var now = App.TORRONIXServerTime.CurrentDateTime;

            var startTime = new DateTime(now.Year, now.Month, now.Day, workCenterSchedule.StartTime.Hours, workCenterSchedule.StartTime.Minutes, workCenterSchedule.StartTime.Seconds);
            var stopTime = new DateTime(now.Year, now.Month, now.Day, workCenterSchedule.EndTime.Hours, workCenterSchedule.EndTime.Minutes, workCenterSchedule.EndTime.Seconds);

            BreakMessage = blEvent == BLEvent.Warning ? "** Warning - About to stop timestudy **" : schedule.Message;
            BreakDescription = workCenterSchedule.name + " - " + startTime.AddHours(-1).ToString("hh:mm tt") + " - " + stopTime.AddHours(-1).ToString("hh:mm tt");
        }
           
        /// <summary>
        /// Continue is matched by neither branch of IsBreakLunch that starts a period, so choosing
        /// it during the warning keeps the running studies going through the break. BLEvent returns
        /// to Nothing after the window ends.
        /// </summary>
        private async void ContinueTimeStudyTapped(object parameters)
        {
            BLEvent = BLEvent.Continue;

            await Device.InvokeOnMainThreadAsync(() => {
                HideTimeStudyPopup();
            });
        }

        private async void ReloadSchedulesTapped(object parameters)
        {
            await ReloadSchedules();
        }
        
        /// <summary>
        /// If the call fails, the alert is shown and App.Schedules keeps its earlier value before
        /// being filtered. Schedules are limited to the device's break group and sorted by start
        /// time; IsBreakLunch takes the first match, so where windows overlap the earliest schedule
        /// wins.
        /// </summary>
        private async Task ReloadSchedules()
        {   
            var workcenterSchedule = new GetWorkScheduleByWorkcenter { workCenterId = App.DeviceInfoData.WorkCenter.Id };
            try {
                var schedules = await ApiClient.Dispatch(workcenterSchedule);
                App.Schedules = schedules.Content;
            } catch (Exception ex) {
                await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
            }
            App.DeviceInfoData.WorkCenter.WorkCenterSchedule = App.Schedules.Where(x => x.breakGroup == App.DeviceInfoData.WorkCenter.BreakGroup).OrderBy(x => x.startTime).ToList();
        }

        /// <summary>
        /// The Shell back button runs the same cleanup as the hardware back button, then pops the
        /// page itself.
        /// </summary>
        private void SetBackButtonBehavior()
        {
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(async () => {
                    CleanUpOnClose();
                    await Navigation.PopAsync();
                })
            });
        }

        /// <summary>
        /// Called from the Shell back button and the hardware back button. All studies are stopped
        /// and the timer released so ticks stop after the page leaves.
        /// </summary>
        private void CleanUpOnClose()
        {
            foreach(var timestudy in TimeStudies) {
                timestudy.StopTimeStudies();
            }

            // Nulling the timer after disposal lets StartBLTimer build a new one if the page
            // appears again.
            if (BreakLunchTimer != null) {
                BreakLunchTimer.Stop();
                BreakLunchTimer.Dispose();
                BreakLunchTimer = null;
            }
        }
        
        /// <summary>
        /// AddTimeStudy calls this only for controls it actually adds to TimeStudies, so a control
        /// is never subscribed twice.
        /// </summary>
        private void AddDelegatesToTimeStudy(TimeStudyEditControl timeStudyEditControl)
        {
            timeStudyEditControl.OnFormClosed += TimeStudyClosed;
            timeStudyEditControl.OnExistingEmployees += AddExistingEmployees;
            timeStudyEditControl.OnShowScorebard += ShowScoreboard;
            timeStudyEditControl.TimeStudyEmployees.OnEmployeeTapped += EmployeeTapped;
        }
        
        /// <summary>
        /// Takes the first schedule whose window runs from StartTimeWarning to EndTime around now.
        /// Example with warning 09:55, start 10:00, end 10:15. At 09:57 with Nothing, the state
        /// becomes Warning and the popup opens. At 10:01 with Warning, the state becomes BLPeriod
        /// and the break study starts. At 10:16 nothing matches: the popup closes, the state
        /// returns to Nothing and paused studies restart.
        /// </summary>
        private async Task IsBreakLunch()
        {
            var now = App.TORRONIXServerTime.CurrentDateTime.TimeOfDay;
            WorkCenterSchedule foundSchedule = null;
            for(var g = 0; g < App.DeviceInfoData.WorkCenter.WorkCenterSchedule.Count; g++) {
                var schedule = App.DeviceInfoData.WorkCenter.WorkCenterSchedule[g];
                if (schedule.StartTimeWarning <= now && schedule.EndTime >= now) {
                    foundSchedule = schedule;
                    break;
                }
            }

            if (foundSchedule != null) {
                // Kept in a field so the end-of-period branch can still read ContinueAfterBreak
                // once the scan no longer finds this schedule.
                FoundSchedule = foundSchedule;

                // At exactly the start time with BLEvent already at Warning, this test fails and
                // the next branch starts the period on the same tick.
                if (foundSchedule.StartTimeWarning <= now && foundSchedule.StartTime >= now && BLEvent == BLEvent.Nothing) {

                    BLEvent = BLEvent.Warning;
                    SetBreakDescription(foundSchedule, BLEvent, foundSchedule);
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        ShowTimeStudyPopup(PopupControl.TimeStudies);
                    });
                } else if (foundSchedule.StartTime <= now && foundSchedule.EndTime >= now && BLEvent == BLEvent.Warning) {
                    BLEvent = BLEvent.BLPeriod;
                    // The break or lunch study is loaded and started before the running studies
                    // are stopped, so their employees are copied while those studies are still
                    // running.
                    await LoadBLTimeStudy(IsBreakOrLunch(foundSchedule.name).Id, foundSchedule);
                    // A fresh list for each period, so only studies running at this start are
                    // restarted afterward.
                    PausedTimeStudies = new List<TimeStudyEditControl>();
                     
                    foreach (var timestudy in TimeStudies) {
                        if (timestudy.IsRunning) {
                            PausedTimeStudies.Add(timestudy);
                            timestudy.StopTimeStudies();
                        }
                    }
                    
                    SetBreakDescription(foundSchedule, BLEvent, foundSchedule);
                }
            } else if (BLEvent == BLEvent.BLPeriod || BLEvent == BLEvent.Continue) {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    HideTimeStudyPopup();
                });

                BLEvent = BLEvent.Nothing;

                if (FoundSchedule.ContinueAfterBreak) {
                    foreach (var timestudy in PausedTimeStudies) {
                        timestudy.StartTimeStudies();
                    }
                }

                // The break or lunch study is stopped, then its employees' time records are
                // updated.
                if (BreakLunchTimeStudyEditControl != null) {
                    BreakLunchTimeStudyEditControl.StopTimeStudies();
                    var updated = await BreakLunchTimeStudyEditControl.TimeStudyEmployees.UpdateEmployeeTimeRecords();
                }
            }
        }

        /// <summary>
        /// "Lunch" is matched case-sensitively, and every other name maps to the break work center.
        /// FirstOrDefault returns null when no work center has the configured id.
        /// </summary>
        private Models.WorkCenter IsBreakOrLunch(string description)
        {
            if (description.Contains("Lunch")) {
                return App.WorkCenters.FirstOrDefault(x => x.Id == App.LunchWorkCenter);
            } else {
                return App.WorkCenters.FirstOrDefault(x => x.Id == App.BreakWorkCenter);
            }
        }

        /// <summary>
        /// All four flags are cleared before one is set, so a panel from an earlier opening never
        /// stays visible; the popup opens only after the flags are set.
        /// </summary>
        private void ShowTimeStudyPopup(PopupControl control)
        {
            TimeStudyListVisible = false;
            TimeStudyActionsVisible = false;
            ExistingEmployeesVisible = false;
            ScoreBoardVisible = false;

            switch (control) {
                case PopupControl.TimeStudies:
                    TimeStudyListVisible = true;
                    break;
                case PopupControl.Actions:
                    TimeStudyActionsVisible = true;
                    break;
                case PopupControl.ExistingEmployees:
                    ExistingEmployeesVisible = true;
                    break;
                case PopupControl.Scoreboard:
                    ScoreBoardVisible = true;
                    break;
            }

            TimeStudyPopup.IsOpen = true;
        }

        private void HideTimeStudyPopup()
        {
            TimeStudyPopup.IsOpen = false;
        }

        /// <summary>
        /// Set by EmployeeTapped when the actions panel opens, then read by IndirectOptionTapped
        /// and RemoveOptionTapped.
        /// </summary>
        private TimeStudyEmployeeButton SelectedEmployee;
        private TimeStudyEmployees SelectedEmployees;
        private void EmployeeTapped(object sender, EmployeeTappedEventArgs e)
        {
            ShowTimeStudyPopup(PopupControl.Actions);
            SelectedEmployee = e.Employee;
            SelectedEmployees = e.Employees;
        }

        /// <summary>
        /// An open study whose PONum equals the option's Description takes the tapped employee: the
        /// employee's timer stops and the study is selected, given the employee and started.
        /// Otherwise, if the INDIRECT lookup returns exactly one record, that record takes the
        /// option's Description as PONum and becomes a new control. With zero or several records
        /// only the popup closes.
        /// </summary>
        private async void IndirectOptionTapped(object sender, IndirectOptionEventArgs e)
        {
            var indrects = await TimeStudyHelper.GetTimeStudyPartDate("INDIRECT", App.TORRONIXServerTime.CurrentDateTime);

            var timestudyControl = TimeStudies.FirstOrDefault(x => x.TimeStudy.PONum == e.IndirectOption.Description);
            if (timestudyControl != null) {
                var employees = new ObservableCollection<Employee>();
                employees.Add(SelectedEmployee.Employee);
                SelectedEmployee.StopTimer();
                SetCurrentTimeStudy(timestudyControl);
                timestudyControl.TimeStudyEmployees.AddTimeStudyEmployees(employees);
                timestudyControl.StartTimeStudies();
            } else if (indrects.Count == 1) {
                indrects[0].PONum = e.IndirectOption.Description;
                var employees = new ObservableCollection<Employee>();
                employees.Add(SelectedEmployee.Employee);
                SelectedEmployee.StopTimer();
                TimeStudyEditControl timestudyControl2 = new TimeStudyEditControl(indrects[0], e.IndirectOption.Id, true, false);
                await timestudyControl2.BindPage(indrects[0], true);
                timestudyControl2.TimeStudyEmployees.AddTimeStudyEmployees(employees);
                await AddTimeStudy(timestudyControl2);
                timestudyControl2.StartTimeStudies();
            }

            HideTimeStudyPopup();
        }
        
        /// <summary>
        /// The employee is removed from the same collection the tap came from.
        /// </summary>
        private void RemoveOptionTapped(object sender, IndirectOptionEventArgs e)
        {
            SelectedEmployees.RemoveEmployee(SelectedEmployee);
            HideTimeStudyPopup();
        }

        private void CancelTapped(object sender, TimeStudyActions.CancelOptionEventArgs e)
        {
            HideTimeStudyPopup();
        }

        /// <summary>
        /// Offers the study's detail employees who are not already saved, one entry per id, each
        /// taken from App.Users and preselected. Details for ids 5, 5 and 7 with 7 saved give a
        /// list holding only 5. RemoveAll changes the event's own detail list, and an empty result
        /// opens no panel.
        /// </summary>
        private void AddExistingEmployees(object sender, ExistingEmployeesEventArgs e)
        {
            ExistingEmployees = new ObservableCollection<Employee>();
            var employees = App.Users;

            foreach(var employee in e.SavedEmployees) {
                e.TimeStudyDetails.RemoveAll(x => x.EmployeeId == employee.id);
            }

            foreach (var detail in e.TimeStudyDetails) {
                var exists = ExistingEmployees.FirstOrDefault(x => x.id == detail.EmployeeId);

                if (exists == null) {
                    var employee = employees.FirstOrDefault(x => x.id == detail.EmployeeId);
                    employee.Selected = true;
                    ExistingEmployees.Add(employee);
                }
            }

            if (ExistingEmployees.Count > 0) {
                ShowTimeStudyPopup(PopupControl.ExistingEmployees);
            }
        }

        private void ExistingEmployeesCancelled(object parameter)
        {
            HideTimeStudyPopup();
        }

        /// <summary>
        /// Only employees still checked are added. They go to SelectedTimeStudy, the control now in
        /// the container.
        /// </summary>
        private void ExistingEmployeesAdded(object obj)
        {
            var employees = new ObservableCollection<Employee>();

            foreach (var employee in ExistingEmployees) {
                if (employee.Selected) {
                    employees.Add(employee);
                }
            }

            SelectedTimeStudy.TimeStudyEmployees.AddTimeStudyEmployees(employees);
            HideTimeStudyPopup();
        }

        /// <summary>
        /// Event adapter: the sender is the control that asked for its scoreboard.
        /// </summary>
        private async void ShowScoreboard(object sender, ShowScoreboardEventArgs args)
        {
            var timeStudyEditControl = (TimeStudyEditControl)sender;
            await ShowScoreboard(timeStudyEditControl.TimeStudy);
        }

        /// <summary>
        /// A new calculator is made for each call. On failure no scoreboard close will follow, so
        /// the cleanup runs here directly after the alert.
        /// </summary>
        private async Task ShowScoreboard(EditTimestudyRequest timeStudy)
        {
            ScoreboardCalcs = new ScoreboardCalcs();
            if (await ScoreboardCalcs.CalculateScoreboard(timeStudy)) {                
                OnPropertyChanged("ScoreboardCalcs");
                ScoreboardTimestudy = timeStudy;
                ShowTimeStudyPopup(PopupControl.Scoreboard);
            } else {
                HideTimeStudyPopup();
                await Application.Current.MainPage.DisplayAlert("Alert", "Error calculating statics", "Ok");
                await TimeStudyClosedCleanUp();
            }
        }

        /// <summary>
        /// Closing the scoreboard is the usual path into TimeStudyClosedCleanUp after a Completed
        /// or Saved close.
        /// </summary>
        private async void CloseScoreboardTapped(object parameters)
        {
            HideTimeStudyPopup();
            await TimeStudyClosedCleanUp();
        }

        /// <summary>
        /// After the last study closes, the timer is released and the page popped. Otherwise the
        /// last study in the list, the most recently added one still open, becomes the selected
        /// one.
        /// </summary>
        private async Task TimeStudyClosedCleanUp()
        {
            if (TimeStudies.Count == 0) {
                if (BreakLunchTimer != null) {
                    BreakLunchTimer.Stop();
                    BreakLunchTimer.Dispose();
                    BreakLunchTimer = null;
                }
                await Navigation.PopAsync();
            } else {
                SetCurrentTimeStudy(TimeStudies[TimeStudies.Count - 1]);
            }
        }
        
        /// <summary>
        /// The lunch and break ids are refreshed before each add. A study sharing an ACard header
        /// with an open INDIRECT study is added unless its ACard number, PONum and IntlPart all
        /// match an open one, in which case that one is selected. Any other duplicate header shows
        /// an alert and selects the open study without wiring or adding the new control.
        /// </summary>
        private async Task AddTimeStudy(TimeStudyEditControl timeStudy)
        {
            await GetLunchAndBreakTimeStudyId();
        
            var existingTimeStudy = TimeStudies.FirstOrDefault(x => x.TimeStudy.ACardHeaderId == timeStudy.TimeStudy.ACardHeaderId);

            if (existingTimeStudy != null) {
                if (existingTimeStudy.TimeStudy.AcardNumber == "INDIRECT") {
                    var isInTimeStudies = TimeStudies.FirstOrDefault(x => x.TimeStudy.AcardNumber == timeStudy.TimeStudy.AcardNumber && x.TimeStudy.PONum == timeStudy.TimeStudy.PONum && x.TimeStudy.IntlPart == timeStudy.TimeStudy.IntlPart);
        
                    if (isInTimeStudies != null) {
                        SetCurrentTimeStudy(isInTimeStudies);
                    } else {
                        AddDelegatesToTimeStudy(timeStudy);
                        TimeStudies.Add(timeStudy);
                        SetCurrentTimeStudy(timeStudy);
                    }
                } else {
                    await Application.Current.MainPage.DisplayAlert("Alert", "This Time Study already exists", "Ok");
                    SetCurrentTimeStudy(existingTimeStudy);
                }
            } else {
                AddDelegatesToTimeStudy(timeStudy);
                TimeStudies.Add(timeStudy);
                SetCurrentTimeStudy(timeStudy);
            }

            // The log entry is written for every call, duplicates included.
            await TimeStudyHelper.AddTimeStudyLog(timeStudy.TimeStudy.Id, GuidString, App.TORRONIXServerTime.CurrentDateTime);
        }
        
        /// <summary>
        /// Returns an empty string when nothing is selected. Otherwise it uses the same layout as
        /// FormatTimeStudy, but with the control's Id in place of the request's.
        /// </summary>
        private string CurrentTimeStudy()
        {
            if (SelectedTimeStudy != null) {
                return $"{SelectedTimeStudy.Id} - {SelectedTimeStudy.TimeStudy.AcardNumber} - {SelectedTimeStudy.TimeStudy.IntlPart} - {SelectedTimeStudy.TimeStudy.PONum}";
            }
            return "";
        }

        private string FormatTimeStudy(EditTimestudyRequest timeStudy)
        {
            return $"{timeStudy.Id} - {timeStudy.AcardNumber} - {timeStudy.IntlPart} - {timeStudy.PONum}";
        }

        /// <summary>
        /// The schedule most recently matched by IsBreakLunch; it stays set after its window ends.
        /// </summary>
        private WorkCenterSchedule FoundSchedule;

        /// <summary>
        /// A missing setting gives false. Convert.ToBoolean accepts "True" or "False" in any case
        /// and throws FormatException on other text.
        /// </summary>
        public async void GetTabletLogSetting(int id, string partNo, string acard, string po)
        {
            AppSetting appSetting = await SettingsHelper.GetAppSetting("TurnOnTabletLog");
            App.TurnOnTabletLog = appSetting != null ? Convert.ToBoolean(appSetting.Value) : false;
        }
        /// <summary>
        /// Runs on every AddTimeStudy and reads the two settings one after the other.
        /// Convert.ToInt32 gives 0 for a null Value and throws on text that is not a number.
        /// </summary>
        private async Task GetLunchAndBreakTimeStudyId()
        {
            AppSetting LunchId = await SettingsHelper.GetAppSetting("LunchTimeStudyId");
            AppSetting appSetting = await SettingsHelper.GetAppSetting("BreakTimeStudyId");
            App.LunchTimeStudyId = Convert.ToInt32(LunchId.Value);
            App.BreakTimeStudyId = Convert.ToInt32(appSetting.Value);
        }
    }
}
