// Stand-in for the back end's diagnostics routes: append-only.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A device diagnostic record.</summary>
    public class Diagnostic
    {
        public Guid deviceId;
        public string uniqueIdentifier;
        public DateTime dateTime;
        public int workcenterId;
    }

    public partial class Db
    {
        public List<Diagnostic> Diagnostics = new List<Diagnostic>();
    }

    /// <summary>The routes of this file.</summary>
    public static class DiagnosticsApi
    {
        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On<Diagnostic>("POST", "api/Error/Add-Diagnostic", r =>
            {
                r.dateTime = r.dateTime == default ? Clock.Now : r.dateTime;
                Db.Diagnostics.Add(r);
                return r;
            });

            app.On("GET", "api/Error/get-diagnostics", () => Db.Diagnostics.OrderByDescending(d => d.dateTime)
                .Select(d => new { d.deviceId, d.uniqueIdentifier, d.dateTime, d.workcenterId, status = 0, errors = Array.Empty<string>() }).ToList());
        }
    }
}
