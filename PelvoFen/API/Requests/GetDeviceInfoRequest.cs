/*
 * Defines a GET to api/account/device-info that carries DeviceId, typed on DeviceInfo.
 * AddDeviceInfoRequest posts to this same path.
 */
using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using PelvoFen.Models;

namespace PelvoFen.API.Requests
{
    public class GetDeviceInfoRequest : ApiRequest<DeviceInfo>
    {
        public string DeviceId { get; set; }

        protected override System.UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = $"api/account/device-info";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
