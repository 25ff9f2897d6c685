/*
 * Shows one employee's time-study details and totals as a bindable page. The constructor stores
 * the employee record, starts an asynchronous load and builds the XAML. The load fetches that
 * employee's time studies through a helper shared by all instances, turns them into report rows
 * and copies the record's totals into properties. Each setter raises change notifications so bound
 * controls update once the fetch finishes. Refresh repeats the same load with the stored record,
 * and Close pops the page off the modal stack.
 */
using static PelvoFen.Classes.TimeStudyReport;
using PelvoFen.Helpers;
using PelvoFen.Models;
using static PelvoFen.Models.WorkChartScreen;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WorkChartDetails : ContentPage
	{
        private static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();

        public Command CloseCommand { get; set; }
        public Command RefreshCommand { get; set; }

        private List<ReportRow> timeStudies;
        public List<ReportRow> TimeStudies
        {
            get => timeStudies;
            set
            {
                timeStudies = value;
                OnPropertyChanged("TimeStudies");
            }
        }

        public EmployeeRecord EmployeeTimeStats { get; set; }

        private string username;
        public string Username
        {
            get => username;
            set
            {
                username = value;
                OnPropertyChanged("Username");
            }
        }

        public DateTime DateToday => DateTime.Today;

        private int totalACards;
        public int TotalACards 
        { 
            get => totalACards;
            set
            {
                totalACards = value;
                OnPropertyChanged("TotalACards");
            }
        }

        private TimeSpan onTime;
        public TimeSpan OnTime 
        {
            get => onTime;
            set
            {
                onTime = value;
                OnPropertyChanged("OnTime");
                // OnTimeFormatted is computed from OnTime, so it is notified here too; otherwise
                // its bound text would keep the old value.
                OnPropertyChanged("OnTimeFormatted");
            }

        }

        private TimeSpan offTime;
        public TimeSpan OffTime
        {
            get => offTime;
            set
            {
                offTime = value;
                OnPropertyChanged("OffTime");
                OnPropertyChanged("OffTimeFormatted");
            }

        }

        /// <summary>
        /// Shows the total as plain minutes, e.g. a 1:15:00 span gives "75" rather than hours and
        /// minutes.
        /// </summary>
        public string OnTimeFormatted => OnTime.TotalMinutes.ToString();
        public string OffTimeFormatted => OffTime.TotalMinutes.ToString();

        public WorkChartDetails(EmployeeRecord employeeTimeStats)
		{
            CloseCommand = new Command(CloseTapped);
            RefreshCommand = new Command(RefreshTapped);

            // BindPage is not awaited: it runs up to the fetch, then the constructor continues and
            // builds the XAML while the fetch is still pending.
            BindPage(employeeTimeStats);

            InitializeComponent ();
		}

        private async void BindPage(EmployeeRecord employeeTimeStats)
        {
            EmployeeTimeStats = employeeTimeStats;

            var timeStudiesForEmployee = await TimeStudyHelper.GetTimestudiesByEmployee(employeeTimeStats.EmployeeId);
            var reporter = new TimeStudyReporter();
            TimeStudies = reporter.BuildReport(timeStudiesForEmployee);

            // The minute total is converted to whole minutes; 75 yields a TimeSpan of 1:15:00.
            OnTime = new TimeSpan(0, Convert.ToInt32(employeeTimeStats.TotalOnTimeMinutes), 0);
            OffTime = new TimeSpan(0, Convert.ToInt32(employeeTimeStats.TotalOffTimeMinutes), 0);
            TotalACards = employeeTimeStats.TotalACards;
            Username = employeeTimeStats.EmployeeName;
        }

        private void CloseTapped(object obj)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void RefreshTapped(object obj)
        {
            // Reloads from the record passed to the constructor, so the totals are re-read from
            // that same object; only the time studies are fetched again.
            BindPage(this.EmployeeTimeStats);
        }

    }
}
