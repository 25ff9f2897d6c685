/*
 * Describes a PUT, not a POST like the sibling requests, to the account device-info path. It
 * carries Id, DeviceId and a Data string and expects a DeviceInfo back.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.API.Requests
{
    public class UpdateDeviceInfoRequest : ApiRequest<DeviceInfo>
    {
        public int Id { get; set; }
        public string DeviceId { get; set; }
        public string Data { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder builder = base.GetUriBuilder();
            builder.Path = "api/account/device-info";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Put;
        }
    }
}
