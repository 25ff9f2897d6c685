/*
 * Builds the request address for a UDO update sent as PUT, pointing the shared settings builder at
 * the udo path.
 */
using PelvoFen.Helpers;
using System;
using System.Net.Http;

public class UpdateUDORequest: VelveRiaApiHelper.Models.Request.UpdateUDORequest
{
        protected override UriBuilder GetUriBuilder()
        {
            // UriBuilder is a reference type, so setting Path here changes the builder held by
            // Settings.
            UriBuilder uriBuilder = Settings.builder;
            HttpMethod requestMethod = this.GetHttpMethod();

            //Give Controller/Parent.Action values
            uriBuilder.Path = "api/SpecialAcard/udo";

            if (requestMethod == HttpMethod.Get)
                uriBuilder.Query = this.GetUriBuilderQueryString();

            return uriBuilder;
        }

        protected override HttpMethod GetHttpMethod() => HttpMethod.Put;
}
