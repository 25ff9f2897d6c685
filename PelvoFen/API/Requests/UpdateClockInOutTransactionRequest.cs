/*
 * Describes a POST to the clockin update-transaction path that carries one clock transaction
 * record and expects a bool back. GetUriBuilder replaces only the base builder's path.
 */
using PelvoFen.Api.Requests;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class UpdateClockInOutTransactionRequest : ApiRequest<bool>
    {
        public int taTransactionID { get; set; }

        public int employeeId { get; set; }

        public string employeeName { get; set; }

        public DateTime transactionDateTime { get; set; }

        public DateTime roundedDateTime { get; set; }

        public DateTime modifiedDateTime { get; set; }

        /// <summary>
        /// Nullable, so a transaction may carry no schedule id.
        /// </summary>
        public int? scheduleId { get; set; }

        public int originId { get; set; }

        public string originNotes { get; set; }

        public int transactionTypeId { get; set; }

        /// <summary>
        /// Typed object, so any value, or null, can be assigned.
        /// </summary>
        public Object vacationRequestId { get; set; }

        public int transactionReviewStatusId { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/clockin/update-transaction";
            return builder;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
