/*
 * Reads and saves break schedules through ApiClient.Dispatch: GetBreaks requests one day's breaks
 * and filters them to one work centre, SaveBreakTime sends a new break for the work centre in
 * App.DeviceInfoData, and GetDelaySetting returns a fixed delay in milliseconds.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace PelvoFen.Helpers
{
	/// <summary>
	/// Failures show an alert and return null or false instead of throwing.
	/// </summary>
	public class BreakHelper
	{
		public async Task<LunchRecord> GetBreaks(int workCenterId, DateTime timeOfDay)
		{
			// Only the date part is sent, so 14:30 on a day requests the same breaks as midnight.
			var request = new GetBreaksRequestDate { Date = timeOfDay.Date };

			try
			{
				var response = await ApiClient.Dispatch(request);

				// Fetches every work centre's breaks for the day and picks the first match; null
				// if none matches.
				return (response.Content.FirstOrDefault(x => x.workcenterId == workCenterId));
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - Recieving diagnostic from server", ex.ToString(), "Ok");
				return null;
			}
		}


		public async Task<double> GetDelaySetting()
		{
			try
			{
				// 900000 ms is 15 minutes.
				return 900000;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - GetDelaySetting", ex.ToString(), "Ok");
				return 10000;
			}
		}

		public async Task<bool> SaveBreakTime(TimeSpan startTime, TimeSpan endTime, DateTime dateTime)
		{
			// Id 0 is sent for the new break; start and end times are attached to today's date,
			// while the chosen day goes separately in date.
			var addBreakRequest = new AddBreak
			{
				Id = 0,
				workcenterId = App.DeviceInfoData.WorkCenter.Id,
				date = dateTime,
				startTime = DateTime.Today.Add(startTime),
				endTime = DateTime.Today.Add(endTime)
			};

			try
			{
				var response = await ApiClient.Dispatch(addBreakRequest);

				// Success means the response reports no error; its content is not read.
				return !response.IsError;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - Sending diagnostic to server", ex.ToString(), "Ok");
				return false;
			}
		}
	}
}
