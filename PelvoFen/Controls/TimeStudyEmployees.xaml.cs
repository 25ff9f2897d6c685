/*
 * Shows the employees of a time study as buttons in two columns, runs their timers together and
 * periodically saves each employee's latest detail record. The constructor sets up the commands
 * and the green start button, then loads employees either from the study's existing detail records
 * or from the device's remembered employee list. Each button raises remove, timer and tap events
 * that this control handles. Timer changes recolor the shared start/stop button, which raises
 * OnTimerStartedStopped and starts or stops a background autosave timer. Each autosave sends every
 * employee's last detail record to UpdateDetailRecords and writes the returned Ids back onto those
 * records.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Interfaces;
using PelvoFen.Models;
using PelvoFen.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelvoFen.Classes.TimeStudyTypesAndStates;
namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyEmployees : ContentView, INotifyPropertyChanged
    {
        #region Events

        public enum BreakPeriodState
        {
            NoBreak,
            PreBreak,
            Break
        }

        public class TimerStartedStoppedEventArgs : EventArgs
        {
            public bool TimerRunning { get; set; }
        }

        public delegate void TimerStartedStopped(object sender, TimerStartedStoppedEventArgs e);
        /// <summary>
        /// Raised with TimerRunning true by SetStartStopButtonRed and false by
        /// SetStartStopButtonGreen, so subscribers see every recoloring, including repeated ones in
        /// the same direction.
        /// </summary>
        public event TimerStartedStopped OnTimerStartedStopped;

        public class EmployeesAddedEventArgs : EventArgs
        {
            public ObservableCollection<Employee> Employees { get; set; }
        }

        public delegate void EmployeesAdded(object sender, EmployeesAddedEventArgs e);
        /// <summary>
        /// Raised after the selection page closes, with the same collection just passed to
        /// AddTimeStudyEmployees, so it may contain employees that were already listed and were
        /// skipped there.
        /// </summary>
        public event EmployeesAdded OnEmployeesAdded;

        public class BreakPeriodEventArgs : EventArgs
        {
            public BreakPeriodState BreakPeriodState { get; set; }
            public WorkCenterSchedule WorkCenterSchedule { get; set; }
            public int BreakType { get; set; }
        }

        public delegate void BreakPeriod(object sender, BreakPeriodEventArgs e);
        public event BreakPeriod OnBreakPeriod;

        public class StartStopTappedEventArgs : EventArgs
        {
            public bool IsRunning { set; get; }
        }

        public delegate void StartStopTapped(object sender, StartStopTappedEventArgs e);
        public event StartStopTapped OnStartStopTapped;

        public class EmployeeTappedEventArgs : EventArgs
        {
            public TimeStudyEmployeeButton Employee { get; set; }
            /// <summary>
            /// Carries the control itself so a subscriber handling the tap can call back into it,
            /// for example RemoveEmployee.
            /// </summary>
            public TimeStudyEmployees Employees { get; set; }
        }

        public delegate void EmployeeTapped(object sender, EmployeeTappedEventArgs e);
        public event EmployeeTapped OnEmployeeTapped;

        #endregion

        /// <summary>
        /// The two button states are fixed instances, and StartStopButtonProperties is swapped
        /// between them; the setter raises the change notification that bound views read.
        /// </summary>
        private ButtonProperties ButtonRed = new ButtonProperties { Text = LocalizationHelper.LocalizationText("TimeStudyDetailStopTimer"), BackgroundColor = "Red" };
        private ButtonProperties ButtonGreen = new ButtonProperties { Text = LocalizationHelper.LocalizationText("TimeStudyDetailsStartTimer"), BackgroundColor = "Green" };

        private ButtonProperties startStopButtonProperties;

        public Command TimeStudyEmployeesCommand { get; set; }
        public Command StartTimerCommand { get; set; }

        public ButtonProperties StartStopButtonProperties
        {
            get => startStopButtonProperties;
            set
            {
                startStopButtonProperties = value;
                OnPropertyChanged("StartStopButtonProperties");
            }
        }

        /// <summary>
        /// The live employee buttons in insertion order. Both add methods skip ids already present,
        /// so they never add the same employee twice; PopulateTimestudyControls sorts a copy only
        /// for display.
        /// </summary>
        public ObservableCollection<TimeStudyEmployeeButton> TimeStudyEmployeeList { get; set; } = new ObservableCollection<TimeStudyEmployeeButton>();

        /// <summary>
        /// Receives buttons removed through their own remove event; the public
        /// RemoveEmployee(TimeStudyEmployeeButton) overload does not add here.
        /// </summary>
        public List<TimeStudyEmployeeButton> RemovedTimeStudyEmployeeList { get; set; } = new List<TimeStudyEmployeeButton>();

        #region Properties

        private EditTimestudyRequest TimeStudy { get; set; }

        /// <summary>
        /// Initially the employees are shown with minus visible and plus hidden; ShowHideEmployees
        /// flips all three together so they stay paired.
        /// </summary>
        private bool isEmployeesVisible = true;

        public bool IsEmployeesVisible
        {
            get => isEmployeesVisible;
            set
            {
                isEmployeesVisible = value;
                OnPropertyChanged("IsEmployeesVisible");
            }
        }

        private bool isPlusVisible = false;

        public bool IsPlusVisible
        {
            get => isPlusVisible;
            set
            {
                isPlusVisible = value;
                OnPropertyChanged("IsPlusVisible");
            }
        }

        private bool isMinusVisible = true;
        public bool IsMinusVisible
        {
            get => isMinusVisible;
            set
            {
                isMinusVisible = value;
                OnPropertyChanged("IsMinusVisible");
            }
        }

        public bool Override { get; set; }

        /// <summary>
        /// Set only by StopAllEmployeeTimers and the two button-color helpers, and readable from
        /// outside.
        /// </summary>
        public TimeStudyState TimeStudyState { get; private set; }

        private TimeStudyType TimeStudyType { get; set; }

        private int LunchBreakWorkCenterId
        {
            get; set;
        }

        private WorkCenter TimeStudyWorkCenter { get; set; }

        private int CategoryId { get; set; }

        private TimeSpan TimeTickSpan = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Replaced on each StartAutoSave. StopAutoSave stops and disposes it but keeps the
        /// reference, so a later StopAutoSave calls Stop and Dispose on the same object again.
        /// </summary>
        private BackgroundTimer SaveTimePointTimer;

        #endregion

        #region Localization

        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        private static SettingsHelper SettingsHelper = new SettingsHelper();
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        private static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        private static EmployeeHelper EmployeeHelper = new EmployeeHelper();
        #endregion

        #region Constructor

        /// <summary>
        /// BindPage must run after InitializeComponent because adding employees fills LeftColumn
        /// and RightColumn, which the XAML creates.
        /// </summary>
        public TimeStudyEmployees(EditTimestudyRequest timeStudy, int categoryId, bool loadPreviousTimes = true)
        {
            TimeStudyEmployeesCommand = new Command(AddTimeStudyEmployeesTapped);
            StartTimerCommand = new Command(StartStopTimerTapped);
            StartStopButtonProperties = ButtonGreen;
            TimeStudy = timeStudy;
            CategoryId = categoryId;
            InitializeComponent();
            BindPage(loadPreviousTimes);
        }

        /// <summary>
        /// When loadPreviousTimes is false the list starts empty and only the work center is looked
        /// up.
        /// </summary>
        private void BindPage(bool loadPreviousTimes)
        {
            // Get users from the AcardDetail Record.
            if (loadPreviousTimes)
            {
                // A study that already has detail records takes its employees from them, unless
                // AcardNumber is "INDIRECT", in which case none are loaded. A study with no
                // records falls back to the device's stored employee list.
                if (TimeStudy.Details.Count > 0)
                {
                    if (TimeStudy.AcardNumber != "INDIRECT")
                        AddTimeStudyEmployees(TimeStudy.Details);
                }
                else
                {
                    ObservableCollection<Employee> timeStudyEmpl = App.DeviceInfoData.TimeStudyEmployees;
                    // These users are set from the previous AcardDetail Timestudy
                    AddTimeStudyEmployees(App.DeviceInfoData.TimeStudyEmployees);
                }
            }

            // Get the workcenter for this timestudy
            TimeStudyWorkCenter = App.WorkCenters.FirstOrDefault(x => x.Id == TimeStudy.WorkcenterId);
        }

        #endregion

        #region Start/Stop Autosave

        /// <summary>
        /// Stopping first keeps a single autosave timer alive. The interval passed is
        /// App.AutoSaveInterval times 1000, e.g. 30 becomes 30000, and the timer name includes the
        /// study Id.
        /// </summary>
        private void StartAutoSave()
        {
            StopAutoSave();
            SaveTimePointTimer = new BackgroundTimer($"SaveTimePoint-{TimeStudy.Id}", App.AutoSaveInterval * 1000, SaveTimeStudyTimePoint);
            SaveTimePointTimer.Start();
        }

        public void StopAutoSave()
        {
            SaveTimePointTimer?.Stop();
            SaveTimePointTimer?.Dispose();
        }

        #endregion

        #region Save/Update TimeStudy Autosave

        /// <summary>
        /// async void fits the timer callback signature; the bool result is dropped, and
        /// UpdateEmployeeTimeRecords already turns exceptions into false.
        /// </summary>
        private async void SaveTimeStudyTimePoint(TimeSpan elapsed)
        {
            await UpdateEmployeeTimeRecords();
        }

        /// <summary>
        /// Returns false on any exception or when the helper returns null, and true otherwise; an
        /// empty list is still sent when no employee has records.
        /// </summary>
        public async Task<bool> UpdateEmployeeTimeRecords()
        {
            try
            {
                List<TimeStudyDetail> timeStudyDetails = new List<TimeStudyDetail>();

                foreach (var employee in TimeStudyEmployeeList)
                {
                    // Only employees with at least one detail contribute, and each contributes
                    // just its last record.
                    if (employee.EmployeeTimeDetails.TimeStudyDetails.Count > 0)
                        timeStudyDetails.Add(employee.EmployeeTimeDetails.LastDetailRecord);
                }

                // Save the Employee data to the Cloud.
                List<TimeStudyDetail> details = await TimeStudyHelper.UpdateDetailRecords(timeStudyDetails);

                if (details == null)
                    return false;

                // Update the saved Ids to prevent the system from duplicating and adding another record.
                foreach (TimeStudyDetail detail in details)
                {
                    // Returned details are matched back by EmployeeId; a detail whose employee is
                    // no longer listed, for example removed during the save, is ignored.
                    TimeStudyEmployeeButton employee = TimeStudyEmployeeList.FirstOrDefault(x => x.Employee.id == detail.EmployeeId);
                    if (employee is not null)
                        employee.EmployeeTimeDetails.LastDetailRecord.Id = detail.Id;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region StartStop Timer

        /// <summary>
        /// The direction comes from the rendered button color, not TimeStudyState. With no
        /// employees the tap does nothing.
        /// </summary>
        private void StartStopTimerTapped(object parameters)
        {
            if (TimeStudyEmployeeList.Count > 0)
            {
                if (StartStopButton.BackgroundColor == Color.Green)
                {
                    StartAllEmployeeTimers();
                }
                else
                {
                    StopAllEmployeeTimers();
                }
            }
        }

        /// <summary>
        /// The button and state are not changed here; each button's timer event reaches
        /// EmployeeTimerStartStopped, which turns the button red.
        /// </summary>
        public void StartAllEmployeeTimers()
        {
            foreach (var employee in TimeStudyEmployeeList)
                employee.StartTimer();
        }

        /// <summary>
        /// Forces the green button and Stopped state after the loop, whatever the buttons' own
        /// events did.
        /// </summary>
        public void StopAllEmployeeTimers()
        {
            foreach (var employee in TimeStudyEmployeeList)
                employee.StopTimer();
            SetStartStopButtonGreen();
            TimeStudyState = TimeStudyState.Stopped;
        }

        #endregion

        #region List Events

        /// <summary>
        /// A new page is created and subscribed on each tap, then pushed modally; the handler adds
        /// whatever the page reports when it closes.
        /// </summary>
        private async void AddTimeStudyEmployeesTapped(object parameters)
        {
            var selectTimeStudyEmployeesPage = new SelectTimeStudyEmployees();
            selectTimeStudyEmployeesPage.OnFormClosed += AddNewTimeStudyEmployees;
            await Application.Current.MainPage.Navigation.PushModalAsync(selectTimeStudyEmployeesPage);
        }

        private void AddNewTimeStudyEmployees(object sender, SelectTimeStudyEmployees.FormClosedEventArgs e)
        {
            AddTimeStudyEmployees(e.SelectedEmployees);
            OnEmployeesAdded?.Invoke(this, new EmployeesAddedEventArgs { Employees = e.SelectedEmployees });
        }

        /// <summary>
        /// Adds a button for each detail whose EmployeeId is not yet listed and is found in
        /// App.Users. Repeated details for one employee add a single button, because the second
        /// lookup finds the first. Each new button receives all of the study's details for that
        /// employee, not only the passed one.
        /// </summary>
        public void AddTimeStudyEmployees(List<TimeStudyDetail> employees)
        {
            foreach (var employee in employees)
            {
                List<TimeStudyDetail> timeStudyDetails = TimeStudy.Details.Where(x => x.EmployeeId == employee.EmployeeId).ToList();

                TimeStudyEmployeeButton timeStudyEmployee = TimeStudyEmployeeList.FirstOrDefault(x => x.Employee.id == employee.EmployeeId);
                if (timeStudyEmployee is null)
                {
                    Employee emp = App.Users.FirstOrDefault(x => x.id == employee.EmployeeId);
                    if (emp is not null)
                    {
                        TimeStudyEmployeeList.Add(GenerateNewEmployeeButton(emp, TimeStudy.Id, timeStudyDetails, CategoryId));
                    }
                }
            }

            PopulateTimestudyControls(TimeStudyEmployeeList);
        }

        /// <summary>
        /// Works like the detail overload but from Employee objects. When
        /// App.NotRestoreNoClockInOnACard is true, employees who are not clocked in are skipped;
        /// e.g. flag true and ClockedIn false adds no button.
        /// </summary>
        public void AddTimeStudyEmployees(ObservableCollection<Employee> employees)
        {
            foreach (var employee in employees)
            {
                if ((!App.NotRestoreNoClockInOnACard) || employee.ClockedIn)
                {
                    List<TimeStudyDetail> timeStudyDetails = TimeStudy.Details.Where(x => x.EmployeeId == employee.id).ToList();
                    TimeStudyEmployeeButton timeStudyEmployee = TimeStudyEmployeeList.FirstOrDefault(x => x.Employee.id == employee.id);
                    if (timeStudyEmployee is null)
                    {
                        TimeStudyEmployeeList.Add(GenerateNewEmployeeButton(employee, TimeStudy.Id, timeStudyDetails, CategoryId));
                    }
                }
            }

            PopulateTimestudyControls(TimeStudyEmployeeList);
        }

        /// <summary>
        /// Every listed button is created here, so each one is wired to this control's remove,
        /// timer and tap handlers.
        /// </summary>
        private TimeStudyEmployeeButton GenerateNewEmployeeButton(Employee employee, int timeStudyId, List<TimeStudyDetail> timeStudyDetails, int categoryId)
        {
            TimeStudyEmployeeButton newEmployee = new TimeStudyEmployeeButton(employee, timeStudyId, timeStudyDetails, categoryId);
            newEmployee.OnEmployeeRemoved += new TimeStudyEmployeeButton.EmployeeRemoved(RemoveEmployee);
            newEmployee.OnTimerStartedStopped += new TimeStudyEmployeeButton.TimerStartedStopped(EmployeeTimerStartStopped);
            newEmployee.OnEmployeeTapped += new TimeStudyEmployeeButton.EmployeeTapped(EmployeeTouched);
            return newEmployee;
        }

        /// <summary>
        /// Rebuilds both columns from scratch. It sorts by username into a new local collection,
        /// leaving the source list's order unchanged, then splits alternately; e.g. sorted
        /// A,B,C,D,E gives left A,C,E and right B,D.
        /// </summary>
        private void PopulateTimestudyControls(ObservableCollection<TimeStudyEmployeeButton> timeStudyEmployeeList)
        {
            LeftColumn.Children.Clear();
            RightColumn.Children.Clear();

            timeStudyEmployeeList = new ObservableCollection<TimeStudyEmployeeButton>(timeStudyEmployeeList.OrderBy(o => o.Employee.username)
                .ToList());

            for (int i = 0; i < timeStudyEmployeeList.Count; i++)
            {
                if (i % 2 == 0)
                    LeftColumn.Children.Add(timeStudyEmployeeList[i]);
                else
                    RightColumn.Children.Add(timeStudyEmployeeList[i]);
            }
        }
        /// <summary>
        /// The sender must be the button itself; it is moved to RemovedTimeStudyEmployeeList and
        /// the columns are redrawn, and its timer is not stopped here.
        /// </summary>
        private void RemoveEmployee(object sender, TimeStudyEmployeeButton.EmployeeRemovedEventArgs args)
        {
            TimeStudyEmployeeButton employee = (TimeStudyEmployeeButton)sender;
            TimeStudyEmployeeList.Remove(employee);
            RemovedTimeStudyEmployeeList.Add(employee);
            PopulateTimestudyControls(TimeStudyEmployeeList);
        }

        #endregion

        #region Employees

        // Used to change the status of the Start/Stop Timer button.
        private void EmployeeTimerStartStopped(object sender, TimeStudyEmployeeButton.TimerStartedStoppedEventArgs args)
        {
            // anyRunning stays false, so the button turns red as soon as any employee IsRunning
            // and green only if none are; e.g. three employees with only the last running still
            // gives red.
            bool anyRunning = false;

            foreach (var employee in TimeStudyEmployeeList)
            {
                if (anyRunning != employee.IsRunning)
                {
                    SetStartStopButtonRed();
                    return;
                }
            }

            SetStartStopButtonGreen();
        }
        #endregion

        /// <summary>
        /// Each call raises the event and restarts autosave, so several employees starting one
        /// after another recreate the autosave timer each time.
        /// </summary>
        private void SetStartStopButtonRed()
        {
            StartStopButtonProperties = ButtonRed;
            TimeStudyState = TimeStudyState.Running;
            if (OnTimerStartedStopped != null)
                OnTimerStartedStopped.Invoke(this, new TimerStartedStoppedEventArgs { TimerRunning = true });
            StartAutoSave();
        }

        /// <summary>
        /// Stopping autosave here ends the periodic saves once the last timer stops; no final save
        /// is made here.
        /// </summary>
        private void SetStartStopButtonGreen()
        {
            StartStopButtonProperties = ButtonGreen;
            TimeStudyState = TimeStudyState.Stopped;
            if (OnTimerStartedStopped != null)
                OnTimerStartedStopped.Invoke(this, new TimerStartedStoppedEventArgs { TimerRunning = false });
            StopAutoSave();
        }

        private void ShowHideEmployees(object sender, EventArgs e)
        {
            IsEmployeesVisible = !IsEmployeesVisible;
            IsMinusVisible = !IsMinusVisible;
            IsPlusVisible = !IsPlusVisible;
        }
        public void ProcessBLEvent(int BLWorkCenterId, BLEvent blEvent)
        {
        }
        private void EmployeeTouched(object sender, TimeStudyEmployeeButton.EmployeeTappedEventArgs args)
        {
            if (OnEmployeeTapped != null)
                OnEmployeeTapped.Invoke(this, new EmployeeTappedEventArgs { Employees = this, Employee = args.Employee });
        }

        /// <summary>
        /// Unlike the event-handler overload, this stops the employee's timer first and does not
        /// record the button in RemovedTimeStudyEmployeeList.
        /// </summary>
        public void RemoveEmployee(TimeStudyEmployeeButton employee)
        {
            employee.StopTimer();
            TimeStudyEmployeeList.Remove(employee);
            PopulateTimestudyControls(TimeStudyEmployeeList);
        }
        /// <summary>
        /// Returns a new collection in list insertion order, not the sorted order shown in the
        /// columns.
        /// </summary>
        public ObservableCollection<Employee> SelectedEmployees()
        {
            ObservableCollection<Employee> employees = new ObservableCollection<Employee>();
            foreach (var employee in TimeStudyEmployeeList)
            {
                employees.Add(employee.Employee);
            }

            return employees;
        }

        /// <summary>
        /// Formats the study as AcardNumber - IntlPart - PONum joined by spaced dashes.
        /// </summary>
        private string CurrentTimeStudy()
        {
            return $"{TimeStudy.AcardNumber} - {TimeStudy.IntlPart} - {TimeStudy.PONum}";
        }
    }
}
