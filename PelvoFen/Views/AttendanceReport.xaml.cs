/*
 * Shows attendance exceptions for a supervisor's employees on a page with three tabs: employees
 * not clocked in today, clock-ins with no clock-out from recent days, and absences. From these
 * tabs the user can mark someone absent, add a clock-in, or set a clock-out time. The constructor
 * loads localized labels, wires the commands and starts BindPage, which fills the supervisor
 * picker and then opens the tab the caller named. The shared SupervisorId field and the three
 * visibility flags decide what GetTransactions reloads after the picker changes or a record is
 * saved. Clock-in and clock-out edits share one popup, and ClockInTapped or ClockOutTapped must
 * fill the selection properties before ClosePopup saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Classes;
using static PelvoFen.Controls.ManualTATransactionControl;
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceReport : ContentPage
    {
        /// <summary>
        /// The helpers are created once in the constructor. They make the attendance, work-center
        /// and localization calls that every fetch and save below relies on.
        /// </summary>
        AttendanceHelper AttendanceHelper;
        WorkCenterHelper WorkCenterHelper;
        LocalizationHelper LocalizationHelper;
        /// <summary>
        /// Holds the tab the caller asked for. BindPage passes it to SetScreen once the supervisors
        /// are loaded, and SetScreen rewrites it.
        /// </summary>
        AlertControlType InitialScreen;

        AttendanceReportEmployees AttendanceReportEmployees { get; set; }
        AttendanceEmployees AbsentReportEmployees { get; set; }

        /// <summary>
        /// These commands are bound in XAML. The row-level ones receive the tapped row as their
        /// parameter: MarkAbsentCommand and ClockInCommand cast it to NoClockInRow, and
        /// ClockOutCommand casts it to NoClockOutRow.
        /// </summary>
        public Command ClockInCommand { get; set; }
        public Command ClockOutCommand { get; set; }
        public Command CloseCommand { get; set; }
        public Command MarkAbsentCommand { get; set; }
        public Command NoClockInCommand { get; set; }
        public Command AbsentReportCommand { get; set; }
        public Command NoClockOutCommand { get; set; }

        /// <summary>
        /// Zero stands for all supervisors. GetSupervisorId overwrites this value on every picker
        /// change. Each tab handler, the mark-absent refresh and the popup save refresh then read
        /// it.
        /// </summary>
        int SupervisorId = 0;
        List<string> supervisors;
        /// <summary>
        /// The page is its own BindingContext, so each setter raises OnPropertyChanged to push the
        /// new value to the XAML bindings.
        /// </summary>
        public List<string> Supervisors
        {
            get { return supervisors; }
            set
            {
                supervisors = value;
                OnPropertyChanged(nameof(Supervisors));
            }
        }

        string selectedSupervisor;
        public string SelectedSupervisor
        {
            get { return selectedSupervisor; }
            set
            {
                selectedSupervisor = value;
                OnPropertyChanged(nameof(SelectedSupervisor));
            }
        }

        AttendanceEmployees.Employee selectedEmployee;
        public AttendanceEmployees.Employee SelectedEmployee
        {
            get { return selectedEmployee; }
            set
            {
                selectedEmployee = value;
                OnPropertyChanged(nameof(SelectedEmployee));
            }
        }

        TimeClockTransactions.AttendanceEmployee selectedClockOutTransaction;
        public TimeClockTransactions.AttendanceEmployee SelectedClockOutTransaction
        {
            get { return selectedClockOutTransaction; }
            set
            {
                selectedClockOutTransaction = value;
                OnPropertyChanged(nameof(SelectedClockOutTransaction));
            }
        }

        string selectedUsername;
        public string SelectedUsername
        {
            get { return selectedUsername; }
            set
            {
                selectedUsername = value;
                OnPropertyChanged(nameof(SelectedUsername));
            }
        }

        /// <summary>
        /// The tab handlers set exactly one of the three visibility flags to true. GetTransactions
        /// tests them in order to pick which list to reload.
        /// </summary>
        bool noClockInReportVisible;
        public bool NoClockInReportVisible
        {
            get { return noClockInReportVisible; }
            set
            {
                noClockInReportVisible = value;
                OnPropertyChanged(nameof(NoClockInReportVisible));
            }
        }

        bool noClockOutReportVisible;
        public bool NoClockOutReportVisible
        {
            get { return noClockOutReportVisible; }
            set
            {
                noClockOutReportVisible = value;
                OnPropertyChanged(nameof(NoClockOutReportVisible));
            }
        }

        bool absentReportVisible;
        public bool AbsentReportVisible
        {
            get { return absentReportVisible; }
            set
            {
                absentReportVisible = value;
                OnPropertyChanged(nameof(AbsentReportVisible));
            }
        }

        /// <summary>
        /// Holds a color name for the tab header: "DodgerBlue" for the active tab and "Gray" for
        /// the other two.
        /// </summary>
        string noClockInReportBackground;
        public string NoClockInReportBackground
        {
            get { return noClockInReportBackground; }
            set
            {
                noClockInReportBackground = value;
                OnPropertyChanged(nameof(NoClockInReportBackground));
            }
        }

        string noClockOutReportBackground;
        public string NoClockOutReportBackground
        {
            get { return noClockOutReportBackground; }
            set
            {
                noClockOutReportBackground = value;
                OnPropertyChanged(nameof(NoClockOutReportBackground));
            }
        }

        string absentReportBackground;
        public string AbsentReportBackground
        {
            get { return absentReportBackground; }
            set
            {
                absentReportBackground = value;
                OnPropertyChanged(nameof(AbsentReportBackground));
            }
        }

        string popupHeaderLabel;
        public string PopupHeaderLabel
        {
            get { return popupHeaderLabel; }
            set
            {
                popupHeaderLabel = value;
                OnPropertyChanged(nameof(PopupHeaderLabel));
            }
        }
        string popupClockInOutLabel;
        public string PopupClockInOutLabel
        {
            get { return popupClockInOutLabel; }
            set
            {
                popupClockInOutLabel = value;
                OnPropertyChanged(nameof(PopupClockInOutLabel));
            }
        }

        /// <summary>
        /// Tells the popup whether it is editing a clock-in or a clock-out. ClosePopup reads the
        /// type back from the event args rather than from this property.
        /// </summary>
        TransactionType selectedTransactionType;
        public TransactionType SelectedTransactionType
        {
            get { return selectedTransactionType; }
            set
            {
                selectedTransactionType = value;
                OnPropertyChanged(nameof(SelectedTransactionType));
            }
        }

        /// <summary>
        /// Sets the initial value of the popup's time picker. The time the user finally picks comes
        /// back to ClosePopup as SaveTime.
        /// </summary>
        TimeSpan selectedTime;
        public TimeSpan SelectedTime
        {
            get { return selectedTime; }
            set
            {
                selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));
            }
        }

        List<NoClockInRow> noClockInRows;
        public List<NoClockInRow> NoClockInRows
        {
            get { return noClockInRows; }
            set
            {
                noClockInRows = value;
                OnPropertyChanged(nameof(NoClockInRows));
            }
        }

        List<NoClockOutRow> noClockOutRows;
        public List<NoClockOutRow> NoClockOutRows
        {
            get { return noClockOutRows; }
            set
            {
                noClockOutRows = value;
                OnPropertyChanged(nameof(NoClockOutRows));
            }
        }

        /// <summary>
        /// The absent report reuses NoClockInRow, so its rows carry an employee and a GroupDate in
        /// the same shape as the no-clock-in tab.
        /// </summary>
        List<NoClockInRow> absentReportRows;
        public List<NoClockInRow> AbsentReportRows
        {
            get { return absentReportRows; }
            set
            {
                absentReportRows = value;
                OnPropertyChanged(nameof(AbsentReportRows));
            }
        }

        /// <summary>
        /// The public labels are bound by the XAML. The private ones are used only in the alert
        /// dialogs of the handlers below.
        /// </summary>
        public string SelectSupervisorLabel { get; set; }
        public string EmployeeLabel { get; set; }
        public string ClockInLabel { get; set; }
        public string ClockOutLabel { get; set; }
        public string AbsentLabel { get; set; }
        public string CancelLabel { get; set; }
        public string YesLabel { get; set; }
        public string MarkAbsentSuccessLabel { get; set; }
        string OKLabel { get; set; }
        string ErrorLabel { get; set; }
        string SuccessLabel { get; set; }
        string TransactionSuccessLabel { get; set; }
        string TransactionFailedLabel { get; set; }
        public string PopupHeaderClockInLabel { get; set; }
        public string PopupHeaderClockOutLabel { get; set; }
        public string PopupClockInLabel { get; set; }
        public string PopupClockOutLabel { get; set; }
        public string AutoClockOutTimeLabel { get; set; }

        /// <summary>
        /// Supervisors are loaded first, so the picker and SupervisorId are set before any tab
        /// fetches its rows.
        /// </summary>
        /// <summary>
        /// Opens the report of a supervisor's employees (0 for all) on the tab the caller names.
        /// </summary>
        public AttendanceReport(int supervisorId, AlertControlType initialScreen)
        {
            // The helpers must exist before LocalizationText is called a few lines further down.
            AttendanceHelper = new AttendanceHelper();
            WorkCenterHelper = new WorkCenterHelper();
            LocalizationHelper = new LocalizationHelper();

            // Each command wraps a handler below. The command parameter arrives as the handler's
            // single object argument.
            ClockInCommand = new Command(ClockInTapped);
            ClockOutCommand = new Command(ClockOutTapped);
            CloseCommand = new Command(CloseTapped);
            MarkAbsentCommand = new Command(MarkAbsentTapped);
            NoClockInCommand = new Command(NoClockInTapped);
            NoClockOutCommand = new Command(NoClockOutTapped);
            AbsentReportCommand = new Command(AbsentReportTapped);

            SelectSupervisorLabel = LocalizationHelper.LocalizationText("AttendanceSelectSupervisor");
            EmployeeLabel = LocalizationHelper.LocalizationText("AttendanceEmployee");
            ClockInLabel = LocalizationHelper.LocalizationText("AttendanceClockIn");
            ClockOutLabel = LocalizationHelper.LocalizationText("AttendanceClockOut");
            AbsentLabel = LocalizationHelper.LocalizationText("AttendanceAbsent");
            CancelLabel = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
            YesLabel = LocalizationHelper.LocalizationText("TimeStudyDetailYes");
            MarkAbsentSuccessLabel = LocalizationHelper.LocalizationText("AttendanceMarkAbsentSuccess");
            OKLabel = LocalizationHelper.LocalizationText("TimeStudyDetailOk");
            ErrorLabel = LocalizationHelper.LocalizationText("TimeStudyDetailError");
            SuccessLabel = LocalizationHelper.LocalizationText("TimeStudyDetailSuccess");
            TransactionSuccessLabel = LocalizationHelper.LocalizationText("AttendanceTransactionSuccess");
            TransactionFailedLabel = LocalizationHelper.LocalizationText("AttendanceTransactionFailed");
            PopupHeaderClockInLabel = LocalizationHelper.LocalizationText("AttendancePopupHeaderClockIn");
            PopupHeaderClockOutLabel = LocalizationHelper.LocalizationText("AttendancePopupHeaderClockOut");
            PopupClockInLabel = LocalizationHelper.LocalizationText("AttendancePopupClockIn");
            PopupClockOutLabel = LocalizationHelper.LocalizationText("AttendancePopupClockOut");
            AutoClockOutTimeLabel = LocalizationHelper.LocalizationText("AttendanceAutoClockOutTime");

            // The grids read the column header labels when they are built, so they are built
            // after the labels are loaded.
            InitializeComponent();
            SupervisorId = supervisorId;
            InitialScreen = initialScreen;
            // Setting BindingContext to the page makes the XAML bind directly to the properties
            // and commands declared above.
            BindingContext = this;
            // The handler is attached before BindPage runs. So the picker selection set in
            // GetSupervisors raises SelectedIndexChanged and already triggers a fetch.
            SupervisorPicker.SelectedIndexChanged += SupervisorTapped;
            // BindPage is not awaited, so the constructor returns before the supervisors and rows
            // arrive.
            BindPage();
        }

        private async void BindPage()
        {
            // The supervisor list is awaited first, so the picker selection, and any SupervisorId
            // update it causes, happens before SetScreen starts the tab fetch.
            await GetSupervisors();

            SetScreen(InitialScreen);
        }

        private async void CloseTapped(object parms)
        {
            // Pops this page off the main page's navigation stack.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private async void MarkAbsentTapped(object parms)
        {
            var noClockInRow = (NoClockInRow)parms;
            // SelectedEmployee keeps the tapped row's employee for the confirmation that follows.
            SelectedEmployee = noClockInRow.Employee;

            // The sheet returns the text of the tapped button, or null when it is dismissed. Only
            // a match with YesLabel proceeds, so Cancel and dismissal change nothing.
            var action = await Application.Current.MainPage.DisplayActionSheet($"{AbsentLabel}?", CancelLabel, null, YesLabel);

            switch (action)
            {
                case var anything when anything == YesLabel:
                    // Records a manual transaction with code 4 for the employee. It uses the row's
                    // GroupDate, not today's server date.
                    var transaction = await AttendanceHelper.AddManualTATransaction(SelectedEmployee.id, noClockInRow.GroupDate, 4);

                    if (transaction.IsError)
                    {
                        // On error the server's own message from the response is shown, not the
                        // fixed failure label.
                        await Application.Current.MainPage.DisplayAlert(ErrorLabel, transaction.Message, OKLabel);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(SuccessLabel, MarkAbsentSuccessLabel, OKLabel);
                    }

                    // The current tab is reloaded after both success and error, so the list shows
                    // whatever the server now holds.
                    await GetTransactions(SupervisorId);
                    break;
            }
        }

        private async void ClockInTapped(object parms)
        {
            var noClockInRow = (NoClockInRow)parms;
            SelectedEmployee = noClockInRow.Employee;
            // These properties feed the popup's bindings, so they must be set before Show.
            // ClosePopup later reads SelectedEmployee.id to save.
            SelectedUsername = SelectedEmployee.username;

            PopupHeaderLabel = PopupHeaderClockInLabel;
            PopupClockInOutLabel = PopupClockInLabel;
            SelectedTransactionType = TransactionType.clockin;
            // Subtracting a negative one-hour span adds an hour. A server time of 09:15 seeds the
            // picker with 10:15.
            SelectedTime = App.TORRONIXServerTime.CurrentDateTime.TimeOfDay - new TimeSpan(-1, 0, 0);
            AttendancePopup.Show();
        }

        private void ClockOutTapped(object parms)
        {
            var noClockOutRow = (NoClockOutRow)parms;
            // The row's transaction object is stored as is. ClosePopup later edits this same
            // instance.
            SelectedClockOutTransaction = noClockOutRow.Transaction;

            PopupHeaderLabel = PopupHeaderClockOutLabel;
            // The popup shows employeeName here, while the clock-in path shows the employee's
            // username.
            SelectedUsername = SelectedClockOutTransaction.employeeName;
            PopupClockInOutLabel = PopupClockOutLabel;
            SelectedTransactionType = TransactionType.clockout;
            // Unlike the clock-in path, the picker starts at the transaction's own local time with
            // no hour added.
            SelectedTime = SelectedClockOutTransaction.localTransactionDateTime.TimeOfDay;
            AttendancePopup.Show();
        }

        private async void SupervisorTapped(object sender, EventArgs e)
        {
            // The picker item is a username or "All". It is mapped to an id, and that mapping also
            // updates SupervisorId.
            await GetTransactions(GetSupervisorId((string)SupervisorPicker.SelectedItem));
        }

        private async Task GetSupervisors()
        {
            var supervisors = await WorkCenterHelper.GetSupervisors();
            // "All" is added before sorting. It is therefore placed alphabetically among the
            // usernames, not fixed at the top.
            supervisors.Add("All");

            Supervisors = supervisors.OrderBy(x => x).ToList();
            // With SupervisorId 0 the picker starts on "All". Otherwise it starts on the signed-in
            // device user's username, not a name looked up from the id. This assignment raises
            // SupervisorTapped while no tab flag is set yet, so that first fetch loads the absent
            // report.
            SupervisorPicker.SelectedItem = SupervisorId == 0 ? "All" : App.DeviceInfoData.User.username;
        }

        private async Task GetNoClockInTransactions(int supervisorId)
        {
            var rows = new List<NoClockInRow>();
            // Both ends of the range are the current server date, so only today is requested.
            var transactions = await AttendanceHelper.GetNotClockedIn(App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.Date, supervisorId);

            if (transactions?.Data != null)
            {
                // Rows are sorted descending by username and then reversed at the end, which gives
                // ascending order. For example, usernames c, a, b become c, b, a and then a, b, c.
                transactions.Data = transactions.Data.OrderByDescending(x => x.username).ToList();

                foreach (var employee in transactions.Data)
                {
                    rows.Add(new NoClockInRow()
                    {
                        Employee = employee,
                        GroupDate = employee.date
                    });
                }
            }

            // When Data is null the list stays empty. The grid is then cleared instead of keeping
            // the old rows.
            rows.Reverse();
            NoClockInRows = rows;
            // The grid's ItemsSource is set directly, in addition to the bound property raising
            // its change.
            NoClockInGrid.ItemsSource = NoClockInRows;
        }

        private async Task GetNoClockOutTransactions(int supervisorId)
        {
            var rows = new List<NoClockOutRow>();
            // The range starts four days before the current server date and ends on it. Open
            // clock-ins from the earlier days therefore appear too: on the 10th the request spans
            // the 6th to the 10th.
            var transactions = await AttendanceHelper.GetNotClockedOut(App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-4), App.TORRONIXServerTime.CurrentDateTime.Date, supervisorId);

            if (transactions?.Data != null)
            {
                // Rows are sorted descending by employeeName and reversed at the end, so they
                // appear in ascending name order.
                transactions.Data = transactions.Data.OrderByDescending(x => x.employeeName).ToList();

                foreach (var employee in transactions.Data)
                {
                    rows.Add(new NoClockOutRow()
                    {
                        Transaction = employee,
                        GroupDate = employee.localTransactionDateTime.Date
                    });
                }
            }

            rows.Reverse();
            NoClockOutRows = rows;
            NoClockOutGrid.ItemsSource = NoClockOutRows;
        }

        private async Task GetAbsentTransactions(int supervisorId)
        {
            var rows = new List<NoClockInRow>();
            var transactions = await AttendanceHelper.GetAbsentReport(App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.Date, supervisorId);

            if (transactions?.Data != null)
            {
                // There is no sort here, so the reverse at the end simply flips the order the
                // server returned.
                foreach (var employee in transactions.Data)
                {
                    rows.Add(new NoClockInRow()
                    {
                        Employee = employee,
                        GroupDate = employee.date
                    });
                }
            }

            rows.Reverse();
            AbsentReportRows = rows;
            AbsentReportEmployeeGrid.ItemsSource = AbsentReportRows;
        }

        private int GetSupervisorId(string supervisorUsername)
        {
            // The match is by exact username. "All", or any name not found in App.Users, yields 0,
            // the all-supervisors value.
            var user = App.Users.FirstOrDefault(x => x.username == supervisorUsername);
            SupervisorId = user == null ? 0 : user.id;
            return SupervisorId;
        }

        private async void ClosePopup(object sender, CommandTappedEventArgs e)
        {
            // Only Save acts. Any other command type skips straight to closing the popup.
            switch (e.CommandType)
            {
                case CommandType.Save:
                    switch (e.TransactionType)
                    {
                        case TransactionType.clockin:
                            // The date is the current server date, not the row's GroupDate, and
                            // one hour is added to the picked time. A pick of 08:00 is stored as
                            // 09:00 today. Code 1 is passed here, where MarkAbsentTapped passes 4.
                            var clockInResponse = await AttendanceHelper.AddManualTATransaction(SelectedEmployee.id, (App.TORRONIXServerTime.CurrentDateTime.Date + e.SaveTime.Add(new TimeSpan(1, 0, 0))), 1);

                            // Both outcomes show fixed labels. Unlike MarkAbsentTapped, the
                            // response message is not displayed.
                            if (clockInResponse.IsError)
                            {
                                await Application.Current.MainPage.DisplayAlert(ErrorLabel, TransactionFailedLabel, OKLabel);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(SuccessLabel, TransactionSuccessLabel, OKLabel);
                            }
                            break;
                        case TransactionType.clockout:
                            // The date comes from localTransactionDateTime, which also seeded the
                            // picker, and one hour is added to the picked time. A pick of 17:00 is
                            // stored as 18:00 on the row's local date. The row's transaction
                            // object is changed in place before the update call.
                            SelectedClockOutTransaction.roundedDateTime = SelectedClockOutTransaction.localTransactionDateTime.Date + e.SaveTime.Add(new TimeSpan(1, 0, 0));
                            var clockOutResult = await AttendanceHelper.UpdateTATransaction(SelectedClockOutTransaction);

                            // UpdateTATransaction returns only a bool, so the failure alert has no
                            // server message to show.
                            if (!clockOutResult)
                            {
                                await Application.Current.MainPage.DisplayAlert(ErrorLabel, TransactionFailedLabel, OKLabel);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(SuccessLabel, TransactionSuccessLabel, OKLabel);
                            }
                            break;
                    }

                    // One refresh runs after either transaction type, using the stored
                    // SupervisorId and the currently visible tab.
                    await GetTransactions(SupervisorId);
                    break;
            }

            // The popup closes only after the alerts and the refresh finish. On non-save commands
            // it closes at once.
            AttendancePopup.IsOpen = false;
        }

        private async void NoClockInTapped(object obj)
        {
            // The flags are set before the fetch, because later refreshes in GetTransactions read
            // them to know which tab is active.
            NoClockInReportVisible = true;
            NoClockInReportBackground = "DodgerBlue";
            NoClockOutReportVisible = false;
            NoClockOutReportBackground = "Gray";
            AbsentReportVisible = false;
            AbsentReportBackground = "Gray";

            await GetNoClockInTransactions(SupervisorId);
        }

        private async void NoClockOutTapped(object parms)
        {
            NoClockInReportVisible = false;
            NoClockInReportBackground = "Gray";
            NoClockOutReportVisible = true;
            NoClockOutReportBackground = "DodgerBlue";
            AbsentReportVisible = false;
            AbsentReportBackground = "Gray";

            // This fetches the no-clock-out list for the supervisor in the shared SupervisorId
            // field.
            await GetNoClockOutTransactions(SupervisorId);
        }

        private async void AbsentReportTapped(object obj)
        {
            NoClockInReportVisible = false;
            NoClockInReportBackground = "Gray";
            NoClockOutReportVisible = false;
            NoClockOutReportBackground = "Gray";
            AbsentReportVisible = true;
            AbsentReportBackground = "DodgerBlue";

            // This fetches the absent list for the supervisor in the shared SupervisorId field.
            await GetAbsentTransactions(SupervisorId);
        }

        private async Task GetTransactions(int supervisorId)
        {
            // The order matters: no-clock-in is tested first, then no-clock-out. The absent report
            // loads when neither flag is set, which includes the startup fetch before any tab
            // handler has run.
            if (NoClockInReportVisible)
            {
                await GetNoClockInTransactions(supervisorId);
            }
            else if (NoClockOutReportVisible)
            {
                await GetNoClockOutTransactions(supervisorId);
            }
            else
            {
                await GetAbsentTransactions(supervisorId);
            }
        }

        /// <summary>
        /// InitialScreen is updated before the tab handler runs.
        /// </summary>
        private void SetScreen(AlertControlType screen)
        {
            InitialScreen = screen;
            // Any value other than NoClockIn or NoClockOut opens the absent report.
            switch (screen)
            {
                case AlertControlType.NoClockIn:
                    // The tab handlers are async void, so SetScreen returns before their rows are
                    // loaded.
                    NoClockInTapped(null);
                    break;
                case AlertControlType.NoClockOut:
                    NoClockOutTapped(null);
                    break;
                default:
                    AbsentReportTapped(null);
                    break;
            }
        }
    }
}
