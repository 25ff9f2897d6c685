/*
 * Shows the employee time records held by a shared WorkChartMonitor, filtered by a chosen
 * supervisor. The constructor keeps the monitor and sizes the timeline text. OnAppearing
 * subscribes to the monitor's Refresh event and OnDisappearing unsubscribes, so refreshes rebind
 * the grid only while the page is shown. BindScreen fills the supervisor list and picks one once
 * the monitor has data. After that, each refresh or picker change calls BindWorkChart, which swaps
 * the grid's items for that supervisor's records. Tapping a row opens a modal details page for it.
 */
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Controls;
using System.Threading;
using Syncfusion.Data.Extensions;
using static PelvoFen.Models.WorkChartScreen;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkChartList : ContentPage
    {
        public Command ChartDetailsCommand { get; set; }
        List<string> supervisors;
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
        ObservableCollection<EmployeeTimeStats> timeStatsList;
        public ObservableCollection<EmployeeTimeStats> TimeStatsList
        {
            get { return timeStatsList; }
            set
            {
                timeStatsList = value;
                OnPropertyChanged(nameof(TimeStatsList));
            }
        }
        public static WorkCenterHelper WorkCenterHelper { get; set; } = new WorkCenterHelper();
        public static TimeStudyHelper TimeStudyHelper { get; set; } = new TimeStudyHelper();
        public static EmployeeHelper EmployeeHelper { get; set; } = new EmployeeHelper();
        public static SettingsHelper SettingsHelper { get; set; } = new SettingsHelper();
        /// <summary>
        /// Supplies the supervisors, filtered records, refresh flag, last-update time and Refresh
        /// event this page reads; set once in the constructor.
        /// </summary>
        WorkChartMonitor WorkChartMonitor { get; set; }
        public TimeLine TimeLine { get; set; }
        public int TimeLineTextWidth { get; set; }
        DateTime lastUpdated;
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                lastUpdated = value;
                OnPropertyChanged(nameof(LastUpdated));
            }
        }
        bool notBusy;
        public bool NotBusy
        {
            get { return notBusy; }
            set
            {
                notBusy = value;
                OnPropertyChanged(nameof(NotBusy));
            }
        }
        /// <summary>
        /// Shows the work chart the monitor keeps, and follows its refreshes.
        /// </summary>
        public WorkChartList(WorkChartMonitor workChartMonitor)
        {
            WorkChartMonitor = workChartMonitor;
            Supervisors = new List<string>();
            ChartDetailsCommand = new Command(ChartDetailTapped);
            InitTimeLine();
            InitializeComponent();
            // Set last, so the XAML bindings resolve against this page after its properties have
            // values.
            BindingContext = this;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Attaches on every appearance, as OnDisappearing detaches, so the chart follows the
            // monitor again after the details page closes.
            WorkChartMonitor.Refresh += RefreshWorkChart;
            BindScreen();
        }
        private void BindScreen()
        {
            // With no supervisors yet, nothing is selected; RefreshWorkChart retries BindScreen on
            // later refreshes while the list stays empty.
            if(WorkChartMonitor.WorkChartScreen.Supervisors.Count == 0) { return; }
            Supervisors = WorkChartMonitor.WorkChartScreen.Supervisors;
            // Plant supervisors start on the first listed supervisor; other users are preselected
            // by their own username, which BindWorkChart then uses to look up records.
            if (App.IsPlantSupervisor)
            {
                SelectedSupervisor = Supervisors[0];
            }
            else
            {
                SelectedSupervisor = App.DeviceInfoData.User.username;
            }
            OnPropertyChanged(nameof(WorkChartScreen));
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            WorkChartMonitor.Refresh -= RefreshWorkChart;
        }
        private void InitTimeLine()
        {
            TimeLine = new TimeLine();
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Converts the screen width from pixels to device-independent units.
            double width = mainDisplayInfo.Width / mainDisplayInfo.Density;
            // For example, 1080 px at density 3 gives 360; (360 - 170) / 18 = 10.55, floored to
            // 10.
            TimeLineTextWidth = Convert.ToInt32(Math.Floor((width - 170) / 18));
        }
        private void RefreshWorkChart(object sender, DateTime currentDateTime)
        {
            // Supervisors stays empty until BindScreen succeeds, so a refresh that comes before
            // the monitor has data retries the setup instead of binding the chart.
            if(Supervisors.Count == 0)
            {
                BindScreen();
                return;
            }
            BindWorkChart();
        }
        private void SupervisorSelected(object sender, EventArgs e)
        {
            // Ignores picker events that leave the selection null, since the records are looked up
            // by this value.
            if (SelectedSupervisor != null)
            {
                BindWorkChart();
            }
        }
        private void BindWorkChart()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsBusy = true;
                // Waits in 250 ms steps until the monitor's refresh finishes, so the records read
                // below are not mid-update; this wait runs on the main thread.
                while (WorkChartMonitor.IsRefreshing)
                {
                    Thread.Sleep(250);
                }
                // The time shown is one hour before the monitor's own timestamp.
                LastUpdated = WorkChartMonitor.LastUpdated.AddHours(-1);
                // Clearing first makes the grid rebind even when the lookup returns the same
                // collection instance as before.
                WorkChart.ItemsSource = null;
                WorkChart.ItemsSource = WorkChartMonitor.WorkChartScreen.EmployeeRecordsFiltered[SelectedSupervisor];
                IsBusy = false;
            });

        }

        private async void ChartDetailTapped(object parms)
        {
            if(parms is null) { return; }
            // The command parameter must be an EmployeeRecord; any other non-null type throws on
            // this cast.
            WorkChartScreen.EmployeeRecord tappedEmployeeRecord = (WorkChartScreen.EmployeeRecord)parms;
            WorkChartDetails workChartDetails = new WorkChartDetails(tappedEmployeeRecord);
            await Application.Current.MainPage.Navigation.PushModalAsync(workChartDetails);
        }
    }
}
