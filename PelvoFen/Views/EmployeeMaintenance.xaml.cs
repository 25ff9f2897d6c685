/*
 * Shows a filterable list of employees and lets the user toggle an employee's active status or
 * change their home work center. Employee records are loaded once into allEmployees;
 * DisplayEmployees is always rebuilt from that cache by FilterRecords, using the selected active
 * flag, the selected work center and, in SearchTextChanged, the search text. Setting
 * SelectedActiveFlag or SelectedWorkCenter re-filters immediately, so BindPage must load employees
 * and set the flag before the work center. Edits write to the cached record and the matching
 * App.Users entry, are sent through EmployeeHelper.UpdateEmployee, and the list is then
 * re-filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using PelvoFen.Models;
using PelvoFen.Helpers;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Essentials;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeMaintenance : ContentPage
    {
        static EmployeeHelper EmployeeHelper = new EmployeeHelper();
        static AttendanceHelper AttendanceHelper = new AttendanceHelper();
        /// <summary>
        /// Full list for today, sorted by name; never bound directly, only used as the source for
        /// each filter pass.
        /// </summary>
        private ObservableCollection<AttendanceInfo> allEmployees;
        private ObservableCollection<AttendanceInfo> displayEmployees;
        /// <summary>
        /// Kept in a field because WorkCenterTapped runs later, after the picker page closes, and
        /// must know which employee was tapped.
        /// </summary>
        private AttendanceInfo SelectedEmployee;
        private ActiveOptions selectedActiveFlag;
        private ObservableCollection<WorkCenter> workCenters;
        private WorkCenter selectedWorkCenter;
        public Command EmployeeCommand { get; set; }
        public ObservableCollection<AttendanceInfo> DisplayEmployees
        {
            get => displayEmployees;
            set
            {
                displayEmployees = value;
                OnPropertyChanged(nameof(DisplayEmployees));
            }
        }

        public EmployeeMaintenance()
        {
            // Filled before InitializeComponent so the picker's item source exists when the XAML
            // binds.
            ActivePickerOptions = new List<ActiveOptions>()
            {
                new ActiveOptions(){ DisplayText = "Active", Active = true },
                new ActiveOptions(){ DisplayText = "Inactive", Active = false },
            };

            EmployeeCommand = new Command(EmployeeTapped);

            InitializeComponent();
            // BindPage is async void and not awaited, so BindingContext is set and the page shown
            // while data is still loading.
            BindPage();
            BindingContext = this;
        }

        /// <summary>
        /// Order matters: setting SelectedActiveFlag with no work center chosen skips filtering,
        /// and setting SelectedWorkCenter afterwards filters using SelectedActiveFlag.Active, which
        /// would fail if the flag were still unset.
        /// </summary>
        private async void BindPage()
        {
            IsRunning = true;
            await GetEmployeeRecords();
            SelectedActiveFlag = ActivePickerOptions[0];
            GetWorkCenters();
            IsRunning = false;

        }

        private async Task GetEmployeeRecords()
        {
            // Sets the shared static helper's date, so attendance is fetched for today only.
            AttendanceHelper.Date = DateTime.Today.ToShortDateString();
            var employees = await AttendanceHelper.GetAttendances();
            allEmployees = new ObservableCollection<AttendanceInfo>(employees.OrderBy(x => x.EmployeeName));
        }

        private void GetWorkCenters()
        {
            WorkCenters = new ObservableCollection<WorkCenter>(App.WorkCenters);
            // The "All" entry sets no Id; FilterRecords treats an Id of 0 as no work-center
            // filter.
            WorkCenters.Insert(0, new WorkCenter() { Workcenter = "All" });
            SelectedWorkCenter = WorkCenters[0];
        }

        private void FilterActiveFlag(bool active)
        {
            // Guards the first call from BindPage, made before any work center has been chosen.
            if (SelectedWorkCenter != null)
                FilterRecords(active, SelectedWorkCenter);
        }

        private void FilterWorkCenter(WorkCenter workCenter)
        {
            FilterRecords(SelectedActiveFlag.Active, workCenter);
        }

        private void FilterRecords(bool active, WorkCenter workCenter)
        {
            // Example: with Active selected and work center 5, only active employees whose
            // HomeWorkCenterId is 5 remain.
            if (workCenter.Id == 0)
                DisplayEmployees = new ObservableCollection<AttendanceInfo>(allEmployees.Where(x => x.IsActive == active));
            else
                DisplayEmployees = new ObservableCollection<AttendanceInfo>(allEmployees.Where(x => x.IsActive == active && x.HomeWorkCenterId == workCenter.Id));
        }

        private async void EmployeeTapped(object parms)
        {
            var actionOptions = new string[] { "Change Status", "Change Workcenter" };
            SelectedEmployee = (AttendanceInfo)parms;
            // Cancel, or dismissing the sheet, falls through to the default case and changes
            // nothing.
            var answer = await DisplayActionSheet("Select", "Cancel", null, actionOptions);
            switch (answer)
            {
                case "Change Status":
                    await SetEmployeeStatus(SelectedEmployee);
                    break;
                case "Change Workcenter":
                    await DisplayWorkCenterLookup(SelectedEmployee);
                    break;
                default:
                    break;
            }
        }

        private async Task SetEmployeeStatus(AttendanceInfo employee)
        {
            // Toggle Employee status
            employee.IsActive = !employee.IsActive;
            // Copies the edited values onto the matching App.Users entry so the update call
            // carries the new status.
            var emp = App.Users.FirstOrDefault(x => x.id == employee.EmployeeId);
            if (emp != null)
            {
                emp.id = employee.EmployeeId;
                emp.homeWorkcenterId = employee.HomeWorkCenterId;
                emp.isActive = employee.IsActive;
            }
            await EmployeeHelper.UpdateEmployee(emp);
            // Re-filtering removes the toggled employee from view, since it no longer matches the
            // selected flag. For example, while Active is shown, an employee toggled to inactive
            // disappears.
            FilterRecords(SelectedActiveFlag.Active, SelectedWorkCenter);
        }

        private async Task DisplayWorkCenterLookup(AttendanceInfo employee)
        {
            var wcLookup = new WorkCenterPicker(employee);
            // The picker reports the chosen work center through this event rather than through a
            // return value.
            wcLookup.OnFormClosed += WorkCenterTapped;
            await Application.Current.MainPage.Navigation.PushAsync(wcLookup);
        }

        /// <summary>
        /// Updates SelectedEmployee, not the employee passed to the picker, so it relies on that
        /// field being unchanged while the picker is open.
        /// </summary>
        private async void WorkCenterTapped(object sender, WorkCenterPicker.FormClosedEventArgs parms)
        {
            SelectedEmployee.HomeWorkCenterId = parms.WorkCenter.Id;
            var emp = App.Users.FirstOrDefault(x => x.id == SelectedEmployee.EmployeeId);
            if (emp != null)
            {
                emp.id = SelectedEmployee.EmployeeId;
                emp.homeWorkcenterId = SelectedEmployee.HomeWorkCenterId;
                emp.isActive = SelectedEmployee.IsActive;
            }
            await EmployeeHelper.UpdateEmployee(emp);
            FilterRecords(SelectedActiveFlag.Active, SelectedWorkCenter);
        }

        public List<ActiveOptions> ActivePickerOptions { get; set; }

        public ActiveOptions SelectedActiveFlag
        {
            get => selectedActiveFlag;
            set
            {
                selectedActiveFlag = value;
                // Changing the flag re-filters at once, before the bound UI is notified.
                FilterActiveFlag(selectedActiveFlag.Active);
                OnPropertyChanged(nameof(SelectedActiveFlag));
            }
        }

        public ObservableCollection<WorkCenter> WorkCenters
        {
            get => workCenters;
            set
            {
                workCenters = value;
                OnPropertyChanged(nameof(WorkCenters));
            }
        }

        public WorkCenter SelectedWorkCenter
        {
            get => selectedWorkCenter;
            set
            {
                selectedWorkCenter = value;
                // Choosing a work center re-filters through SelectedActiveFlag, so the flag must
                // already be set.
                FilterWorkCenter(selectedWorkCenter);
                OnPropertyChanged(nameof(SelectedWorkCenter));
            }
        }

        private bool isRunning;
        public bool IsRunning
        {
            get => isRunning;
            set
            {
                isRunning = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        public void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke rebuilds the filter from allEmployees first, so deleting characters
            // widens the results again. Other re-filter calls do not apply the search text.
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                FilterRecords(SelectedActiveFlag.Active, SelectedWorkCenter);
                // Upper-casing both sides makes the match case-insensitive; for example, "ann"
                // matches "Joanne".
                DisplayEmployees = new ObservableCollection<AttendanceInfo>(DisplayEmployees.Where(x => x.EmployeeName.ToUpper().Contains(e.NewTextValue.ToUpper())));
            }
            else
                FilterRecords(SelectedActiveFlag.Active, SelectedWorkCenter);
        }

        private void Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// One item in the status picker, pairing a label with the IsActive value it selects.
        /// </summary>
        public class ActiveOptions
        {
            public string DisplayText { get; set; }
            public bool Active { get; set; }
        }
    }
}
