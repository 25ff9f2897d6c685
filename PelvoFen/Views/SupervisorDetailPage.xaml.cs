/*
 * Lets the user create or edit one supervisor time entry, bound to this page, and save it through
 * the API. The constructor sets up the commands, then starts an async load that fills the
 * work-center list and either fetches an existing entry or makes a blank one. The load splits the
 * stored start and end into time-of-day values (TSStart, TSEnd) for editing, and saving joins them
 * back onto a date. An Id of 0 sends a create request; any other Id sends an update.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupervisorDetailPage : ContentPage
    {
        /// <summary>
        /// Static, so all instances of the page share one helper; only CreateEntry uses it, to date
        /// new entries by server time.
        /// </summary>
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();

        private GetSupervisorResponse timeEntry;
        /// <summary>
        /// Raises a change notice because it is set after an await, once the view is already bound.
        /// </summary>
        public GetSupervisorResponse TimeEntry
        {
            get => timeEntry;
            set
            {
                timeEntry = value;
                OnPropertyChanged("TimeEntry");
            }
        }

        public Command SaveCommand { get;}
        public Command CancelCommand { get; }

        private List<WorkCenter> workCenterList;
        public List<WorkCenter> WorkCenterList
        {
            get => workCenterList;
            set
            {
                workCenterList = value;
                OnPropertyChanged("WorkCenterList");
            }
        }

        private WorkCenter workCenterSelected;
        /// <summary>
        /// Saving refuses to go on while this is null; its Workcenter name is sent in both create
        /// and update requests.
        /// </summary>
        public WorkCenter WorkCenterSelected
        {
            get => workCenterSelected;
            set
            {
                workCenterSelected = value;
                OnPropertyChanged("WorkCenterSelected");
            }
        }

        /// <summary>
        /// A positive id loads that entry; zero or less starts a new one. BindPage is async void,
        /// so the constructor returns before loading finishes.
        /// </summary>
        public SupervisorDetailPage(int supervisorTimeId)
        {
            InitializeComponent();
            this.SaveCommand = new Command(SaveTapped);
            this.OnPropertyChanged("SaveCommand");
            this.CancelCommand = new Command(CancelTapped);
            this.OnPropertyChanged("CancelCommand");

            this.BindPage(supervisorTimeId);
        }

        private async void BindPage(int supervisorTimeId)
        {
            // Copies App.WorkCenters into a new list, so the page gets its own list.
            WorkCenterList = new List<WorkCenter>(App.WorkCenters);

            if (supervisorTimeId > 0)
            {
                GetSupervisorRequest request = new GetSupervisorRequest
                {
                    Id = supervisorTimeId
                };

                // A null response or a status other than a success code leaves TimeEntry unset.
                var response = await ApiClient.Dispatch(request);
                if (IsSuccess(response))
                {
                    var timeEntry = response.Content;
                    // Keeps only the time of day for the editors; UpdateEntry later puts it back
                    // on the original start date.
                    timeEntry.TSStart = timeEntry.StartTime.TimeOfDay;
                    timeEntry.TSEnd = timeEntry.EndTime.TimeOfDay;
                    TimeEntry = timeEntry;

                    // Matches by Id; with no match the selection stays null and Save asks the user
                    // to pick one.
                    this.WorkCenterSelected = WorkCenterList.FirstOrDefault(x => x.Id == timeEntry.Workcenter.Id);
                }
            }
            else
            {
                // A new entry starts with one supervisor; its times stay at their defaults until
                // the user edits them.
                TimeEntry = new GetSupervisorResponse { NumberOfSupervisors = 1 };
            }
        }

        private async void SaveTapped(object parameters)
        {
            // The busy flag is cleared on the early return and again after either save branch
            // finishes.
            this.IsBusy = true;
            try
            {
                if (this.WorkCenterSelected == null)
                {
                    await this.DisplayAlert("Error", "Please select a workcenter", "Ok");
                    this.IsBusy = false;
                    return;
                }

                // An Id of 0 marks an entry that has not been stored yet, such as the blank one
                // made in BindPage.
                if(this.TimeEntry.Id == 0)
                {
                    var response = await CreateEntry();
                    if (IsSuccess(response))
                    {
                        await this.DisplayAlert("Success!", "Entry has been created successfully", "Ok");
                        // After a create, the app's whole main page is replaced with a new
                        // AppShell instead of just going back.
                        App.Current.MainPage = new AppShell();
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "An error occurred", "Ok");
                    }
                }
                else
                {
                    var response = await this.UpdateEntry(this.TimeEntry);
                    if (IsSuccess(response))
                    {
                        await this.DisplayAlert("Success!", "Entry has been updated successfully", "Ok");
                        // After an update, the page pops back to the one that opened it.
                        await this.Navigation.PopAsync();
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "An error occurred", "Ok");
                    }
                }
            }
            catch (Exception)
            {
               throw;
            }

            this.IsBusy = false;
        }

        /// <summary>
        /// A response counts as a success only when it exists and carries a 2xx status.
        /// </summary>
        private static bool IsSuccess(StatusResponse response)
        {
            return response != null && (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
        }

        private void CancelTapped(object parameters)
        {
            // PopAsync is not awaited, so the handler returns before the navigation finishes.
            Navigation.PopAsync();
        }

        private async Task<StatusResponse<string>> UpdateEntry(GetSupervisorResponse entry)
        {
            // Midnight on the entry's original start day; both times go on this date, so a TSStart
            // of 08:30 gives 08:30 on that day.
            var date = new DateTime(entry.StartTime.Year, entry.StartTime.Month, entry.StartTime.Day);

            var request = new UpdateSupervisorTimeRequest
            {
                Id = entry.Id,
                NumberOfSupervisors = this.TimeEntry.NumberOfSupervisors,
                StartTime = date + TimeEntry.TSStart,
                EndTime = date + TimeEntry.TSEnd,
                WorkcenterName = WorkCenterSelected.Workcenter
            };

            try
            {
                // Any exception becomes null, which IsSuccess treats as a failure, so the user
                // sees the error alert.
                return await ApiClient.Dispatch(request);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<StatusResponse<GetSupervisorResponse>> CreateEntry()
        {
            // New entries take today's date by the server clock in the helper's time zone, not the
            // device's date.
            var dateTime = await TimeZoneHelper.GetServerTimeInTimeZone();
            var date = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            var request = new CreateSupervisorTimeRequest
            {
                NumberOfSupervisors = this.TimeEntry.NumberOfSupervisors,
                StartTime = date + TimeEntry.TSStart,
                EndTime = date + TimeEntry.TSEnd,
                WorkCenter = WorkCenterSelected.Workcenter
            };

            try
            {
                // As in UpdateEntry, a thrown exception turns into null, so SaveTapped reports a
                // failure.
                return await ApiClient.Dispatch(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
