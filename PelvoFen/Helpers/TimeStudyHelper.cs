using PelvoFen.API.Requests;
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    /// <summary>
    /// Time-study calls: each sends its request and returns the reply's content, or shows the
    /// error and returns null.
    /// </summary>
    public class TimeStudyHelper
    {
        public async Task<EditTimestudyRequest> GetTimeStudyById(int id)
        {
            try
            {
                var response = await ApiClient.Dispatch(new GetTimeStudyByIdRequest { Id = id });
                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetTimeStudyById", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// The studies of any status of a work center on a date.
        /// </summary>
        public async Task<GetTimeStudiesResponse> GetTimestudyList(int workCenterId, DateTime date)
        {
            try
            {
                var response = await ApiClient.Dispatch(new GetTimestudyListRequest { StatusId = 0, WorkcenterId = workCenterId, Date = date });
                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetTimestudyList", ex.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<TimestudiesByEmployee>> GetTimestudiesByEmployee(int employeeId)
        {
            try
            {
                var response = await ApiClient.Dispatch(new GetTimestudiesByEmployeeRequest { id = employeeId });
                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetTimestudiesByEmployee", ex.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<EditTimestudyRequest>> GetTimeStudyPartDate(string intlPart, DateTime date)
        {
            try
            {
                var response = await ApiClient.Dispatch(new GetTimeStudyPartDateRequest { IntlPart = intlPart, Date = date });
                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetTimeStudyPartDate", ex.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<IndirectOption>> GetIndirectOptions()
        {
            try
            {
                var response = await ApiClient.Dispatch(new GetIndirectOptionsRequest());
                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetIndirectOptions", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Saves the study with its status from the flag (1 save, 2 complete). The reply holds
        /// "Success" when saved; otherwise it is the error, and the study is kept in an offline
        /// file to be sent again.
        /// </summary>
        public async Task<string> UpdateTimestudy(EditTimestudyRequest timeStudy, int completeFlag)
        {
            timeStudy.StatusId = completeFlag;
            var response = await ApiClient.Dispatch(timeStudy);
            if (response.Content != null && response.Content.Contains("Success"))
                return response.Content;

            new OffLineStorageHelper().WriteOfflineFile(timeStudy);
            return response.Content ?? response.Message ?? response.StatusCode.ToString();
        }

        /// <summary>
        /// Saves detail records, new (Id 0) and existing; returns them with their ids, or null.
        /// </summary>
        public async Task<List<TimeStudyDetail>> UpdateDetailRecords(List<TimeStudyDetail> details)
        {
            var response = await ApiClient.Dispatch(new UpdateTimestudyDetailRequest { TimestudyDetail = details });
            return response.Content?.TimestudyDetail;
        }

        public async Task<string> DeletePhoto(string url)
        {
            var response = await ApiClient.Dispatch(new DeleteMediaRequest { Url = url });
            return response.Content;
        }

        public async Task MaintainACardStaticFile(int timeStudyId, string mediaUrl, bool delete)
        {
            await ApiClient.Dispatch(new MaintainACardStaticFileRequest { timeStudyId = timeStudyId, mediaUrl = mediaUrl, delete = delete });
        }

        /// <summary>
        /// Logs what a user did on this tablet, when tablet logging is on.
        /// </summary>
        public async Task AddTabletLog(string username, string workcenter, DateTime date, string description, string note)
        {
            if (!App.TurnOnTabletLog)
                return;
            await ApiClient.Dispatch(new AddTableLogRequest
            {
                TabletId = new DeviceInfoHelper().DeviceId,
                Date = date,
                Description = $"{username} - {workcenter} - {description}",
                Note = note
            });
        }

        public async Task AddTimeStudyLog(int timeStudyId, string guid, DateTime date)
        {
            await ApiClient.Dispatch(new AddTimeStudyLogRequest { timestudyId = timeStudyId, guid = guid, dateEntered = date });
        }

        /// <summary>
        /// Saves a reviewed record that ran past its clock-out.
        /// </summary>
        public async Task<StatusResponse> UpdateTransactionsPastClockOut(TransactionPastClockOut transaction)
        {
            var response = await ApiClient.Dispatch(transaction);
            return response.Content;
        }
    }
}
