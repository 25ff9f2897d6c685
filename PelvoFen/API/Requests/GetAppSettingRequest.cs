/*
 * Asks for one app setting by Name with POST to api/account/setting and reads the reply as an
 * AppSetting.
 */
using PelvoFen.Models;
using System;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetAppSettingRequest : ApiRequest<AppSetting>
    {
        public string Name { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/account/setting";
            return builder;
        }

        /// <summary>
        /// POST rather than GET, and this class sets no query, so Name is not added to the URL
        /// here.
        /// </summary>
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
