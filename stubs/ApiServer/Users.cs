// Stand-in for the back end's users and supervisor-time routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>A user / employee row.</summary>
    public class User
    {
        public int id;
        public string username;
        public string firstName;
        public string lastName;
        public string password;
        public bool isActive = true;
        public int homeWorkcenterId;
        public int? employeeNumber;
        public int? supervisorId;
        public int? departmentId;
        public string badgeNumber;
        public string userId;
        public string awsUserId;
    }

    /// <summary>A supervisor time entry.</summary>
    public class SupervisorTime
    {
        public int Id;
        public int NumberOfSupervisors;
        public DateTime StartTime;
        public DateTime EndTime;
        public int WorkcenterId;
        public string CreatedBy;
        public DateTime CreatedDateTime;
        public string ModifiedBy;
        public DateTime ModifiedDateTime;
    }

    public partial class Db
    {
        public List<User> Users = new List<User>();
        public List<SupervisorTime> SupervisorTimes = new List<SupervisorTime>();

        /// <summary>The user with that id, or null.</summary>
        public User UserById(int id) => Users.FirstOrDefault(u => u.id == id);

        /// <summary>The Employee shape the app reads (AttendanceEmployees.Employee + ClockedIn/ClockedOut).</summary>
        public Dictionary<string, object> EmployeeJson(User u, DateTime? date = null)
        {
            int atWork = AtWork(u.id, Clock.Today);
            var e = new Dictionary<string, object>
            {
                ["id"] = u.id,
                ["username"] = u.username,
                ["firstName"] = u.firstName,
                ["lastName"] = u.lastName,
                ["isActive"] = u.isActive,
                ["homeWorkcenterId"] = u.homeWorkcenterId,
                ["employeeNumber"] = u.employeeNumber,
                ["supervisorId"] = u.supervisorId,
                ["departmentId"] = u.departmentId,
                ["badgeNumber"] = u.badgeNumber,
                ["userId"] = u.userId,
                ["awsUserId"] = u.awsUserId,
                ["ClockedIn"] = atWork == 1,
                ["ClockedOut"] = atWork == 3,
            };
            if (date != null)
            {
                e["date"] = date.Value;
            }
            return e;
        }

        /// <summary>The supervisor reply shape (GetSupervisorResponse).</summary>
        public object SupervisorJson(SupervisorTime s)
        {
            var wc = WorkCenterById(s.WorkcenterId);
            return new
            {
                s.Id,
                s.NumberOfSupervisors,
                TSStart = s.StartTime.TimeOfDay,
                TSEnd = s.EndTime.TimeOfDay,
                s.StartTime,
                s.EndTime,
                s.CreatedBy,
                Workcenter = wc,
                WorkcenterName = wc?.Workcenter,
                s.CreatedDateTime,
                s.ModifiedDateTime,
                s.ModifiedBy,
            };
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class UsersApi
    {
        public class LoginReq { public string Username; public string Password; }
        public class UpsertUserReq { public int Id; public string username; public string password; public string firstName; public string lastName; public bool IsActive = true; }
        public class UpdateEmployeeReq { public int Id; public string Username; public string Password; public bool IsActive; public int HomeWorkcenterId; public int? EmployeeNumber; }
        public class SetWorkcenterReq { public int employeeId; public int workcenterId; }
        public class IdReq { public int Id; }
        public class SupervisorReq { public int Id; public int NumberOfSupervisors; public DateTime StartTime; public DateTime EndTime; public string WorkCenter; public string WorkcenterName; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            foreach (var path in new[] { "api/account/login", "api/account/logindb" })
            {
                app.On<LoginReq>("POST", path, r =>
                {
                    var u = Db.Users.FirstOrDefault(x => Api.Same(x.username, r.Username));
                    if (u == null)
                    {
                        throw new ApiError("Unknown user");
                    }
                    return new { username = u.username, token = Guid.NewGuid().ToString("N") };
                });
            }

            app.On("GET", "api/account/users", () => new { Users = Db.Users.OrderBy(u => u.username).Select(u => Db.EmployeeJson(u)).ToList() });

            app.On<UpsertUserReq>("POST", "api/timestudy/upsert-user", r =>
            {
                if (string.IsNullOrWhiteSpace(r.username))
                {
                    throw new ApiError("A username is required");
                }
                User u;
                if (r.Id == 0)
                {
                    if (Db.Users.Any(x => Api.Same(x.username, r.username)))
                    {
                        throw new ApiError($"User {r.username} already exists");
                    }
                    u = new User { id = Api.NextId(Db.Users, x => x.id), userId = Guid.NewGuid().ToString() };
                    Db.Users.Add(u);
                }
                else
                {
                    u = Db.UserById(r.Id) ?? throw new ApiError("User not found");
                    if (Db.Users.Any(x => x.id != u.id && Api.Same(x.username, r.username)))
                    {
                        throw new ApiError($"User {r.username} already exists");
                    }
                }
                u.username = r.username.Trim();
                u.firstName = r.firstName ?? u.firstName;
                u.lastName = r.lastName ?? u.lastName;
                u.password = r.password ?? u.password;
                u.isActive = r.IsActive;
                return new { Id = u.id, u.username, u.password, IsActive = u.isActive };
            });

            app.On<UpdateEmployeeReq>("PUT", "api/users", r =>
            {
                var u = Db.UserById(r.Id) ?? throw new ApiError("User not found");
                if (!string.IsNullOrWhiteSpace(r.Username))
                {
                    u.username = r.Username.Trim();
                }
                if (r.Password != null)
                {
                    u.password = r.Password;
                }
                u.isActive = r.IsActive;
                u.homeWorkcenterId = r.HomeWorkcenterId;
                u.employeeNumber = r.EmployeeNumber;
                return Api.Status();
            });

            app.On<SetWorkcenterReq>("PUT", "api/account/set-workcenter", r =>
            {
                var u = Db.UserById(r.employeeId) ?? throw new ApiError("User not found");
                u.homeWorkcenterId = r.workcenterId;
                return Api.Status();
            });

            app.On("GET", "api/supervisor", () => new
            {
                Response = Db.SupervisorTimes.OrderByDescending(s => s.StartTime).Select(Db.SupervisorJson).ToList()
            });

            app.On<IdReq>("GET", "api/supervisor/{id}", r =>
            {
                var s = Db.SupervisorTimes.FirstOrDefault(x => x.Id == r.Id) ?? throw new ApiError("Supervisor entry not found");
                return Db.SupervisorJson(s);
            });

            app.On<SupervisorReq>("POST", "api/supervisor", r =>
            {
                var wc = Db.WorkCenterByName(r.WorkCenter ?? r.WorkcenterName) ?? throw new ApiError($"Work center {r.WorkCenter} not found");
                var s = new SupervisorTime
                {
                    Id = Api.NextId(Db.SupervisorTimes, x => x.Id),
                    CreatedBy = "tablet",
                    CreatedDateTime = Clock.Now,
                };
                Fill(s, r, wc);
                Db.SupervisorTimes.Add(s);
                return Db.SupervisorJson(s);
            });

            // An update without Id falls back to the entry of that work center on StartTime's date.
            app.On<SupervisorReq>("PUT", "api/supervisor", r =>
            {
                var wc = Db.WorkCenterByName(r.WorkcenterName ?? r.WorkCenter) ?? throw new ApiError($"Work center {r.WorkcenterName} not found");
                var s = Db.SupervisorTimes.FirstOrDefault(x => r.Id != 0 && x.Id == r.Id)
                    ?? Db.SupervisorTimes.FirstOrDefault(x => x.WorkcenterId == wc.Id && x.StartTime.Date == r.StartTime.Date);
                if (s == null)
                {
                    s = new SupervisorTime { Id = Api.NextId(Db.SupervisorTimes, x => x.Id), CreatedBy = "tablet", CreatedDateTime = Clock.Now };
                    Db.SupervisorTimes.Add(s);
                }
                Fill(s, r, wc);
                return "Success";
            });
        }

        static void Fill(SupervisorTime s, SupervisorReq r, WorkCenter wc)
        {
            s.NumberOfSupervisors = r.NumberOfSupervisors;
            s.StartTime = r.StartTime;
            s.EndTime = r.EndTime;
            s.WorkcenterId = wc.Id;
            s.ModifiedBy = "tablet";
            s.ModifiedDateTime = Clock.Now;
        }
    }
}
