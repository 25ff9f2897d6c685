/*
 * Shows today's attendance records on a page that is its own binding context, with one master list
 * that is loaded once and a filtered copy that the view displays. Setting the supervisor group,
 * work status or A-card status reruns FilterRecords, which rebuilds the visible list from the
 * master list. A per-row options sheet sends each choice to a handler that marks attendance,
 * clocks in or out, changes active state or changes the home work center through helper classes.
 * Rows can also be toggled into a selection that feeds a mass work-center change, and Refresh
 * reloads the master list and clears that selection.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AttendanceInfoPage : ContentPage
	{
		/// <summary>
		/// Every command is assigned in the constructor before InitializeComponent and
		/// BindingContext, so the bindings find them already set.
		/// </summary>
		public Command ShowAllCommand { get; set; }
		public Command SelectEmployeeCommand { get; set; }
		public Command MassChangeWorkcenterCommand { get; }
		public Command RefreshCommand { get; }
		public Command OptionsCommand { get; }

		public List<Status> WorkStatuses { get; set; }
		/// <summary>
		/// Each filter setter reruns FilterRecords before raising its change notification; until
		/// all three selections and the master list exist, FilterRecords returns early.
		/// </summary>
		public Status SelectedWorkStatus
		{
			get { return selectedWorkStatus; }
			set
			{
				selectedWorkStatus = value;
				FilterRecords();
				OnPropertyChanged("SelectedWorkStatus");
			}
		}

		public List<Status> ACardStatuses { get; set; }
		public Status SelectedACardStatus
		{
			get { return selectedACardStatus; }
			set
			{
				selectedACardStatus = value;
				FilterRecords();
				OnPropertyChanged("SelectedACardStatus");
			}
		}
		private Status selectedWorkStatus;
		private Status selectedACardStatus;
		
		/// <summary>
		/// _allAttendanceInfo holds today's records sorted by name and is only replaced by
		/// GetAttendanceRecords, never filtered in place; _supervisorAttendanceInfo keeps the last
		/// FilterBySupervisorGroup result; _attendanceInfo is what the view shows.
		/// </summary>
		private ObservableCollection<AttendanceInfo> _allAttendanceInfo;
		private ObservableCollection<AttendanceInfo> _supervisorAttendanceInfo;
		private ObservableCollection<AttendanceInfo> _attendanceInfo;

		public ObservableCollection<AttendanceInfo> AttendanceInfo
		{
			get { return _attendanceInfo; }
			set
			{
				_attendanceInfo = value;
				OnPropertyChanged("AttendanceInfo");
			}
		}
		public List<string> SupervisorGroups
		{
			get { return _supervisorGroups; }
			set
			{
				_supervisorGroups = value;
				OnPropertyChanged("SupervisorGroups");
			}
		}
		public string SelectedSupervisor
		{
			get { return selectedSupervisor; }
			set
			{
				selectedSupervisor = value;
				FilterRecords();
				OnPropertyChanged("SelectedSupervisor");
			}
		}
		public int AtWork
		{
			get { return atWork; }
			set {
					atWork = value;
					OnPropertyChanged("AtWork");
				}
		}
		public bool OnACard
		{
			get { return onACard; }
			set
			{
				onACard = value;
				OnPropertyChanged("OnACard");
			}
		}
		public List<AttendanceInfo> SelectedEmployees
		{
			get { return selectedEmployees; }
			set
			{
				selectedEmployees = value;
				OnPropertyChanged("SelectedEmployees");
			}
		}
		/// <summary>
		/// Computed from SelectedEmployees with no backing field, so the view only sees a new value
		/// when code raises MassChangeWorkcenterEnabled explicitly, as BindPage,
		/// SelectEmployeeTapped and RefreshTapped do.
		/// </summary>
		public bool MassChangeWorkcenterEnabled
		{
			get { return (SelectedEmployees.Count > 0); }
		}

		public bool IsRunning
		{
			get { return isRunning; }
			set
			{
				isRunning = value;
				OnPropertyChanged("IsRunning");
			}
		}

		private List<string> _supervisorGroups;
		private string selectedSupervisor;
		private int atWork;
		private bool onACard;
		/// <summary>
		/// Starts as an empty list, so MassChangeWorkcenterEnabled can read Count before anything
		/// is selected.
		/// </summary>
		List<AttendanceInfo> selectedEmployees = new List<AttendanceInfo>();
		/// <summary>
		/// Remembers the row passed to ChangeWorkCenterTapped, so WorkCenterChangeSelected, which
		/// runs after the picker closes, knows which record to update.
		/// </summary>
		private AttendanceInfo _selectedEmployee;
		private bool isRunning;

		public AttendanceInfoPage()
		{
			ShowAllCommand = new Command(ShowAllTapped);
			SelectEmployeeCommand = new Command(SelectEmployeeTapped);
			MassChangeWorkcenterCommand = new Command(MassChangeWorkcenterTapped);
			RefreshCommand = new Command(RefreshTapped);
			OptionsCommand = new Command(OptionsTapped);
			InitializeComponent();
			BindingContext = this;
			BindPage();
		}

		/// <summary>
		/// Runs as async void from the constructor. Setting SelectedSupervisor and then
		/// SelectedWorkStatus each hit FilterRecords' early return because SelectedACardStatus is
		/// still null. The assignment of SelectedACardStatus therefore runs the first full filter.
		/// </summary>
		private async void BindPage()
		{
			IsRunning = true;
			await GetAttendanceRecords();
			_supervisorGroups = App.WorkCenters.Select(x => x.SupervisorGroup).Distinct().ToList();
			_supervisorGroups.Add("All");
			_supervisorGroups.Add("Inactive");
			// After Distinct there is at most one blank entry and one null, so a single Remove of
			// each clears them.
			_supervisorGroups.Remove("");
			_supervisorGroups.Remove(null);
			SupervisorGroups = _supervisorGroups.OrderBy(x => x).ToList();
			SelectedSupervisor = "All";
			OnPropertyChanged("MassChangeWorkcenterEnabled");

			// The Id of "All" is never read, because "All" is detected by Description; Ids 1 and 0
			// become true and false for the A-card filter.
			WorkStatuses = new List<Status>
			{
				new Status { Id = 2, Description = "All" },
				new Status { Id = 1, Description = "In" },
				new Status { Id = 0, Description = "Out" }
			};
			ACardStatuses = new List<Status>
			{
				new Status { Id = 2, Description = "All" },
				new Status { Id = 1, Description = "On" },
				new Status { Id = 0, Description = "Off" }
			};
			OnPropertyChanged("ACardStatuses");
			OnPropertyChanged("WorkStatuses");
			SelectedWorkStatus = WorkStatuses[0];
			SelectedACardStatus = ACardStatuses[0];

			IsRunning = false;
		}

		/// <summary>
		/// The date is sent as a culture-dependent short date string. Only the master list is
		/// replaced, so callers must run FilterRecords afterward to update the view.
		/// </summary>
		private async Task GetAttendanceRecords()
		{
			AttendanceHelper helper = new AttendanceHelper();
			helper.Date = DateTime.Today.ToShortDateString();
			var records = await helper.GetAttendances();
			_allAttendanceInfo = new ObservableCollection<AttendanceInfo>(records.OrderBy(x => x.EmployeeName));
		}

		/// <summary>
		/// The "Inactive" group skips the status filters and shows only inactive records. Otherwise
		/// the method starts from the active records and narrows them by group, then A-card status,
		/// then work status. Each step assigns a new collection to AttendanceInfo, and each
		/// assignment raises a change notification.
		/// </summary>
		private void FilterRecords()
		{
			IsRunning = true;
			if(SelectedACardStatus == null || SelectedWorkStatus == null
				|| SelectedSupervisor == null || _allAttendanceInfo == null)
			{
				return;
			}
			
			if(SelectedSupervisor == "Inactive")
			{
				AttendanceInfo = new ObservableCollection<AttendanceInfo>(_allAttendanceInfo.Where(x => x.IsActive == false ).OrderBy(x => x.EmployeeName));
				IsRunning = false;
				return;
			}
			AttendanceInfo = new ObservableCollection<AttendanceInfo>(_allAttendanceInfo.Where(x => x.IsActive == true).OrderBy(x => x.EmployeeName));
			if (SelectedSupervisor != "All")
			{
				// FilterBySupervisorGroup starts again from the master list rather than the
				// current AttendanceInfo, and it repeats the active-only check itself.
				AttendanceInfo = FilterBySupervisorGroup(SelectedSupervisor);
			}
			if (SelectedACardStatus.Description != "All")
			{
				// Convert.ToBoolean(1) is true, so "On" keeps records with ActivelyOnAcard true
				// and "Off" (Id 0) keeps those with it false.
				AttendanceInfo = new ObservableCollection<AttendanceInfo>(AttendanceInfo.Where(x => x.ActivelyOnAcard == Convert.ToBoolean(SelectedACardStatus.Id)));
			}
			if (SelectedWorkStatus.Description != "All")
			{
				// "Out" treats AtWork codes 0, 2 and 3 as away and "In" keeps only code 1; for
				// example, a row set to 3 by ClockOutTapped falls under "Out" at the next filter.
				if (SelectedWorkStatus.Description == "Out")
				{
					AttendanceInfo = new ObservableCollection<AttendanceInfo>(AttendanceInfo.Where(x => x.AtWork == 2 || x.AtWork == 3 || x.AtWork == 0 ));
				}
				else
				{
					AttendanceInfo = new ObservableCollection<AttendanceInfo>(AttendanceInfo.Where(x => x.AtWork == 1));
				}
			}
			IsRunning = false;
		}

		private void SupervisorGroupChanged(string selectedGroup)
		{
			AttendanceInfo = FilterBySupervisorGroup(selectedGroup);
		}
		
		/// <summary>
		/// For a named group, collects that group's work centers from App.WorkCenters and appends
		/// the active records homed at each one. For example, a group with centers 4 and 7 yields
		/// active employees whose HomeWorkCenterId is 4 or 7, re-sorted by name.
		/// </summary>
		private ObservableCollection<AttendanceInfo> FilterBySupervisorGroup(string selectedGroup)
		{
			List<AttendanceInfo> supervisorAttendanceInfo = new List<AttendanceInfo>();
			if (selectedGroup == "All")
			{
				supervisorAttendanceInfo = new List<AttendanceInfo>(_allAttendanceInfo);
			}
			else
			{
				List<WorkCenter> workCenters = new List<WorkCenter>();
				workCenters = App.WorkCenters.Where(x => x.SupervisorGroup == selectedGroup).ToList();
				foreach (WorkCenter workCenter in workCenters)
				{
					supervisorAttendanceInfo.AddRange(new List<AttendanceInfo>(_allAttendanceInfo.Where(x => x.IsActive == true && x.HomeWorkCenterId == workCenter.Id).ToList()));
				}
			}
			_supervisorAttendanceInfo = new ObservableCollection<AttendanceInfo>(supervisorAttendanceInfo.OrderBy(x => x.EmployeeName).ToList());
			return _supervisorAttendanceInfo;
		}
		/// <summary>
		/// The row's AtWork code is changed locally before MarkStatus sends it, and the list is not
		/// refiltered afterward.
		/// </summary>
		private async void MarkPresentTapped(object parameters)
		{
			var employee = (AttendanceInfo)parameters;
			employee.AtWork = 1;
			await MarkStatus(employee);
		}

		private async void MarkAbsentTapped(object parameters)
		{
			var employee = (AttendanceInfo)parameters;
			employee.AtWork = 0;
			await MarkStatus(employee);
		}

		private async Task MarkStatus(AttendanceInfo employee)
		{
			var helper = new ActiveEmployeesHelpers();
			// The timestamp comes from App.TORRONIXServerTime, not the device clock.
			await helper.AddEmployeeAttendanceRecord(App.TORRONIXServerTime.CurrentDateTime, employee.EmployeeId, employee.AtWork);
		}

		/// <summary>
		/// The handler is attached before the picker is pushed, so closing the picker calls
		/// WorkCenterChangeSelected.
		/// </summary>
		private async void ChangeWorkCenterTapped(object parameters)
		{
			_selectedEmployee = (AttendanceInfo)parameters;
			WorkCenterPicker workCenterPicker = new WorkCenterPicker(_selectedEmployee);
			workCenterPicker.OnFormClosed += WorkCenterChangeSelected;
			await Navigation.PushAsync(workCenterPicker);
		}

		/// <summary>
		/// Reads the chosen work center from the close arguments, updates the local row and then
		/// the server, and refilters so the row leaves a group view the new center does not belong
		/// to.
		/// </summary>
		private async void WorkCenterChangeSelected(object sender, EventArgs e)
		{
			AtWork = 0;
			OnACard = false;
			var state = (WorkCenterPicker.FormClosedEventArgs)e;
			_selectedEmployee.HomeWorkCenterId = state.WorkCenter.Id;
			var helper = new ActiveEmployeesHelpers();
			await helper.ChangeEmployeeHomeWorkcenter(_selectedEmployee.EmployeeId, _selectedEmployee.HomeWorkCenterId);
			FilterRecords();
		}

		/// <summary>
		/// Resets only the two status filters to index 0 ("All") and keeps the supervisor; each
		/// setter already refilters and notifies.
		/// </summary>
		private void ShowAllTapped(object parameters)
		{
			SelectedWorkStatus = WorkStatuses[0];
			OnPropertyChanged("SelectedWorkStatus");
			SelectedACardStatus = ACardStatuses[0];
			OnPropertyChanged("SelectedACardStatus");
		}

		/// <summary>
		/// Fetches the full user list to find the matching Employee by id, so the update sends that
		/// record with only isActive changed. On success the row is removed from the visible list
		/// without a refilter.
		/// </summary>
		private async void MakeInactiveTapped(object parameters)
		{
			var selectedEmployee = (AttendanceInfo)parameters;
			var employeeHelper = new EmployeeHelper();

			Employees employees;
			Employee employee;
			StatusResponse response;
			
			employees = await employeeHelper.GetAllUsers();
			employee = employees.Users.FirstOrDefault(x => x.id == selectedEmployee.EmployeeId);
			employee.isActive = false;
			selectedEmployee.IsActive = false;
			response = await employeeHelper.UpdateEmployee(employee);
			if (!response.IsError)
			{
				AttendanceInfo.Remove(selectedEmployee);
			}
			else
			{
				await DisplayAlert("Error - Remove Tapped", response.Message, "Ok");
			}
		}

		/// <summary>
		/// Builds the Employee from the row's own fields instead of fetching it, using EmployeeId
		/// for both id and employeeNumber. On success the row is removed, matching the "Inactive"
		/// view that lists it.
		/// </summary>
		private async void MakeActiveTapped(object parameters)
		{
			
			var selectedEmployee = (AttendanceInfo)parameters;
			var employeeHelper = new EmployeeHelper();
			
			var employee = new Employee();
			employee.id = selectedEmployee.EmployeeId;
			employee.isActive = true;
			employee.username = selectedEmployee.EmployeeName;
			employee.homeWorkcenterId = selectedEmployee.HomeWorkCenterId;
			employee.employeeNumber = selectedEmployee.EmployeeId;

			StatusResponse response;
			response = await employeeHelper.UpdateEmployee(employee);
			if (!response.IsError)
			{
				selectedEmployee.IsActive = true;
				AttendanceInfo.Remove(selectedEmployee);
			}
			else
			{
				await DisplayAlert("Error - Remove Tapped", response.Message, "Ok");
			}
		}

		/// <summary>
		/// Rows are matched by EmployeeId, and the row's background color marks whether it is
		/// selected.
		/// </summary>
		private void SelectEmployeeTapped(object parameters)
		{
			var employee = (AttendanceInfo)parameters;
			var employeeFound = SelectedEmployees.FirstOrDefault(x => x.EmployeeId == employee.EmployeeId);

			if (employeeFound == null)
			{
				SelectedEmployees.Add(employee);
				employee.BackgroundColor = "Red";
			}
			else
			{
				SelectedEmployees.Remove(employee);
				employee.BackgroundColor = "Transparent";
			}
			OnPropertyChanged("MassChangeWorkcenterEnabled");
		}

		/// <summary>
		/// The picker is built without an employee because the choice applies to the whole
		/// selection.
		/// </summary>
		private async void MassChangeWorkcenterTapped(object parameters)
		{
			WorkCenterPicker workCenterPicker = new WorkCenterPicker();
			workCenterPicker.OnFormClosed += MassWorkCenterChangeSelected;
			await Navigation.PushAsync(workCenterPicker);
		}

		/// <summary>
		/// Updates each selected employee one at a time, waiting for each server call, and then
		/// refilters once. The selection stays as it is; only RefreshTapped clears it.
		/// </summary>
		private async void MassWorkCenterChangeSelected(object sender, EventArgs e)
		{
			AtWork = 0;
			OnACard = false;
			var args = (WorkCenterPicker.FormClosedEventArgs)e;
			var helper = new ActiveEmployeesHelpers();
			foreach (AttendanceInfo employee in SelectedEmployees)
			{
				employee.HomeWorkCenterId = args.WorkCenter.Id;
				await helper.ChangeEmployeeHomeWorkcenter(employee.EmployeeId, employee.HomeWorkCenterId);
			}
			FilterRecords();
		}
		
		/// <summary>
		/// The AtWork code 3 is set only after the server call returns; ClockInTapped sets 1 the
		/// same way.
		/// </summary>
		private async void ClockOutTapped(object parameters)
		{
			var employee = (AttendanceInfo)parameters;
			var helper = new EmployeeHelper();
			await helper.ClockEmployeeOut(employee.EmployeeId);
			employee.AtWork = 3;
		}
		
		private async void ClockInTapped(object parameters)
		{
			var employee = (AttendanceInfo)parameters;
			var helper = new EmployeeHelper();
			await helper.ClockEmployeeIn(employee.EmployeeId);
			employee.AtWork = 1;
		}

		/// <summary>
		/// Reloads first, then replaces the selection with an empty list and notifies the enabled
		/// state, so the mass-change option turns off before the refilter.
		/// </summary>
		private async void RefreshTapped(object parameter)
		{
			IsRunning = true;
			await GetAttendanceRecords();
			SelectedEmployees = new List<AttendanceInfo>();
			OnPropertyChanged("MassChangeWorkcenterEnabled");
			FilterRecords();
			IsRunning = false;
		}

		/// <summary>
		/// An inactive row gets only "Make Active". An active row gets "Make Inactive", plus
		/// "Present" if Absent, "Absent" and "Out" if ClockedIn, and "In" if ClockedOut, followed
		/// by "Work Center". "Cancel" falls through to default. The handlers are async void and are
		/// not awaited.
		/// </summary>
		private async void OptionsTapped(object parameter)
		{
			var actions = new List<string>();
			var employee = (AttendanceInfo)parameter;
			if (!employee.IsActive)
			{
				actions.Add("Make Active");
			}
			else
			{
				actions.Add("Make Inactive");
				if(employee.Absent)
				{
					actions.Add("Present");
				}
				if(employee.ClockedIn)
				{
					actions.Add("Absent");
					actions.Add("Out");
				}

				if(employee.ClockedOut)
				{
					actions.Add("In");
				}
				actions.Add("Work Center");
			}

			var action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", null, actions.ToArray());
			switch (action)
			{
				case "Present":
					MarkPresentTapped(employee);
					break;
				case "Absent":
					MarkAbsentTapped(employee);
					break;
				case "Out":
					ClockOutTapped(employee);
					break;
				case "In":
					ClockInTapped(employee);
					break;
				case "Make Active":
					MakeActiveTapped(employee);
					break;
				case "Make Inactive":
					MakeInactiveTapped(employee);
					break;
				case "Work Center":
					ChangeWorkCenterTapped(employee);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Pairs a numeric code with a label for the status pickers; a Description of "All" turns
		/// that filter off.
		/// </summary>
		public class Status
		{
			public int Id { get; set; }
			public string Description { get; set; }
		}
	}
}
