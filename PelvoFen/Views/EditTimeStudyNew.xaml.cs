/*
 * Runs several time studies on one page and keeps exactly one visible and highlighted as the
 * selection. Studies arrive through AddTimeStudy, the picker or the card modal, and every result
 * passes through LoadAndSelectTimeStudy. A shared TimeStudiesRunning raises break and lunch
 * warnings, removals and emptiness, which the page turns into popup flags, a new selection or
 * popping itself. The employee popup keeps its target in PopupTimeStudy and PopupEmployee, which
 * the option handlers read. When the page leaves the navigation stack, the timers stop and the
 * studies are disposed.
 */
using Syncfusion.SfDataGrid.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Classes;
using PelvoFen.Controls;
using static PelvoFen.Controls.IndirectOptions;
using PelvoFen.Helpers;
using PelvoFen.Interface;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTimeStudyNew : ContentPage, IPopupHost
    {
        #region Properties
        /// <summary>
        /// Bindable commands, each created in the constructor and pointed at a handler below.
        /// </summary>
        public Command ReloadSchedulesCommand { get; }
        public Command ContinueTimeStudiesCommand { get; }
        public Command CancelBreakLunchCommand { get; }
        public Command ExistingEmployeesCancelCommand { get; }
        public Command ExistingEmployeesAddCommand { get; }
        public Command CloseScoreboardCommand { get; }
        public Command NewTimeStudyCommand { get; }
        public Command SuspendTimeStudyCommand { get; }
        public Command TimeStudySelectedCommand { get; }
        public Command SaveRestoreTimeStudiesCommand { get; }

        /// <summary>
        /// Used only by SaveRestoreTimeStudiesTapped to write the device record back.
        /// </summary>
        DeviceInfoHelper DeviceInfoHelper { get; set; } = new DeviceInfoHelper();

        /// <summary>
        /// The study currently shown, assigned only by LoadAndSelectTimeStudy.
        /// </summary>
        private TimeStudyEditControlII SelectedTimeStudy;

        private bool timeStudyActionsVisible;

        /// <summary>
        /// Raises PropertyChanged by name so bindings refresh; ShowEmployeeOptions sets it and
        /// HideAllPopupControls clears it.
        /// </summary>
        public bool TimeStudyActionsVisible
        {
            get { return timeStudyActionsVisible; }
            set
            {
                timeStudyActionsVisible = value;
                OnPropertyChanged("TimeStudyActionsVisible");
            }
        }

        private WorkCenterSchedule foundSchedule;

        /// <summary>
        /// Schedule last reported by the warning or break-start events; ExitBreakLunch does not
        /// clear it, so it keeps the last value.
        /// </summary>
        public WorkCenterSchedule FoundSchedule
        {
            get { return foundSchedule; }
            set
            {
                foundSchedule = value;
                OnPropertyChanged("FoundSchedule");
            }
        }
        private bool timeStudyListVisible;

        /// <summary>
        /// Set by the break warning and cleared with the other popup flags; the private setter
        /// keeps changes inside this page.
        /// </summary>
        public bool TimeStudyListVisible
        {
            get { return timeStudyListVisible; }
            private set
            {
                timeStudyListVisible = value;
                OnPropertyChanged("TimeStudyListVisible");
            }
        }

        /// <summary>
        /// Auto property without change notification, so assigning it after binding does not update
        /// bound views.
        /// </summary>
        public bool IsReloadScheduleButtonVisible { get; set; }



        public TimeStudiesRunning TimeStudiesRunning { get; set; }

        TimeStudyActive popupTimeStudy;
        /// <summary>
        /// The study the options popup acts on; ShowEmployeeOptions sets it together with
        /// PopupEmployee before it opens the popup.
        /// </summary>
        public TimeStudyActive PopupTimeStudy
        {
            get { return popupTimeStudy; }
            set
            {
                popupTimeStudy = value;
                OnPropertyChanged("PopupTimeStudy");
            }
        }

        TimeStudyEmployee popupEmployee;
        public TimeStudyEmployee PopupEmployee
        {
            get { return popupEmployee; }
            set
            {
                popupEmployee = value;
                OnPropertyChanged("PopupEmployee");
            }
        }
        #endregion
        public EditTimeStudyNew()
        {
            ReloadSchedulesCommand = new Command(ReloadSchedulesTapped);
            ContinueTimeStudiesCommand = new Command(ContinueTimeStudyTapped);
            CancelBreakLunchCommand = new Command(CancelBreakLunchTapped);

            ExistingEmployeesCancelCommand = new Command(ExistingEmployeesCancelled);
            ExistingEmployeesAddCommand = new Command(ExistingEmployeesAdded);
            CloseScoreboardCommand = new Command(CloseScoreboardTapped);

            NewTimeStudyCommand = new Command(NewTimeStudyTapped);
            SuspendTimeStudyCommand = new Command(SuspendTimeStudyTapped);
            TimeStudySelectedCommand = new Command(TimeStudySelectedTapped);
            SaveRestoreTimeStudiesCommand = new Command(SaveRestoreTimeStudiesTapped);

            // The collection owns the running studies and the break/lunch timer; its events drive
            // the popups, reselection and closing the page.
            TimeStudiesRunning = new TimeStudiesRunning();
            TimeStudiesRunning.InWarning += InBreakLunchWarning;
            TimeStudiesRunning.InBreakLunch += InBreakLunch;
            TimeStudiesRunning.ExitBreakLunch += ExitBreakLunch;
            TimeStudiesRunning.TimeStudiesEmpty += TimeStudiesEmpty;
            TimeStudiesRunning.TimeStudyRemoved += TimeStudyRemoved;
            InitializeComponent();
            // The page is its own binding context, so bindings resolve against the properties and
            // commands above.
            BindingContext = this;
        }

        private void TimeStudyRemoved(object sender, EventArgs e)
        {
            // Selects the last study left in the list; for example, with three left it picks the
            // one at index 2.
            LoadAndSelectTimeStudy(TimeStudiesRunning.TimeStudies[TimeStudiesRunning.TimeStudies.Count-1]);
        }

        private void TimeStudiesEmpty(object sender, EventArgs e)
        {
            // With no studies left the page pops itself, and OnDisappearing then runs the cleanup.
            Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Deferred to the main thread so the navigation stack shows the finished pop; a page
            // covered by a pushed page also disappears but stays in the stack and keeps its
            // studies running.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!Navigation.NavigationStack.Contains(this))
                {
                    OnPoppedFromStack();
                }
            });
        }

        /// <summary>
        /// Once the page is gone nothing can show or stop its studies, so their timers stop (the
        /// time so far is saved) and the break and lunch watch ends.
        /// </summary>
        async void OnPoppedFromStack()
        {
            TimeStudiesRunning.BreakLunchTimer.Stop();
            // Loops over a ToList copy, so the live list is not enumerated across the awaits.
            foreach (var control in TimeStudiesRunning.TimeStudies.ToList())
            {
                await control.TimeStudy.StopAllEmployees();
                control.TimeStudy.Dispose();
            }
        }

        /// <summary>
        /// Entry point for callers that set up this page: loadPreviousTimes and categoryId pass
        /// straight to TimeStudiesRunning, and the new study becomes the selection.
        /// </summary>
        public async Task AddTimeStudy(int timeStudyId, bool loadPreviousTimes, int categoryId = 0)
        {
            TimeStudyEditControlII newTimeStudy = await TimeStudiesRunning.AddTimeStudy(timeStudyId, loadPreviousTimes, categoryId);
            LoadAndSelectTimeStudy(newTimeStudy);
        }
        private void CancelBreakLunchTapped(object obj)
        {
            HideAllPopupControls();
        }

        private void LoadAndSelectTimeStudy(TimeStudyEditControlII control)
        {
            // Every study is hidden and given its unselected colour first, so only the chosen
            // control ends up visible and highlighted.
            TimeStudiesRunning.TimeStudies.ToList().ForEach(ts => ts.IsVisible = false);
            TimeStudiesRunning.TimeStudies.ToList().ForEach(x => x.ButtonBackgroundColor = x.ButtonBackgroundColorUnselected);

            SelectedTimeStudy = control;
            control.IsVisible = true;
            control.ButtonBackgroundColor = control.ButtonBackgroundColorSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Opens the time study picker; the chosen study comes back through TimeStudyPicked.
        /// </summary>
        private async void SuspendTimeStudyTapped(object obj)
        {
            TimeStudyPicker picker = new TimeStudyPicker();
            picker.OnFormClosed += TimeStudyPicked;
            await Navigation.PushAsync(picker);
        }

        private async void TimeStudyPicked(object sender, TimeStudyPicker.FormClosedEventArgs e)
        {
            // The picked study joins the running set and becomes the selection.
            TimeStudyEditControlII newTimeStudy = await TimeStudiesRunning.AddTimeStudy(e.TimeStudy);
            LoadAndSelectTimeStudy(newTimeStudy);
        }

        private async void NewTimeStudyTapped(object obj)
        {
            IsBusy = true;
            // The card modal opens only when the work center is not "Repack"; for Repack this
            // handler only toggles IsBusy.
            if (App.DeviceInfoData.WorkCenter.Workcenter != "Repack")
            {
                ACardModal acb = new ACardModal(App.DeviceInfoData.WorkCenter.Id);
                acb.ACardInfo.OnFormClosed += OnACardFormClosed;
                // Pushed modally on the app's main page, and the result comes back through
                // OnACardFormClosed, so IsBusy clears once the push completes, not when the form
                // closes.
                await Application.Current.MainPage.Navigation.PushModalAsync(acb);
            }
            IsBusy = false;
        }

        private async void OnACardFormClosed(object sender, ACardControl.FormClosedEventArgs e)
        {
            IsBusy = true;
            // Only a saved card form adds a study; any other closing state leaves the running
            // studies unchanged.
            if (e.FormState == ACardControl.FormState.Saved)
            {
                LoadAndSelectTimeStudy(await TimeStudiesRunning.AddTimeStudy(e.TimeStudy));
            }

            IsBusy = false;
        }

        private void CloseScoreboardTapped(object obj)
        {
        }

        private void ExistingEmployeesAdded(object obj)
        {
        }

        private void ExistingEmployeesCancelled(object obj)
        {
        }

        private void ContinueTimeStudyTapped(object obj)
        {
            // Resumes the break/lunch timer, then closes the warning popup.
            TimeStudiesRunning.BreakLunchTimer.Continue();
            HideAllPopupControls();
        }

        private async void ReloadSchedulesTapped(object obj)
        {
            // Reloads the schedules the break/lunch timer checks against.
            await TimeStudiesRunning.BreakLunchTimer.LoadSchedules();
        }
        private void RemoveOptionTapped(object sender, IndirectOptionEventArgs e)
        {
            // Only closes the popup; unlike RemoveEmployeeTapped, it removes no employee.
            TimeStudyPopup.IsOpen = false;
        }

        private void CancelTapped(object sender, TimeStudyActions.CancelOptionEventArgs e)
        {
            HideAllPopupControls();
        }

        private void TimeStudySelectedTapped(object parm)
        {
            // The command parameter must be a TimeStudyEditControlII, or the cast throws
            // InvalidCastException.
            TimeStudyEditControlII control = (TimeStudyEditControlII)parm;
            LoadAndSelectTimeStudy(control);
        }

        private void HideAllPopupControls()
        {
            // Clears the popup and both content flags together, so the next opening starts with
            // neither the actions nor the list shown.
            TimeStudyPopup.IsOpen = false;
            TimeStudyActionsVisible = false;
            TimeStudyListVisible = false;
        }




        public void ShowEmployeeOptions(TimeStudyActive timeStudy,TimeStudyEmployee employee)
        {
            // The target pair is stored before the popup opens, so handlers fired from the popup
            // act on this study and employee.
            PopupTimeStudy = timeStudy;
            PopupEmployee = employee;

            TimeStudyActionsVisible = true;
            TimeStudyPopup.IsOpen = true;
        }

        private async void RemoveEmployeeTapped(object sender, IndirectOptionEventArgs e)
        {
            // Acts on the pair saved by ShowEmployeeOptions, then closes the popup.
            await PopupTimeStudy.RemoveEmployee(PopupEmployee);
            HideAllPopupControls();
        }

        private async void IndirectOptionTapped(object sender, IndirectOptionEventArgs e)
        {
            // Moves the popup's employee into the indirect study named by the tapped option's id,
            // then selects the control that comes back.
            TimeStudyEditControlII control = await TimeStudiesRunning.AddEmployeeToIndirectTimeStudy(e.IndirectOption.Id, PopupEmployee);
            LoadAndSelectTimeStudy(control);
            HideAllPopupControls();
        }

        private void InBreakLunchWarning(object sender, WorkCenterSchedule schedule)
        {
            // The schedule is stored even while the page is covered, but the popup opens only when
            // this page is on top of the navigation stack.
            FoundSchedule = schedule;
            if (IsThisFormTopOfStack())
            {
                TimeStudyListVisible = true;
                TimeStudyPopup.IsOpen = true;
            }
        }

        private void InBreakLunch(object sender, WorkCenterSchedule schedule)
        {
            // Only records the schedule; no popup opens when the break or lunch itself starts.
            FoundSchedule = schedule;
        }

        private void ExitBreakLunch(object sender, WorkCenterSchedule schedule)
        {
            // Leaving the break closes whatever popup is open.
            HideAllPopupControls();
        }

        private bool IsThisFormTopOfStack()
        {
            // Compares against the last stack entry, which is the page currently shown.
            return (this == Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
        }

        private async void SaveRestoreTimeStudiesTapped(object obj)
        {
            // Collects the ids of the running studies in list order; for example, studies with ids
            // 12 and 40 give [12, 40].
            List<int> studyIds = new List<int>();
            foreach(var study in TimeStudiesRunning.TimeStudies)
            {
                studyIds.Add(study.TimeStudy.TimeStudy.Id);
            }

            // Stored on the shared device record and sent through UpdateDeviceInfo before the
            // success alert appears.
            App.DeviceInfoData.LastTimeStudies = studyIds;
            await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
            await DisplayAlert("Success!", "Time studies saved for future use", "Ok");
        }
    }
}
