// Stand-in for the back end's break records. Runtime breaks come from the
// schedules and the seeded break/lunch studies; these two routes only keep break records.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A recorded break of a work center.</summary>
    public class BreakRecord
    {
        public int Id;
        public int workcenterId;
        public DateTime date;
        public DateTime startTime;
        public DateTime endTime;
    }

    public partial class Db
    {
        public List<BreakRecord> Breaks = new List<BreakRecord>();
    }

    /// <summary>The routes of this file.</summary>
    public static class BreaksApi
    {
        public class DateReq { public DateTime Date; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On<BreakRecord>("POST", "api/Breaks", r =>
            {
                r.Id = Api.NextId(Db.Breaks, x => x.Id);
                r.date = r.date == default ? r.startTime.Date : r.date.Date;
                Db.Breaks.Add(r);
                return r;
            });

            // LunchRecord rows; the message and continue flag come from the matching schedule.
            app.On<DateReq>("GET", "api/Breaks/get-by-date", r =>
            {
                var day = r.Date == default ? Clock.Today : r.Date.Date;
                return Db.Breaks.Where(b => b.date == day).OrderBy(b => b.startTime).Select(b =>
                {
                    var wc = Db.WorkCenterById(b.workcenterId);
                    var s = Db.Schedules.FirstOrDefault(x => wc != null && x.breakGroup == wc.BreakGroup && x.startTime == b.startTime.TimeOfDay);
                    return new { id = b.Id, date = b.date, b.workcenterId, startDate = b.startTime, endDate = b.endTime, Message = s?.message, ContinueAfterBreak = s?.continueAfterBreak ?? true };
                }).ToList();
            });
        }
    }
}
