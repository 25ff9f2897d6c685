/*
 * Lists active employees for attendance marking, filtered by a chosen work center. The page is its
 * own binding context: the constructor wires four commands and starts an asynchronous load that
 * fetches all active employees. The load then builds the work-center list with an added "All"
 * entry and selects the first entry, and that selection fills Employees through the
 * WorkCenterSelected setter. Row commands either open a picker that moves an employee to another
 * home work center, or record a status for CurrentDate through ActiveEmployeesHelpers.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActiveEmployees : ContentPage
    {
        /// <summary>
        /// Full server list; Employees is a filtered, name-sorted view rebuilt from it on each
        /// work-center change.
        /// </summary>
        List<ActiveEmployee> _allEmployees;
        List<ActiveEmployee> _employees;
        List<WorkCenter> _workCenters;
        WorkCenter workCenterSelected;
        DateTime _currentDate;
        public Command ChangeHomeWorkCenterCommand { get; }
        public Command MarkPresentCommand { get; }
        public Command MarkAbsentCommand { get; }
        public Command MarkNoStatusCommand { get; }
        public List<ActiveEmployee> Employees
        {
            get => _employees;
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }
        public List<WorkCenter> WorkCenters
        {
            get => _workCenters;
            set
            {
                _workCenters = value;
                OnPropertyChanged(nameof(WorkCenters));
            }
        }
        public WorkCenter WorkCenterSelected
        {
            get => workCenterSelected;
            set
            {
                workCenterSelected = value;
                // Reruns the filter over _allEmployees, so this must not be set before BindPage
                // has loaded the employees.
                WorkCenterChanged(workCenterSelected);
                OnPropertyChanged(nameof(WorkCenterSelected));
            }
        }
        public DateTime CurrentDate
        {
            get => _currentDate; set
            {
                _currentDate = value;
                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        /// <summary>
        /// Remembers the tapped row while the picker is open, so WorkCenterChangeSelected knows
        /// whom to update when the picker closes.
        /// </summary>
        ActiveEmployee _selectedEmployee;
        public ActiveEmployees()
        {
            InitializeComponent();
            ChangeHomeWorkCenterCommand = new Command(ChangeHomeWorkCenterTapped);
            MarkPresentCommand = new Command(MarkPresentTapped);
            MarkAbsentCommand = new Command(MarkAbsentTapped);
            MarkNoStatusCommand = new Command(MarkNoStatusTapped);
            this.BindingContext = this;
            // BindPage is async void, so the constructor returns before data arrives and the bound
            // lists stay null until the load finishes.
            BindPage();
        }

        private async void BindPage()
        {
            var helper = new ActiveEmployeesHelpers();
            _allEmployees = await helper.GetActiveEmployees();
            // Copies App.WorkCenters so that adding the "All" entry leaves the shared list
            // unchanged.
            WorkCenters = new List<WorkCenter>(App.WorkCenters);
            WorkCenters.Add(new WorkCenter { Id = 0, Workcenter = "All" });
            // Sorting places "All" among the real names, so the default selection is the
            // alphabetically first entry; a center named "Admin" would sort ahead of "All".
            WorkCenters = WorkCenters.OrderBy(x => x.Workcenter).ToList();
            WorkCenterSelected = WorkCenters[0];
            // The attendance date comes from App.TORRONIXServerTime rather than the device clock,
            // and it is read once when the page loads.
            CurrentDate = App.TORRONIXServerTime.CurrentDateTime;
        }
        private void WorkCenterChanged(WorkCenter workCenter)
        {
            // Keeps only exact homeWorkcenterId matches, except that picking the added "All" entry
            // (Id 0) shows every employee.
            Employees = _allEmployees.Where(x => workCenter.Id == 0 || x.homeWorkcenterId == workCenter.Id).OrderBy(x => x.employeeName).ToList();
        }
        private async void ChangeHomeWorkCenterTapped(object parameters)
        {
            _selectedEmployee = (ActiveEmployee)parameters;
            var workCenterPicker = new WorkCenterPicker(_selectedEmployee);
            workCenterPicker.OnFormClosed += WorkCenterChangeSelected;
            await Navigation.PushAsync(workCenterPicker);
        }
        private async void WorkCenterChangeSelected(object sender, EventArgs e)
        {
            var args = (WorkCenterPicker.FormClosedEventArgs)e;
            // Only the local object changes here; Employees is not re-filtered, so the employee
            // stays listed under the old center until the selection changes.
            _selectedEmployee.homeWorkcenterId = args.WorkCenter.Id;

            var helper = new ActiveEmployeesHelpers();
            await helper.ChangeEmployeeHomeWorkcenter(_selectedEmployee.employeeId, _selectedEmployee.homeWorkcenterId);
        }

        private async void MarkPresentTapped(object parameters)
        {
            var employee = (ActiveEmployee)parameters;
            await MarkStatus(employee, AttendanceStatus.Present);
        }
        private async void MarkAbsentTapped(object parameters)
        {
            var employee = (ActiveEmployee)parameters;
            await MarkStatus(employee, AttendanceStatus.Absent);
        }
        private async void MarkNoStatusTapped(object parameters)
        {
            var employee = (ActiveEmployee)parameters;
            await MarkStatus(employee, AttendanceStatus.NoStatus);
        }
        private async Task MarkStatus(ActiveEmployee employee, AttendanceStatus attendanceStatus)
        {
            var helper = new ActiveEmployeesHelpers();
            // The enum's integer value is stored on the row before the save, and the record is
            // dated with CurrentDate as captured at load.
            employee.atWork = (int)attendanceStatus;
            await helper.AddEmployeeAttendanceRecord(CurrentDate, employee.employeeId, employee.atWork);
        }
    }
}
