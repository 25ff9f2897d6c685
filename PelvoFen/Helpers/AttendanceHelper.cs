/*
 * Provides client-side entry points for attendance data. Each method fills one request object from
 * its arguments, sends it through ApiClient.Dispatch and hands back the response's Content, except
 * the manual transaction, which returns the whole response. Every method catches any exception,
 * shows its text in an alert on the current main page titled after the method, and then returns
 * null, or false for the update. Callers therefore get a sentinel value instead of an exception.
 * The only shared state is Date, which GetAttendances reads, so it must be set before that call.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.API.Requests;
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
	public class AttendanceHelper
	{
		/// <summary>
		/// Stays null unless assigned, in which case GetAttendances sends a null date.
		/// </summary>
		public string Date { get; set; }

		public async Task<List<AttendanceInfo>> GetAttendances()
		{
			var request = new GetAttendanceInfo();
			try
			{
				// Date is read when the call runs, so changing it between calls changes what the
				// next call asks for.
				request.Date = Date;

				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				// The alert shows the full exception text, stack trace included, and needs
				// Application.Current.MainPage to be set. The null return tells the caller the
				// fetch failed.
				await Application.Current.MainPage.DisplayAlert("Error - GetAttendance", ex.ToString(), "Ok");
				return null;
			}
		}

		public async Task<AttendanceEmployees> GetNotClockedIn(DateTime startDate, DateTime endDate, int supervisorId)
		{
			// Both dates are cut to midnight via .Date, so 14:30 on a given day is sent as 00:00
			// of that day, and no time of day reaches the request.
			var request = new GetNotClockedInRequest()
			{
				Date = startDate.Date,
				endDate = endDate.Date,
				supervisorId = supervisorId
				
			};

			try
			{
				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - GetNotClockedIn", ex.ToString(), "Ok");
				return null;
			}
		}

		public async Task<TimeClockTransactions> GetNotClockedOut(DateTime startDate, DateTime endsDate, int supervisorId)
		{
			// Unlike GetNotClockedIn, the dates are passed with their time of day intact.
			var request = new GetNotClockedOutRequest() { Date = startDate, endDate = endsDate, supervisorId = supervisorId };

			try
			{
				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - GetNotClockedOut", ex.ToString(), "Ok");
				return null;
			}
		}

		/// <summary>
		/// Returns the StatusResponse itself rather than its Content, so the caller inspects the
		/// status. It returns null when the call throws.
		/// </summary>
		public async Task<StatusResponse> AddManualTATransaction(int employeeId, DateTime transactionDate, int transactionTypeId)
		{
			var request = new AddManualTATransactionRequest()
			{
				EmployeeId = employeeId,
				TransactionDate = transactionDate,
				TransactionTypeId = transactionTypeId
			};

			try
			{
				return await ApiClient.Dispatch(request);
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - AddManualTATransaction", ex.ToString(), "Ok");
				return null;
			}
		}

		public async Task<bool> UpdateTATransaction(TimeClockTransactions.AttendanceEmployee timeClockTransaction)
		{
			// Copies each field of the edited transaction onto the request one by one. A field is
			// sent only if it is mapped here.
			var request = new UpdateClockInOutTransactionRequest()
			{
				taTransactionID = timeClockTransaction.taTransactionID,
				employeeId = timeClockTransaction.employeeId,
				employeeName = timeClockTransaction.employeeName,
				transactionDateTime = timeClockTransaction.transactionDateTime,
				roundedDateTime = timeClockTransaction.roundedDateTime,
				modifiedDateTime = timeClockTransaction.modifiedDateTime,
				scheduleId = timeClockTransaction.scheduleId,
				originId = timeClockTransaction.originId,
				originNotes = timeClockTransaction.originNotes,
				transactionTypeId = timeClockTransaction.transactionTypeId,
				vacationRequestId = timeClockTransaction.vacationRequestId,
				transactionReviewStatusId = timeClockTransaction.transactionReviewStatusId
			};

			try
			{
				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - UpdateTATransaction", ex.ToString(), "Ok");
				// A thrown error and a reply whose Content is false both come back as false, so
				// the caller cannot tell them apart.
				return false;
			}
		}

		public async Task<AttendanceEmployees> GetAbsentReport(DateTime StartDate, DateTime EndDate, int supervisorId)
		{
			// Start and end dates go through unchanged, time of day included.
			var request = new GetAbsentReportRequest()
			{
				date = StartDate,
				endDate = EndDate,
				supervisorId = supervisorId
			};

			try
			{
				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - GetAbsentReport", ex.ToString(), "Ok");
				return null;
			}
		}

		/// <summary>
		/// Both parameters are optional and both are always sent. With the defaults, the request
		/// carries id 0 and an empty username, and this code does not decide which of the two
		/// identifies the employee.
		/// </summary>
		public async Task<EmployeeStatus> GetEmployeeStatus(int employeeId = 0, string username = "")
		{
			var request = new GetEmployeeStatusRequest()
			{
				id = employeeId,
				username = username
			};

			try
			{
				var response = await ApiClient.Dispatch(request);

				return response.Content;
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error - GetEmployeeStatus", ex.ToString(), "Ok");
				return null;
			}
		}
	}
}
