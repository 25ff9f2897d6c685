/*
 * Points the drop-detail request from VelveRiaApiHelper at api/billing/drops/add.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Helpers;
    using PelvoFen.Models;
    using VelveRiaApiHelper.Models.Request;
    using System;
    using System.Net.Http;

    public class AddDropDetailRequest : VelveRiaApiHelper.Models.Request.AddDropDetailRequest
    {
        protected override UriBuilder GetUriBuilder()
        {
            // Starts from the builder held in Settings rather than one built from App.Host.
            var ub = Settings.builder;

            ub.Path = "api/billing/drops/add";

            return ub;
        }
    }
}
