// Stand-in for the back end's attendance / time-clock routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A time-clock transaction: type 1 clock-in, 2 clock-out, 4 absent; origin 1 tablet, 2 manual, 3 auto.</summary>
    public class TaTransaction
    {
        public int taTransactionID;
        public int employeeId;
        public int transactionTypeId;
        public DateTime transactionDateTime;
        public DateTime roundedDateTime;
        public DateTime modifiedDateTime;
        public int? scheduleId;
        public int originId = 1;
        public string originNotes;
        public object vacationRequestId;
        public int transactionReviewStatusId;
    }

    /// <summary>An explicit daily status: 0 none, 1 present, 2 absent, 3 out.</summary>
    public class AttendanceMark
    {
        public int employeeId;
        public DateTime date;
        public int status;
    }

    public partial class Db
    {
        public List<TaTransaction> TaTransactions = new List<TaTransaction>();
        public List<AttendanceMark> AttendanceMarks = new List<AttendanceMark>();

        /// <summary>Sets the explicit status of an employee on a date.</summary>
        public void Mark(int employeeId, DateTime date, int status)
        {
            AttendanceMarks.RemoveAll(m => m.employeeId == employeeId && m.date == date.Date);
            AttendanceMarks.Add(new AttendanceMark { employeeId = employeeId, date = date.Date, status = status });
        }

        /// <summary>The explicit status, else the one implied by the day's last transaction.</summary>
        public int AtWork(int employeeId, DateTime date)
        {
            var mark = AttendanceMarks.FirstOrDefault(m => m.employeeId == employeeId && m.date == date.Date);
            if (mark != null)
            {
                return mark.status;
            }
            var last = TaTransactions.Where(t => t.employeeId == employeeId && t.roundedDateTime.Date == date.Date)
                .OrderBy(t => t.roundedDateTime).ThenBy(t => t.taTransactionID).LastOrDefault();
            switch (last?.transactionTypeId)
            {
                case 1: return 1;
                case 2: return 3;
                case 4: return 2;
                default: return 0;
            }
        }

        /// <summary>Has a detail on that date on a study that is not complete (break, lunch and indirect are not A-cards).</summary>
        public bool ActivelyOnAcard(int employeeId, DateTime date)
        {
            return Details.Any(d => d.EmployeeId == employeeId && d.StartTime.Date == date.Date
                && StudyById(d.TimeStudyId) is TimeStudy ts && ts.StatusId != 2 && !NotACard(ts.WorkcenterId));
        }

        /// <summary>Break, lunch and indirect work centers.</summary>
        public static bool NotACard(int workcenterId) => workcenterId == 42 || workcenterId == 46 || workcenterId == 47;

        /// <summary>The last clock-out of an employee on a date.</summary>
        public TaTransaction ClockOut(int employeeId, DateTime date)
        {
            return TaTransactions.Where(t => t.employeeId == employeeId && t.transactionTypeId == 2 && t.roundedDateTime.Date == date.Date)
                .OrderBy(t => t.roundedDateTime).LastOrDefault();
        }

        /// <summary>The first clock-in of an employee on a date.</summary>
        public TaTransaction ClockIn(int employeeId, DateTime date)
        {
            return TaTransactions.Where(t => t.employeeId == employeeId && t.transactionTypeId == 1 && t.roundedDateTime.Date == date.Date)
                .OrderBy(t => t.roundedDateTime).FirstOrDefault();
        }

        /// <summary>Adds a time-clock transaction.</summary>
        public TaTransaction AddTa(int employeeId, int type, DateTime time, int origin, string notes = null, int review = 0)
        {
            var t = new TaTransaction
            {
                taTransactionID = Api.NextId(TaTransactions, x => x.taTransactionID),
                employeeId = employeeId,
                transactionTypeId = type,
                transactionDateTime = time,
                roundedDateTime = time,
                modifiedDateTime = Clock.Now,
                originId = origin,
                originNotes = notes,
                transactionReviewStatusId = review,
            };
            TaTransactions.Add(t);
            return t;
        }

        /// <summary>
        /// Closes forgotten shifts of past days: a clock-in with no later clock-out that day gets an
        /// automatic clock-out (origin 3, review pending) at the end of the employee's last detail
        /// that day, or at the end of the day.
        /// </summary>
        public void AutoClose()
        {
            var open = TaTransactions.Where(t => t.transactionTypeId == 1 || t.transactionTypeId == 2)
                .GroupBy(t => new { t.employeeId, t.roundedDateTime.Date })
                .Where(g => g.Key.Date < Clock.Today)
                .Select(g => g.OrderBy(t => t.roundedDateTime).ThenBy(t => t.taTransactionID).Last())
                .Where(t => t.transactionTypeId == 1).ToList();
            foreach (var t in open)
            {
                var day = t.roundedDateTime.Date;
                var lastEnd = Details.Where(d => d.EmployeeId == t.employeeId && d.StartTime.Date == day).Select(d => d.EndTime).DefaultIfEmpty(day.AddDays(1).AddSeconds(-1)).Max();
                if (lastEnd < t.roundedDateTime)
                {
                    lastEnd = day.AddDays(1).AddSeconds(-1);
                }
                // Stamped at the end of that day, when the nightly close runs.
                AddTa(t.employeeId, 2, lastEnd, 3, "Automatic clock-out", 1).modifiedDateTime = day.AddDays(1).AddSeconds(-1);
            }
        }

        /// <summary>
        /// Employees in a supervisor's scope: supervisorId 0 = everyone; otherwise those whose
        /// supervisorId is that user or whose home work center's SupervisorGroup is that user's name.
        /// </summary>
        public IEnumerable<User> Scope(int supervisorId)
        {
            if (supervisorId == 0)
            {
                return Users;
            }
            var sup = UserById(supervisorId);
            return Users.Where(u => u.supervisorId == supervisorId
                || (sup != null && WorkCenterById(u.homeWorkcenterId) is WorkCenter wc && wc.SupervisorGroup == sup.username));
        }

        /// <summary>Each day from one date to another, inclusive.</summary>
        public static IEnumerable<DateTime> Days(DateTime from, DateTime to)
        {
            for (var d = from.Date; d <= to.Date && d <= from.Date.AddDays(366); d = d.AddDays(1))
            {
                yield return d;
            }
        }

        /// <summary>The auto-clockout / transaction reply row.</summary>
        public object TaJson(TaTransaction t)
        {
            return new
            {
                t.taTransactionID,
                t.employeeId,
                employeeName = UserById(t.employeeId)?.username,
                t.transactionDateTime,
                t.roundedDateTime,
                t.modifiedDateTime,
                localTransactionDateTime = t.roundedDateTime.AddHours(-1),
                t.scheduleId,
                t.originId,
                t.originNotes,
                t.transactionTypeId,
                t.vacationRequestId,
                t.transactionReviewStatusId,
            };
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class AttendanceApi
    {
        public class EmployeeReq { public int EmployeeId; }
        public class ManualReq { public int EmployeeId; public DateTime TransactionDate; public int TransactionTypeId; }
        public class UpdateTaReq
        {
            public int taTransactionID; public int employeeId; public string employeeName; public DateTime transactionDateTime; public DateTime roundedDateTime;
            public DateTime modifiedDateTime; public int? scheduleId; public int originId; public string originNotes; public int transactionTypeId;
            public object vacationRequestId; public int transactionReviewStatusId;
        }
        public class RangeReq { public DateTime Date; public DateTime endDate; public int supervisorId; }
        public class DateTextReq { public string Date; }
        public class AttendanceReq { public DateTime date; public int employeeId; public int attendanceStatusId; }
        public class StatusReq { public int id; public string username; }
        public class DateReq { public DateTime date; }
        public class ReviewReq { public int id; public DateTime startTime; public DateTime endTime; public DateTime clockout; public int timestudyId; public int employeeId; public string username; public string reviewNotes; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On<EmployeeReq>("POST", "api/timestudy/clockin", r =>
            {
                var u = Db.UserById(r.EmployeeId) ?? throw new ApiError("Employee not found");
                Db.AddTa(u.id, 1, Clock.Now, 1);
                Db.Mark(u.id, Clock.Today, 1);
                return Api.Status();
            });

            app.On<EmployeeReq>("POST", "api/timestudy/clockout", r =>
            {
                var u = Db.UserById(r.EmployeeId) ?? throw new ApiError("Employee not found");
                Db.AddTa(u.id, 2, Clock.Now, 1);
                Db.Mark(u.id, Clock.Today, 3);
                return Api.Status();
            });

            app.On<ManualReq>("POST", "api/clockin/manual-transaction", r =>
            {
                var u = Db.UserById(r.EmployeeId) ?? throw new ApiError("Employee not found");
                int status = r.TransactionTypeId switch { 1 => 1, 2 => 3, 4 => 2, _ => throw new ApiError($"Unknown transaction type {r.TransactionTypeId}") };
                Db.AddTa(u.id, r.TransactionTypeId, r.TransactionDate, 2, "Manual");
                Db.Mark(u.id, r.TransactionDate, status);
                return Api.Status();
            });

            app.On<UpdateTaReq>("POST", "api/clockin/update-transaction", r =>
            {
                var t = Db.TaTransactions.FirstOrDefault(x => x.taTransactionID == r.taTransactionID) ?? throw new ApiError("Transaction not found");
                t.roundedDateTime = r.roundedDateTime;
                t.scheduleId = r.scheduleId;
                t.originNotes = r.originNotes ?? t.originNotes;
                if (r.transactionTypeId != 0)
                {
                    t.transactionTypeId = r.transactionTypeId;
                }
                t.vacationRequestId = r.vacationRequestId;
                t.modifiedDateTime = Clock.Now;
                t.transactionReviewStatusId = 2;
                return true;
            });

            app.On<RangeReq>("POST", "api/clockin/not-clocked-in", r =>
            {
                Db.AutoClose();
                var rows = new List<object>();
                foreach (var d in Db.Days(r.Date, r.endDate))
                {
                    foreach (var u in Db.Scope(r.supervisorId).Where(u => u.isActive).OrderBy(u => u.username))
                    {
                        if (Db.ClockIn(u.id, d) == null && Db.AtWork(u.id, d) != 2)
                        {
                            rows.Add(Db.EmployeeJson(u, d));
                        }
                    }
                }
                return new { Data = rows };
            });

            app.On<RangeReq>("POST", "api/clockin/auto-clockouts", r =>
            {
                Db.AutoClose();
                var scope = Db.Scope(r.supervisorId).Select(u => u.id).ToHashSet();
                return new
                {
                    Data = Db.TaTransactions.Where(t => t.originId == 3 && t.transactionTypeId == 2 && t.transactionReviewStatusId == 1
                            && t.roundedDateTime.Date >= r.Date.Date && t.roundedDateTime.Date <= r.endDate.Date && scope.Contains(t.employeeId))
                        .OrderBy(t => t.roundedDateTime).Select(Db.TaJson).ToList()
                };
            });

            app.On<RangeReq>("POST", "api/clockin/absent", r =>
            {
                var rows = new List<object>();
                foreach (var d in Db.Days(r.Date, r.endDate))
                {
                    foreach (var u in Db.Scope(r.supervisorId).OrderBy(u => u.username))
                    {
                        if (Db.AtWork(u.id, d) == 2)
                        {
                            rows.Add(Db.EmployeeJson(u, d));
                        }
                    }
                }
                return new { Data = rows };
            });

            app.On<DateTextReq>("GET", "api/TimeStudy/attendanceinfo", r =>
            {
                Db.AutoClose();
                var date = string.IsNullOrWhiteSpace(r.Date) ? Clock.Today : Api.ParseDate(r.Date).Date;
                return Db.Users.OrderBy(u => u.username).Select(u => new
                {
                    EmployeeId = u.id,
                    EmployeeName = u.username,
                    HomeWorkCenterId = u.homeWorkcenterId,
                    IsActive = u.isActive,
                    AtWork = Db.AtWork(u.id, date),
                    ActivelyOnAcard = Db.ActivelyOnAcard(u.id, date),
                }).ToList();
            });

            app.On("GET", "api/timestudy/employeeinfo", () =>
            {
                Db.AutoClose();
                return Db.Users.Where(u => u.isActive).OrderBy(u => u.username).Select(u => new
                {
                    employeeId = u.id,
                    employeeName = u.username,
                    atWork = Db.AtWork(u.id, Clock.Today),
                    activelyOnAcard = Db.ActivelyOnAcard(u.id, Clock.Today),
                    homeWorkcenterId = u.homeWorkcenterId,
                }).ToList();
            });

            app.On<AttendanceReq>("POST", "api/account/attendance", r =>
            {
                var u = Db.UserById(r.employeeId) ?? throw new ApiError("Employee not found");
                if (r.attendanceStatusId < 0 || r.attendanceStatusId > 3)
                {
                    throw new ApiError($"Unknown attendance status {r.attendanceStatusId}");
                }
                Db.Mark(u.id, r.date == default ? Clock.Today : r.date, r.attendanceStatusId);
                return Api.Status();
            });

            app.On<StatusReq>("POST", "api/ClockIn/employee-status", r =>
            {
                var u = Db.UserById(r.id) ?? Db.Users.FirstOrDefault(x => Api.Same(x.username, r.username)) ?? throw new ApiError("Employee not found");
                int atWork = Db.AtWork(u.id, Clock.Today);
                return new
                {
                    employeeId = u.id,
                    u.username,
                    atWork,
                    clockedIn = atWork == 1,
                    clockedOut = atWork == 3,
                    activelyOnAcard = Db.ActivelyOnAcard(u.id, Clock.Today),
                    lastTransaction = Db.TaTransactions.Where(t => t.employeeId == u.id).OrderBy(t => t.roundedDateTime).Select(Db.TaJson).LastOrDefault(),
                };
            });

            // Details of that day that end after the employee's clock-out and are not reviewed.
            app.On<DateReq>("POST", "api/timestudy/review-by-date", r =>
            {
                Db.AutoClose();
                var day = (r.date == default ? Clock.Today.AddDays(-1) : r.date).Date;
                var rows = new List<object>();
                foreach (var d in Db.Details.Where(x => x.StartTime.Date == day && !x.Reviewed).OrderBy(x => x.StartTime))
                {
                    var outT = Db.ClockOut(d.EmployeeId, day);
                    if (outT != null && d.EndTime > outT.roundedDateTime)
                    {
                        rows.Add(new
                        {
                            id = d.Id,
                            startTime = d.StartTime,
                            endTime = d.EndTime,
                            clockout = outT.roundedDateTime,
                            timestudyId = d.TimeStudyId,
                            employeeId = d.EmployeeId,
                            username = Db.UserById(d.EmployeeId)?.username,
                            reviewNotes = d.ReviewNotes,
                            startTimeCST = d.StartTime.AddHours(-1),
                            endTimeCST = d.EndTime.AddHours(-1),
                            clockoutCST = outT.roundedDateTime.AddHours(-1),
                        });
                    }
                }
                return rows;
            });

            // The app edits the end and clock-out times as the plant's clock reads them (the *CST
            // fields) and sends them back in endTime and clockout: those two are plant time, one
            // hour behind the server's; startTime comes back unchanged in server time.
            app.On<ReviewReq>("POST", "api/timestudy/update-review", r =>
            {
                var d = Db.Details.FirstOrDefault(x => x.Id == r.id) ?? throw new ApiError("Time study detail not found");
                r.endTime = r.endTime.AddHours(1);
                r.clockout = r.clockout == default ? default : r.clockout.AddHours(1);
                if (r.endTime < r.startTime)
                {
                    throw new ApiError("End time is before start time");
                }
                var outT = Db.ClockOut(d.EmployeeId, d.StartTime.Date);
                d.StartTime = r.startTime;
                d.EndTime = r.endTime;
                d.ReviewNotes = r.reviewNotes;
                d.Reviewed = true;
                if (outT != null && r.clockout != default)
                {
                    outT.roundedDateTime = r.clockout;
                    outT.modifiedDateTime = Clock.Now;
                    outT.transactionReviewStatusId = 2;
                }
                Db.Recompute(Db.StudyById(d.TimeStudyId));
                return Api.Status();
            });
        }
    }
}
