// Stand-in for the back end's scoreboard, seconds-per-package, work-chart and employee-report
// routes, all computed from the stored studies, details and clock records.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A work-chart row (WorkChartRecord).</summary>
    public class ChartRow
    {
        public int EmployeeId;
        public string EmployeeName;
        public string SupervisorGroup;
        public DateTime StartTime;
        public DateTime EndTime;
        public bool IsOnJob;
        public int TotalSeconds;
    }

    public partial class Db
    {
        /// <summary>
        /// Work-chart rows of one employee on a date: merged detail spans (on job) and the gaps
        /// clock-in → first span, between spans, last span → min(now, clock-out) (off job).
        /// </summary>
        public List<ChartRow> WorkChart(User u, DateTime date)
        {
            var spans = Details.Where(d => d.EmployeeId == u.id && d.StartTime.Date == date.Date).OrderBy(d => d.StartTime)
                .Select(d => (Start: d.StartTime, End: d.EndTime < d.StartTime ? d.StartTime : d.EndTime)).ToList();
            var merged = new List<(DateTime Start, DateTime End)>();
            foreach (var s in spans)
            {
                if (merged.Count > 0 && s.Start <= merged[^1].End)
                {
                    merged[^1] = (merged[^1].Start, s.End > merged[^1].End ? s.End : merged[^1].End);
                }
                else
                {
                    merged.Add(s);
                }
            }
            var rows = new List<ChartRow>();
            if (merged.Count == 0)
            {
                return rows;
            }
            string group = WorkCenterById(u.homeWorkcenterId)?.SupervisorGroup ?? "";
            void Add(DateTime start, DateTime end, bool onJob)
            {
                if (end > start)
                {
                    rows.Add(new ChartRow { EmployeeId = u.id, EmployeeName = u.username, SupervisorGroup = group, StartTime = start, EndTime = end, IsOnJob = onJob, TotalSeconds = (int)(end - start).TotalSeconds });
                }
            }
            var clockIn = ClockIn(u.id, date);
            if (clockIn != null)
            {
                Add(clockIn.roundedDateTime, merged[0].Start, false);
            }
            for (int i = 0; i < merged.Count; i++)
            {
                Add(merged[i].Start, merged[i].End, true);
                if (i + 1 < merged.Count)
                {
                    Add(merged[i].End, merged[i + 1].Start, false);
                }
            }
            var clockOut = ClockOut(u.id, date);
            var last = merged[^1].End;
            if (clockOut != null && clockOut.roundedDateTime > last)
            {
                Add(last, clockOut.roundedDateTime < Clock.Now ? clockOut.roundedDateTime : Clock.Now, false);
            }
            else if (clockOut == null && date.Date == Clock.Today && AtWork(u.id, date) == 1)
            {
                Add(last, Clock.Now, false);
            }
            return rows;
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class ReportsApi
    {
        public class ScoreReq { public string IntlPart; public DateTime Date; }
        public class IdReq { public int Id; }
        public class DateReq { public DateTime Date; public DateTime RequestDate; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            // Completed studies of the part up to Date, fastest first (at most 10).
            app.On<ScoreReq>("POST", "api/incentive", r =>
            {
                var day = (r.Date == default ? Clock.Today : r.Date).Date;
                var rows = Db.TimeStudies.Where(t => t.StatusId == 2 && t.Packages > 0 && Api.Same(t.IntlPart, r.IntlPart) && t.Date.Date <= day)
                    .Select(t => new
                    {
                        Worker = string.Join(", ", Db.Details.Where(d => d.TimeStudyId == t.Id).Select(d => Db.UserById(d.EmployeeId)?.username).Where(n => n != null).Distinct()),
                        t.Date, t.Packages, SecondsPerPkg = Db.SecondsPerPkg(t), t.Id,
                    })
                    .OrderBy(x => x.SecondsPerPkg).ThenBy(x => x.Date).Take(10).ToList();
                float average = rows.Count == 0 ? 0 : rows.Average(x => x.SecondsPerPkg);
                return rows.Select((x, i) => new { Rank = i + 1, x.Worker, x.Date, x.Packages, x.SecondsPerPkg, AverageSecondsPerPkg = average, TimeStudyId = x.Id }).ToList();
            });

            app.On<IdReq>("POST", "api/timestudy/secondsperpkg", r =>
            {
                var ts = Db.StudyById(r.Id) ?? throw new ApiError($"Time study {r.Id} not found");
                return new { SecondsPerPkg = Db.SecondsPerPkg(ts) };
            });

            app.On<DateReq>("POST", "api/reports/get-workchart", r =>
            {
                var day = (r.Date == default ? Clock.Today : r.Date).Date;
                return Db.Users.OrderBy(u => u.username).SelectMany(u => Db.WorkChart(u, day)).ToList();
            });

            // The employee's detail rows today, joined to their study.
            app.On<IdReq>("POST", "api/TimeStudy/get-by-employee", r => Db.Details.Where(d => d.EmployeeId == r.Id && d.StartTime.Date == Clock.Today)
                .OrderBy(d => d.StartTime).Select(d =>
                {
                    var t = Db.StudyById(d.TimeStudyId);
                    return new
                    {
                        id = d.TimeStudyId, intlPart = t?.IntlPart, poNumber = t?.PONum, receiver = t?.AcardNumber,
                        startTime = (DateTime?)d.StartTime, endTime = (DateTime?)d.EndTime, quantity = t?.Quantity ?? 0, packages = t?.Packages ?? 0,
                        workcenterId = t?.WorkcenterId,
                    };
                }).ToList());

            // Per employee with time that day: on/off seconds and the work centers worked.
            app.On<DateReq>("POST", "api/Reports/get-time-chart", r =>
            {
                var day = (r.RequestDate == default ? (r.Date == default ? Clock.Today : r.Date) : r.RequestDate).Date;
                return Db.Users.OrderBy(u => u.username).Select(u => (u, rows: Db.WorkChart(u, day))).Where(x => x.rows.Count > 0).Select(x =>
                {
                    var wcs = Db.Details.Where(d => d.EmployeeId == x.u.id && d.StartTime.Date == day).Select(d => d.WorkcenterId).Distinct()
                        .Select(Db.WorkCenterById).Where(w => w != null).ToList();
                    return new
                    {
                        EmployeeId = x.u.id, Username = x.u.username, wc = wcs,
                        OnJobSeconds = x.rows.Where(c => c.IsOnJob).Sum(c => c.TotalSeconds),
                        OffJobSeconds = x.rows.Where(c => !c.IsOnJob).Sum(c => c.TotalSeconds),
                    };
                }).ToList();
            });
        }
    }
}
