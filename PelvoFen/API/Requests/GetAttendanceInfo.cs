/*
 * Fetches attendance records with GET from api/TimeStudy/attendanceinfo, reading a
 * List<AttendanceInfo>.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Models;

namespace PelvoFen.Api.Requests
{
    public class GetAttendanceInfo : ApiRequest<List<AttendanceInfo>>
    {
        /// <summary>
        /// Kept as a string, so the date is passed in whatever format the caller gives; it is not
        /// referenced in this class.
        /// </summary>
        public string Date { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/TimeStudy/attendanceinfo";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
