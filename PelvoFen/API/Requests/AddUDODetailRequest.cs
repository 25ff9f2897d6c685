/*
 * Points the UDO-detail request from VelveRiaApiHelper at api/billing/udos/add, starting from the
 * builder held in Settings rather than one built from App.Host.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Helpers;
    using PelvoFen.Models;
    using VelveRiaApiHelper.Models.Request;
    using System;
    using System.Net.Http;

    public class AddUDODetailRequest : VelveRiaApiHelper.Models.Request.AddUDODetailRequest
    {

        protected override UriBuilder GetUriBuilder()
        {
            var ub = Settings.builder;

            ub.Path = "api/billing/udos/add";

            return ub;
        }
    }
}
