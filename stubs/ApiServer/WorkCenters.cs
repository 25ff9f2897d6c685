// Stand-in for the back end's work-center and schedule routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A work center.</summary>
    public class WorkCenter
    {
        public int Id;
        public string Workcenter;
        public string SupervisorGroup;
        public string Grouping;
        public string BreakGroup;
    }

    /// <summary>A break or lunch window of a break group (times of day in the server zone, every day).</summary>
    public class Schedule
    {
        public int id;
        public string breakGroup;
        public string name;
        public TimeSpan startTime;
        public TimeSpan endTime;
        public int warningMinutes = 5;
        public string message;
        public bool continueAfterBreak = true;
    }

    public partial class Db
    {
        /// <summary>Work centers of the woodshop (App.WoodShopWorkCenters).</summary>
        public static readonly int[] WoodshopIds = { 28, 36, 37, 38, 39, 40, 41 };

        public List<WorkCenter> WorkCenters = new List<WorkCenter>();
        public List<Schedule> Schedules = new List<Schedule>();

        public WorkCenter WorkCenterById(int id) => WorkCenters.FirstOrDefault(w => w.Id == id);

        public WorkCenter WorkCenterByName(string name) => WorkCenters.FirstOrDefault(w => Api.Same(w.Workcenter, name));

        /// <summary>The schedule reply: lower-case strings and upper-case TimeSpans, plus CST (−1 h) texts.</summary>
        public static Dictionary<string, object> ScheduleJson(Schedule s)
        {
            var warning = s.startTime - TimeSpan.FromMinutes(s.warningMinutes);
            string Text(TimeSpan t) => t.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
            TimeSpan Cst(TimeSpan t) => t >= TimeSpan.FromHours(1) ? t - TimeSpan.FromHours(1) : t + TimeSpan.FromHours(23);
            return new Dictionary<string, object>
            {
                ["id"] = s.id,
                ["breakGroup"] = s.breakGroup,
                ["name"] = s.name,
                ["startTime"] = Text(s.startTime),
                ["endTime"] = Text(s.endTime),
                ["StartTime"] = Text(s.startTime),
                ["EndTime"] = Text(s.endTime),
                ["StartTimeWarning"] = Text(warning),
                ["StartTimeCST"] = Text(Cst(s.startTime)),
                ["EndTimeCST"] = Text(Cst(s.endTime)),
                ["StartTimeWarningCST"] = Text(Cst(warning)),
                ["message"] = s.message,
                ["continueAfterBreak"] = s.continueAfterBreak,
            };
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class WorkCentersApi
    {
        public class BreaksReq { public int workCenterId; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On("GET", "api/Workcenter", () => new { Workcenters = Db.WorkCenters.OrderBy(w => w.Workcenter).ToList() });

            // The schedules of the work center's break group; all of them for an unknown id (-1).
            app.On<BreaksReq>("GET", "api/Workcenter/breaks", r =>
            {
                var wc = Db.WorkCenterById(r.workCenterId);
                return Db.Schedules.Where(s => wc == null || s.breakGroup == wc.BreakGroup)
                    .OrderBy(s => s.startTime).Select(Db.ScheduleJson).ToList();
            });
        }
    }
}
