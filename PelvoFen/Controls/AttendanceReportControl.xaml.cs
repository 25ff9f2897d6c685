/*
 * Shows one attendance alert tile whose text key and icon are chosen from AttendanceReportType,
 * and passes taps on to listeners. A caller sets AttendanceReportType and then calls BindPage,
 * which fills ControlKey and IconSource; their change notifications refresh bound views. A tap
 * runs ShowReportCommand, which raises OnShowReport carrying that same type so the handler can
 * tell which report was asked for.
 */
using PelvoFen.Helpers;
using PelvoFen.Models.Enums;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceReportControl : ContentView
    {
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        public Command ShowReportCommand { get; set; }
        public event ShowReport OnShowReport;
        public class ShowReportArgs : EventArgs
        {
            public AlertControlType Screen { get; set; }
        }
        public delegate void ShowReport(object sender, ShowReportArgs e);

        public static readonly BindableProperty AttendanceReportTypeProperty = BindableProperty.Create("AttendanceReportType", typeof(AlertControlType), typeof(AttendanceReportControl), null, BindingMode.OneWay);
        public AlertControlType AttendanceReportType
        {
            get { return (AlertControlType)GetValue(AttendanceReportTypeProperty); }
            set { SetValue(AttendanceReportTypeProperty, value); }
        }

        private string controlKey;
        public string ControlKey
        {
            get { return controlKey; }
            set
            {
                controlKey = value;
                OnPropertyChanged("ControlKey");
            }
        }

        private string iconSource;

        public string IconSource
        {
            get { return iconSource; }
            set
            {
                iconSource = value;
                OnPropertyChanged("IconSource");
            }
        }

        public AttendanceReportControl()
        {
            // Assigned before InitializeComponent because ShowReportCommand raises no change
            // notification, so a binding that reads it while the XAML loads would otherwise get
            // null and never update.
            ShowReportCommand = new Command(ShowReportTapped);
            InitializeComponent();
        }

        /// <summary>
        /// Nothing ties this to the bindable property, so it must be called again after every
        /// change of AttendanceReportType. AbsentReport sets only the key and keeps any earlier
        /// icon, and any other value changes nothing.
        /// </summary>
        public void BindPage()
        {
            switch (AttendanceReportType)
            {
                case AlertControlType.NoClockIn:
                    this.ControlKey = "AttendanceNoClockInLabel";
                    this.IconSource = "clockin.png";
                    break;
                case AlertControlType.NoClockOut:
                    this.ControlKey = "HomeNoClockOut";
                    this.IconSource = "clockout.png";
                    break;
                case AlertControlType.AbsentReport:
                    this.ControlKey = "MarkedAbsentReport";
                    break;
                default:
                    break;
            }

        }

        private void ShowReportTapped(object parms)
        {
            // With no subscribers a tap does nothing, and the command parameter is ignored.
            if (OnShowReport != null)
            {
                OnShowReport(this, new ShowReportArgs() { Screen = this.AttendanceReportType });
            }
        }
    }
}
