/*
 * Fetches diagnostic records with GET from /api/Error/get-diagnostics, reading a list of
 * GetDiagnosticResponse.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PelvoFen.Api.Requests
{
    public class GetDiagnosticsRequest:ApiRequest<List<GetDiagnosticResponse>>
    {
        protected override UriBuilder GetUriBuilder()
        {
            // Starts from Settings.builder instead of the base builder, and sets no query.
            var builder = Settings.builder;

            builder.Path = "/api/Error/get-diagnostics";

            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }
}
