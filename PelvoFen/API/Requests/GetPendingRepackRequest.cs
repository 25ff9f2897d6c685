/*
 * Fetches pending repack Acards from api/SpecialAcard/Repack with ApiRequest's default verb,
 * reading a GetPendingAcardsByTypeResponse.
 */
using PelvoFen.Api.Responses;
using System;

namespace PelvoFen.Api.Requests
{
    public class GetPendingRepackRequest : ApiRequest<GetPendingAcardsByTypeResponse>
    {
        public string username { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();


            builder.Path = "api/SpecialAcard/Repack";

            return builder;
        }
    }
}
