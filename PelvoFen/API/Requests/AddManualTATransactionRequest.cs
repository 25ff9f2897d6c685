/*
 * Defines a POST to api/clockin/manual-transaction that carries EmployeeId, TransactionDate and
 * TransactionTypeId, typed on StatusResponse.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;

namespace PelvoFen.API.Requests
{
    public class AddManualTATransactionRequest : ApiRequest<StatusResponse>
    {
        public int EmployeeId { get; set; }
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// A plain int with no enum or range check applied here.
        /// </summary>
        public int TransactionTypeId { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/clockin/manual-transaction";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
