/*
 * Loads the time records of one employee time and stops a running record by sending its end time.
 * It then reloads, so the list shows what the server now holds. BindData must run first, because
 * it stores the id that StopTimerClicked sends back.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelvoFen.Api.Requests;
using VelveRiaApiHelper.Models.Dto;

namespace PelvoFen.ViewModels
{
    /// <summary>
    /// The time records of an employee time on special A-cards; a running record can be stopped.
    /// </summary>
    public class CloseAcardViewModel : BaseViewModel
    {
        private int employeeTimeId;
        private ObservableCollection<SpecialAcardTimeRecordsDto> timeRecords = new ObservableCollection<SpecialAcardTimeRecordsDto>();

        public ObservableCollection<SpecialAcardTimeRecordsDto> TimeRecords
        {
            get => timeRecords;
            set
            {
                timeRecords = value;
                OnPropertyChanged(nameof(TimeRecords));
            }
        }

        public async Task BindData(int employeeTimeId)
        {
            // The id is kept for StopTimerClicked and for its reload.
            this.employeeTimeId = employeeTimeId;
            IsRunning = true;
            var response = await Api.ApiClient.Dispatch(new GetEmployeeTimeByIdRequest { Id = employeeTimeId });
            // With no content, the records already shown stay on screen.
            if (response.Content != null)
                TimeRecords = new ObservableCollection<SpecialAcardTimeRecordsDto>(response.Content.TimeRecords);
            IsRunning = false;
        }

        /// <summary>
        /// Ends the record at the server's time and reloads the records.
        /// </summary>
        public async Task StopTimerClicked(SpecialAcardTimeRecordsDto record)
        {
            // The end time sent is the current time from App.TORRONIXServerTime.
            var response = await VelveRiaApiHelper.Models.ApiClient.Dispatch(new UpdateTimeOnSpecialAcardRequest
            {
                Id = record.Id,
                EmployeeTimeId = employeeTimeId,
                EndTime = App.TORRONIXServerTime.CurrentDateTime
            });
            // Any status other than 200 shows the server's message. The reload below runs either
            // way, so the list reflects what was actually stored.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                await _messageService.ShowAsync($"An error occurred when saving: {response.Message}");
            await BindData(employeeTimeId);
        }
    }
}
