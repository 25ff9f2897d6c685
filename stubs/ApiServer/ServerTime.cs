// Stand-in for the back end's server-time routes: naive time in the server zone.
using System;
using System.Globalization;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>The routes of this file.</summary>
    public static class ServerTimeApi
    {
        public static void Map(WebApplication app)
        {
            app.On("GET", "api/timestudy/server-time", () => new
            {
                ServerDate = Clock.Now,
                Result = new { status = 0, errors = Array.Empty<string>(), transactionKey = (string)null },
            });

            app.On("GET", "api/timestudy/server-time-string", () => new
            {
                ServerDateTime = Clock.Now.ToString("M/d/yyyy h:mm:ss tt", new CultureInfo("en-US")),
            });
        }
    }
}
