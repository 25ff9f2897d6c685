/*
 * Runs scripted sessions on the tablet as the seeded supervisor, then reads the back end's JSON to
 * confirm what each screen action stored. Later tests post straight to the attendance endpoints to
 * check the rules the screens rely on. Helpers cut the printed screen into per-command steps, pick
 * one field out of a GET list, read the server's own date and wrap POST calls. Dates come from the
 * server, so day boundaries match the back end and not the test machine. The constructor resets
 * the shared back end before every test.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: attendance marks, home work centers, active flags, the
    /// attendance report and its fixes, time past clock-out, new workers and the Home alert tiles;
    /// then the back end's attendance rules they rest on.
    /// </summary>
    [Collection("app")]
    public class AttendanceTests
    {
        /// <summary>
        /// Built once. Each Tablet.Run below starts a new session with this login prefix, so every
        /// script continues from the page shown after login.
        /// </summary>
        static readonly string Sam = Tablet.Login("Sam Carter");
        readonly BackEnd backEnd;

        public AttendanceTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            backEnd.Reset();
        }

        [Fact]
        public void SwipeMarksTodaysStatusOnActiveEmployees()
        {
            var screen = Tablet.Run(Sam + "tap HomeActiveEmployees\npick Picker \"Line 1\"\ntap Absent@0\ntap \"No Status@1\"");

            Assert.Contains("Picker \"All\" of", Step(screen, "tap HomeActiveEmployees"));
            Assert.Contains("CollectionView 11 rows", Step(screen, "tap HomeActiveEmployees"));
            Assert.Contains("[1] \"Pat Morgan\"", screen);
            Assert.Equal(2, Field("api/timestudy/employeeinfo", "employeeName", "Luis Garcia", "atWork"));
            Assert.Equal(0, Field("api/timestudy/employeeinfo", "employeeName", "Pat Morgan", "atWork"));
        }

        [Fact]
        public void HomeWorkCenterChangesFromActiveEmployeesAndEmployeeMaintenance()
        {
            var screen = Tablet.Run(Sam + "tap HomeActiveEmployees\npick Picker \"Line 1\"\ntap \"Change WC@0\"\ntap Save\n" +
                "select WorkcenterCollection 6\ntap Save\nback\ntap HomeEmployeeMaintenance\ntap \"Ana Torres\"\n" +
                "answer \"Change Workcenter\"\nselect WorkcenterCollection 4\ntap Save");

            // Save stays disabled until a work center row is selected, and tapping it in that
            // state only prints the disabled notice.
            Assert.Contains("Button [Save] (disabled)", screen);
            Assert.Contains("! Button is disabled", screen);
            // In the seeded list, row 6 gives work center id 11 and row 4 gives id 12.
            Assert.Equal(11, Field("api/timestudy/employeeinfo", "employeeName", "Luis Garcia", "homeWorkcenterId"));
            Assert.Equal(12, Field("api/timestudy/employeeinfo", "employeeName", "Ana Torres", "homeWorkcenterId"));
        }

        [Fact]
        public void EmployeeMaintenanceDeactivatesAndReactivates()
        {
            var screen = Tablet.Run(Sam + "tap HomeEmployeeMaintenance\ntap \"Luis Garcia\"\nanswer \"Change Status\"\n" +
                "pick Picker Inactive\ntap \"Tom Becker\"\nanswer \"Change Status\"");

            // After deactivation the Inactive filter must list that employee, and the reactivated
            // one must read IsActive true, which Field turns into 1.
            Assert.Contains("\"Luis Garcia\"", Step(screen, "pick Picker Inactive"));
            Assert.Equal(0, Field("api/TimeStudy/attendanceinfo", "EmployeeName", "Luis Garcia", "IsActive"));
            Assert.Equal(1, Field("api/TimeStudy/attendanceinfo", "EmployeeName", "Tom Becker", "IsActive"));
        }

        [Fact]
        public void ReportListsNoClockInNoClockOutAndAbsentPerSupervisor()
        {
            var screen = Tablet.Run(Sam + "tap HomeAttendance\ntap \"No Clock-Out\"\ntap \"Marked Absent\"\npick SupervisorPicker All\ntap Close");

            // Each assertion checks the slice of a single command, so a row must appear on the
            // view reached by that exact command and not just somewhere in the session.
            Assert.Contains("[0] Employee: \"Kevin Ortiz\"  Absent:", Step(screen, "tap HomeAttendance"));
            Assert.Contains("[0] Employee: \"Kevin Ortiz\"  Auto Clock-Out Time:", Step(screen, "tap \"No Clock-Out\""));
            Assert.Contains("AbsentReportEmployeeGrid 0 rows", Step(screen, "tap \"Marked Absent\""));
            Assert.Contains("[0] Employee: \"Ivy Chen\"", Step(screen, "pick SupervisorPicker All"));
            Assert.Contains("(HomePage)", Step(screen, "tap Close"));
        }

        [Fact]
        public void MissingClockInIsEnteredAtThePickedTime()
        {
            var screen = Tablet.Run(Sam + "tap HomeAttendance\ntap \"Clock In@0\"\npick TimePicker 07:15\ntap Save\nanswer OK");

            Assert.Contains("Label \"Enter Clock-In\"", screen);
            Assert.Contains("Alert \"Success\": Transaction saved.", screen);
            Assert.Contains("NoClockInGrid 0 rows", Step(screen, "answer OK"));
            // The stored rounded time is one hour after the picked 07:15, and the newest
            // transaction carries type id 1.
            var last = LastTransaction("Kevin Ortiz");
            Assert.Equal(1, last.GetProperty("transactionTypeId").GetInt32());
            Assert.EndsWith("T08:15:00", last.GetProperty("roundedDateTime").GetString());
        }

        [Fact]
        public void AutomaticClockOutIsCorrected()
        {
            var screen = Tablet.Run(Sam + "tap HomeAttendance\ntap \"No Clock-Out\"\ntap \"Clock Out@0\"\npick TimePicker 16:30\ntap Save\nanswer OK");

            // The picker is prefilled at 09:15. The saved 16:30 is stored as 17:30 with review
            // status 2, the same one-hour gap as the T10:15 auto clock-out read in the back-end
            // test below.
            Assert.Contains("TimePicker #TimePicker 09:15", Step(screen, "tap \"Clock Out@0\""));
            Assert.Contains("NoClockOutGrid 0 rows", Step(screen, "answer OK"));
            var last = LastTransaction("Kevin Ortiz");
            Assert.EndsWith("T17:30:00", last.GetProperty("roundedDateTime").GetString());
            Assert.Equal(2, last.GetProperty("transactionReviewStatusId").GetInt32());
        }

        [Fact]
        public void NoClockInEmployeeIsMarkedAbsent()
        {
            var screen = Tablet.Run(Sam + "tap HomeAttendance\ntap Absent@0\nanswer Yes\nanswer OK\ntap \"Marked Absent\"");

            // Marking absent takes a Yes and then an OK. Afterwards the employee moves to the
            // Marked Absent list and AtWork reads 2.
            Assert.Contains("Action sheet \"Absent?\"", screen);
            Assert.Contains("Alert \"Success\": Marked absent.", screen);
            Assert.Contains("[0] Employee: \"Kevin Ortiz\"", Step(screen, "tap \"Marked Absent\""));
            Assert.Equal(2, Field("api/TimeStudy/attendanceinfo", "EmployeeName", "Kevin Ortiz", "AtWork"));
        }

        [Fact]
        public void CancelInTheReportChangesNothing()
        {
            // Both cancel paths run in one session: declining the Absent sheet and closing the
            // clock-in popup must leave the row listed and AtWork at 0.
            var screen = Tablet.Run(Sam + "tap HomeAttendance\ntap Absent@0\nanswer Cancel\ntap \"Clock In@0\"\ntap Cancel");

            Assert.Contains("AttendancePopup closed", Step(screen, "tap Cancel"));
            Assert.Contains("\"Kevin Ortiz\"", Step(screen, "tap Cancel"));
            Assert.Equal(0, Field("api/TimeStudy/attendanceinfo", "EmployeeName", "Kevin Ortiz", "AtWork"));
        }

        [Fact]
        public void TimePastClockOutIsReviewedFromTheHomeTile()
        {
            var screen = Tablet.Run(Sam + "tap \"Time Past Clock-Out\"\ntap Update@0\ntap \"14:00:00\"\npick TPLastTransactionTime 14:40\ntap Save");

            // Update@0 opens the first past-clock-out row. Setting its last transaction to 14:40
            // is stored on time study 153 as 15:40 and marked reviewed, after which yesterday's
            // review list is empty.
            Assert.Contains("[0] Employee: \"Omar Haddad\"", Step(screen, "tap \"Time Past Clock-Out\""));
            Assert.Contains("TransactionsPastClockOutGrid 0 rows", Step(screen, "tap Save"));
            var detail = JsonDocument.Parse(backEnd.Get("api/TimeStudy/timestudybyid?Id=153")).RootElement.GetProperty("Details")[0];
            Assert.EndsWith("T15:40:00", detail.GetProperty("EndTime").GetString());
            Assert.True(detail.GetProperty("Reviewed").GetBoolean());
            Assert.Equal("[]", Post("api/timestudy/review-by-date", new { date = Today().AddDays(-1) }));
        }

        [Fact]
        public void NewWorkerIsAddedFromTheCrewPickerAndADuplicateIsRefused()
        {
            // The first save repeats an existing name and is refused. OK keeps the form open, so
            // the second name pair is typed into the same entries.
            var screen = Tablet.Run(Sam + "pick Picker@0 \"Line 1\"\ntap NewTimeStudies\ntap \"Time Study@0\"\nanswer Edit\n" +
                "tap TimeStudyDetailAddEmployees\ntap \"Add Employee\"\ntype Entry@0 Luis\ntype Entry@1 Garcia\ntap Save\nanswer Ok\n" +
                "type Entry@0 Maria\ntype Entry@1 Lopez\ntap Save");

            Assert.Contains("Alert \"Error\": User Luis Garcia already exists", screen);
            // Step takes the last "tap Save", which is the successful one here.
            Assert.Contains("\"Maria Lopez\"", Step(screen, "tap Save"));
            Assert.Contains("(SelectTimeStudyEmployees)", Step(screen, "tap Save"));
            Assert.Contains("\"Maria Lopez\",\"firstName\":\"Maria\",\"lastName\":\"Lopez\",\"isActive\":true", backEnd.Get("api/account/users"));
        }

        [Fact]
        public void AlertTilesFollowTheServerAndOpenTheirReports()
        {
            // Two separate sessions wrap a direct back-end post. The first login sees both alert
            // tiles; a manual clock-in for employee 12 at 08:00 today then removes the No Clock-In
            // tile from the second login and leaves one row under No Clock-Out.
            var first = Tablet.Run(Sam + "tap \"No Clock-In\"");
            Post("api/clockin/manual-transaction", new { EmployeeId = 12, TransactionDate = Today().AddHours(8), TransactionTypeId = 1 });
            var second = Tablet.Run(Sam + "tap \"No Clock-Out\"");

            Assert.Contains("key=AttendanceNoClockInLabel", Step(first, "tap Login"));
            Assert.Contains("key=InvalidTransactionsLabel", Step(first, "tap Login"));
            Assert.Contains("NoClockInGrid 1 row", Step(first, "tap \"No Clock-In\""));
            Assert.DoesNotContain("key=AttendanceNoClockInLabel", Step(second, "tap Login"));
            Assert.Contains("NoClockOutGrid 1 row", Step(second, "tap \"No Clock-Out\""));
        }

        [Fact]
        public void NotClockedInIsEachActiveEmployeeInScopeWithNoClockInOrAbsenceThatDay()
        {
            var today = Today();
            // Adds a worker with no transactions and moves them to work center 12.
            Post("api/timestudy/upsert-user", new { Id = 0, username = "Nia Park", firstName = "Nia", lastName = "Park", IsActive = true });
            int nia = Field("api/timestudy/employeeinfo", "employeeName", "Nia Park", "employeeId");
            BackEnd.Http.PutAsync("api/account/set-workcenter", Json(new { employeeId = nia, workcenterId = 12 })).Result.EnsureSuccessStatusCode();

            // Over yesterday and today with supervisor 0, the new worker is listed once for each
            // day. Today alone splits by supervisor: 1 sees only the seeded employee and 2 only
            // the new worker.
            Assert.Equal(new[] { "Kevin Ortiz", "Nia Park", "Nia Park" }, NotClockedIn(today.AddDays(-1), today, 0));
            Assert.Equal(new[] { "Kevin Ortiz" }, NotClockedIn(today, today, 1));
            Assert.Equal(new[] { "Nia Park" }, NotClockedIn(today, today, 2));

            // Attendance status 2 for employee 12 and a clock-in for the new worker empty today's
            // list. The absence report still names employee 12, and the worker's atWork reads 1
            // after clock-in and 3 after clock-out.
            Post("api/account/attendance", new { date = today, employeeId = 12, attendanceStatusId = 2 });
            Post("api/timestudy/clockin", new { EmployeeId = nia });
            Assert.Empty(NotClockedIn(today, today, 0));
            Assert.Contains("Kevin Ortiz", Post("api/clockin/absent", new { date = today, endDate = today, supervisorId = 1 }));
            Assert.Equal(1, Field("api/timestudy/employeeinfo", "employeeName", "Nia Park", "atWork"));
            Post("api/timestudy/clockout", new { EmployeeId = nia });
            Assert.Equal(3, Field("api/timestudy/employeeinfo", "employeeName", "Nia Park", "atWork"));
        }

        [Fact]
        public void ForgottenShiftGetsAPendingAutoClockOutUntilItIsCorrected()
        {
            var today = Today();
            // Supervisor 0 over the last four days must find exactly two pending automatic
            // clock-outs. The one checked has a rounded time of 10:15 and a modified time of
            // 23:59:59.
            var range = new { Date = today.AddDays(-4), endDate = today, supervisorId = 0 };
            var rows = JsonDocument.Parse(Post("api/clockin/auto-clockouts", range)).RootElement.GetProperty("Data").EnumerateArray().ToList();
            var kevin = rows.Single(r => r.GetProperty("employeeName").GetString() == "Kevin Ortiz");

            Assert.Equal(new[] { "Chloe Nguyen", "Kevin Ortiz" }, rows.Select(r => r.GetProperty("employeeName").GetString()).OrderBy(n => n));
            Assert.EndsWith("T10:15:00", kevin.GetProperty("roundedDateTime").GetString());
            Assert.EndsWith("T23:59:59", kevin.GetProperty("modifiedDateTime").GetString());

            // Setting that transaction to 17:00 yesterday is enough to drop it from the pending
            // list.
            Post("api/clockin/update-transaction", new { taTransactionID = kevin.GetProperty("taTransactionID").GetInt32(), roundedDateTime = today.AddDays(-1).AddHours(17) });
            Assert.DoesNotContain("Kevin Ortiz", Post("api/clockin/auto-clockouts", range));
        }

        /// <summary>The screen printed after a command, up to the next command.</summary>
        static string Step(string screen, string command)
        {
            // Uses the last occurrence, so when a script repeats a command such as tap Save, the
            // slice belongs to the final one. The slice runs to the next line starting with "> ",
            // or to the end of the screen if the command came last.
            int start = screen.LastIndexOf("> " + command + "\n");
            // A missing step fails with the command's name instead of a Substring exception.
            Assert.True(start >= 0, "no step " + command);
            int end = screen.IndexOf("\n> ", start + 2);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }

        /// <summary>An int field of the row whose key field has that value, in a GET list.</summary>
        int Field(string path, string key, string value, string field)
        {
            // Single throws when no row, or more than one row, has the key value, so key values
            // must be unique in the list.
            var row = JsonDocument.Parse(backEnd.Get(path)).RootElement.EnumerateArray().Single(r => r.GetProperty(key).GetString() == value);
            // Only the exact name IsActive is read as a boolean and turned into 1 or 0; every
            // other field must be a JSON number.
            return field == "IsActive" ? (row.GetProperty(field).GetBoolean() ? 1 : 0) : row.GetProperty(field).GetInt32();
        }

        /// <summary>
        /// Asks the server for its date and drops the time, so test dates agree with the back end's
        /// idea of today.
        /// </summary>
        static DateTime Today() => DateTime.Parse(JsonDocument.Parse(BackEnd.Http.GetStringAsync("api/timestudy/server-time").Result).RootElement.GetProperty("ServerDate").GetString()).Date;

        static string[] NotClockedIn(DateTime from, DateTime to, int supervisorId)
        {
            var reply = JsonDocument.Parse(Post("api/clockin/not-clocked-in", new { Date = from, endDate = to, supervisorId }));
            // Returns one username per row, sorted, so a person missing on two days appears twice.
            return reply.RootElement.GetProperty("Data").EnumerateArray().Select(e => e.GetProperty("username").GetString()).OrderBy(n => n).ToArray();
        }

        static JsonElement LastTransaction(string username)
        {
            // Reads lastTransaction from the employee-status reply for that username, with id 0.
            return JsonDocument.Parse(Post("api/ClockIn/employee-status", new { id = 0, username })).RootElement.GetProperty("lastTransaction");
        }

        /// <summary>
        /// Body for the single PUT call above, which goes straight through BackEnd.Http rather than
        /// through Post.
        /// </summary>
        static StringContent Json(object body) => new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

        static string Post(string path, object body) => BackEnd.Send("POST", path, body);
    }
}
