/*
 * Defines a POST to api/reports/part-incentive-details that carries IntlPart, typed on a list of
 * PartIncentiveDetail.
 */
using System.Collections.Generic;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetPartIncentiveDetailsRequest : ApiRequest<List<PartIncentiveDetail>>
    {
        public string IntlPart { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();

            builder.Path = $"api/reports/part-incentive-details";

            return builder;
        }

        /// <summary>
        /// A POST even though it fetches a list, with IntlPart as its only property.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }

}
