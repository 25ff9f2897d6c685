/*
 * Shows an attendance alert for one of three report kinds, but only when that report has entries.
 * A host sets IsSupervisor and AlertType, then awaits BindPage. BindPage runs the matching
 * AttendanceReportEmployees query for the previous server day and sets ShowControl from whether
 * any rows came back. Tapping runs LoadReportCommand, which picks the report page from the same
 * AlertType and pushes it onto the main page's navigation stack. ControlKey and ImageSource are
 * bindable values that the methods in this class never read.
 */
using PelvoFen.Classes;
using PelvoFen.Models.Enums;
using PelvoFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceControl : ContentView
    {
        public static readonly BindableProperty ControlKeyProperty =
                                                 BindableProperty.Create("ControlKey",
                                                          typeof(string),
                                                             typeof(AlertControl),
                                                                default(string),
                                                                   BindingMode.OneWay);
        public string ControlKey
        {
            get
            { return (string)GetValue(ControlKeyProperty); }
            set
            { SetValue(ControlKeyProperty, value); }
        }

        public static readonly BindableProperty ImageSourceProperty =
                                                 BindableProperty.Create("ImageSource",
                                                          typeof(string),
                                                             typeof(AlertControl),
                                                                default(string),
                                                                   BindingMode.OneWay);
        public string ImageSource
        {
            get
            { return (string)GetValue(ImageSourceProperty); }
            set
            { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Drives both halves of the control: which query BindPage runs and which page a tap opens.
        /// A value outside the three handled cases makes both switches do nothing.
        /// </summary>
        public static readonly BindableProperty AlertTypeProperty =
                                             BindableProperty.Create("AlertType",
                                                      typeof(AlertControlType),
                                                         typeof(AlertControl),
                                                            null,
                                                               BindingMode.OneWay);
        public AlertControlType AlertType
        {
            get { return (AlertControlType)GetValue(AlertTypeProperty); }
            set { SetValue(AlertTypeProperty, value); }
        }

        /// <summary>
        /// Acts as a gate in BindPage: when false, no report is queried and the control is marked
        /// hidden.
        /// </summary>
        public static readonly BindableProperty IsSupervisorProperty =
                                             BindableProperty.Create("IsSupervisor",
                                                      typeof(bool),
                                                         typeof(AlertControl),
                                                            null,
                                                               BindingMode.OneWay);
        public bool IsSupervisor
        {
            get
            { return (bool)GetValue(IsSupervisorProperty); }
            set
            { SetValue(IsSupervisorProperty, value); }
        }
        public Command LoadReportCommand { get; set; }
        /// <summary>
        /// Plain property with no bindable backing. It keeps its default of false until BindPage or
        /// one of its helpers writes it, so callers should read it after awaiting BindPage.
        /// </summary>
        public bool ShowControl { get; set; }

        public AttendanceControl()
        {
            // The command is created before InitializeComponent, so it is already set when the
            // XAML is loaded.
            LoadReportCommand = new Command(LoadReportTapped);
            InitializeComponent();
        }

        public async Task BindPage()
        {
            // Non-supervisors never reach the server calls; ShowControl is forced to false and the
            // method ends at once.
            if (!IsSupervisor)
            {
                ShowControl = false;
                return;

            }
            // For an unhandled AlertType no case matches, and ShowControl keeps whatever value it
            // already had.
            switch (AlertType)
            {
                case AlertControlType.NoClockIn:
                    await GetNoClockInTransactions();
                    break;
                case AlertControlType.NoClockOut:
                    await GetNoClockOutTransactions();
                    break;
                case AlertControlType.OverTransactions:
                    await GetTransactionsPastClockOut();
                    break;

            }

        }

        async Task GetNoClockInTransactions()
        {
            var transactions = new AttendanceReportEmployees();
            // The window runs from the previous day's midnight to the current day's midnight, by
            // server time, not device time. Example: if the server reports 14:20 on the 10th, the
            // range is 00:00 on the 9th to 00:00 on the 10th.
            await transactions.GetNoClockInReport(App.DefaultSupervisorId, App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1), App.TORRONIXServerTime.CurrentDateTime.Date);
            // True when the report returned at least one employee row; an empty list hides the
            // control.
            ShowControl = transactions.NoClockInEmployees.Data.Count > 0 ? true : false;
        }
        async Task GetNoClockOutTransactions()
        {
            var transactions = new AttendanceReportEmployees();
            // Uses the same one-day window and supervisor as the no-clock-in query, but reads the
            // no-clock-out list.
            await transactions.GetNoClockOutReport(App.DefaultSupervisorId, App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1), App.TORRONIXServerTime.CurrentDateTime.Date);
            ShowControl = transactions.NoClockOutEmployees.Data.Count > 0 ? true : false;

        }
        async Task GetTransactionsPastClockOut()
        {
            var transactions = new AttendanceReportEmployees();

            // Unlike the other two queries, this one takes only the start of the previous server
            // day and no supervisor id.
            await transactions.GetTransactionsPastClockOut(App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(-1));
            ShowControl = transactions.TransactionsPastClockOut.Count > 0 ? true : false;
        }

        async void LoadReportTapped(object obj)
        {
            // Mirrors the switch in BindPage, so the page that opens matches the report that made
            // the control visible.
            switch (AlertType)
            {
                case AlertControlType.NoClockIn:
                    // AlertType is passed on so a single AttendanceReport page serves both the
                    // no-clock-in and no-clock-out cases.
                    await Application.Current.MainPage.Navigation.PushAsync(new AttendanceReport(App.DefaultSupervisorId, AlertType));
                    break;
                case AlertControlType.NoClockOut:
                    await Application.Current.MainPage.Navigation.PushAsync(new AttendanceReport(App.DefaultSupervisorId, AlertType));
                    break;
                case AlertControlType.OverTransactions:
                    // The past-clock-out page is built with no arguments, matching its query,
                    // which also takes no supervisor id.
                    await Application.Current.MainPage.Navigation.PushAsync(new TransactionsPastClockOut());

                    break;
            }
        }

    }


}
