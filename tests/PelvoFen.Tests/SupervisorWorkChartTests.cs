/*
 * Drives the supervisor screens by scripting tablet runs. It covers entering and editing
 * supervisor time entries, the work chart, one employee's day and the off-time tile on Home, then
 * calls the back end directly to check the work-chart report and the entry update rules. Step cuts
 * out the screens printed for one command, so a check applies to that moment and not to the whole
 * run. ServerToday anchors every expected date to the back end's own date, and each test starts
 * from the seed because the constructor resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: supervisor time entries, the work chart, one
    /// employee's day, the off-time tile and the notification tap; then the rules they rest on.
    /// </summary>
    [Collection("app")]
    public class SupervisorWorkChartTests
    {
        /// <summary>
        /// The same fixture instance is shared by every class in the "app" collection.
        /// </summary>
        readonly BackEnd backEnd;

        public SupervisorWorkChartTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // The reset runs before every test, because xUnit makes a new instance for each one.
            backEnd.Reset();
        }

        [Fact]
        public void PlantSupervisorAddsAnEntryFromTheFlyout()
        {
            var screen = Tablet.Run(Tablet.Login("Pat Morgan") + "flyout\ngo \"Supervisor Entry\"\ntap Add\n" +
                "pick TimePicker@0 14:00\npick TimePicker@1 22:30\npick Picker Kitting\ntap Save\nanswer Ok");

            // The editor opened by Add starts with a supervisor count of 1, which is the value
            // stored below.
            Assert.Contains("Editor \"1\"", Step(screen, "tap Add"));
            Assert.Contains("Entry has been created successfully", screen);
            Assert.Contains("(HomePage)", Step(screen, "answer Ok"));
            var entry = Entries().Single(e => e.GetProperty("WorkcenterName").GetString() == "Kitting");
            Assert.Equal(1, entry.GetProperty("NumberOfSupervisors").GetInt32());
            // Both picked times are stored on the server's current date, so 14:00 is ServerToday
            // plus 14 hours and 22:30 is plus 22.5 hours.
            Assert.Equal(ServerToday().AddHours(14), entry.GetProperty("StartTime").GetDateTime());
            Assert.Equal(ServerToday().AddHours(22.5), entry.GetProperty("EndTime").GetDateTime());
        }

        [Fact]
        public void SupervisorEditsAnEntryAndTheServerUpdatesThatEntry()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "tap HomeSupervisorDashboard\nselect ListSupervisors 0\nanswer Edit\n" +
                "type Editor 3\npick TimePicker@0 06:30\npick Picker Kitting\ntap Save\nanswer Ok");

            // The editor opens with the selected entry's work center already picked, before it is
            // changed to Kitting.
            Assert.Contains("Picker title \"Select Workcenter\" \"Line 1\"", Step(screen, "answer Edit"));
            Assert.Contains("Entry has been updated successfully", screen);
            Assert.Contains("(SupervisorListPage)", Step(screen, "answer Ok"));
            var entries = Entries();
            // The count stays at 2, so the save changed entry 1 instead of adding a new entry.
            Assert.Equal(2, entries.Count);
            var line1 = entries.Single(e => e.GetProperty("Id").GetInt32() == 1);
            Assert.Equal(3, line1.GetProperty("NumberOfSupervisors").GetInt32());
            Assert.Equal(ServerToday().AddHours(6.5), line1.GetProperty("StartTime").GetDateTime());
            Assert.Equal("Kitting", line1.GetProperty("WorkcenterName").GetString());
        }

        [Fact]
        public void SupervisorSeesOwnCrewOnTheWorkChartAndSwitchesSupervisor()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "tap HomeWorkChartList\npick SupervisorPicker \"Dana Reyes\"");

            var own = Step(screen, "tap HomeWorkChartList");
            // The supervisor picker starts on the logged-in supervisor, out of the two supervisors
            // offered.
            Assert.Contains("\"Sam Carter\" of [Dana Reyes | Sam Carter]", own);
            Assert.Contains("\"Luis Garcia\"", own);
            Assert.Contains("\"190.00\"", own);
            // Chloe Nguyen belongs to Dana's crew, so she must not show on Sam's chart.
            Assert.DoesNotContain("Chloe Nguyen", own);
            var other = Step(screen, "pick SupervisorPicker \"Dana Reyes\"");
            Assert.Contains("\"Chloe Nguyen\"", other);
            Assert.DoesNotContain("Luis Garcia", other);
        }

        [Fact]
        public void PlantSupervisorDrillsIntoOneEmployeesDay()
        {
            var screen = Tablet.Run(Tablet.Login("Pat Morgan") + "tap HomeWorkChartList\npick SupervisorPicker \"Sam Carter\"\n" +
                "tap \"Luis Garcia\"\ntap Close");

            var day = Step(screen, "tap \"Luis Garcia\"");
            Assert.Contains("(WorkChartDetails)", day);
            Assert.Contains("Part No: \"INT-4410\"  PO: \"PO-77121\"  Receiver: \"R240102\"", day);
            // Off-time rows print "Off" for part, PO and receiver, with 1.0 for quantity and
            // packages.
            Assert.Contains("Part No: \"Off\"  PO: \"Off\"  Receiver: \"Off\"  Qty: \"1.0\"  Pck: \"1.0\"  Start Time: \"09:50:00\"", day);
            Assert.Contains("Label \"190\"", day);
            Assert.Contains("(WorkChartList)", Step(screen, "tap Close"));
        }

        [Fact]
        public void OffTimeTileAndTheNotificationTapOpenTheWorkChart()
        {
            // The tile is tapped from Home, back returns there, and notify simulates tapping the
            // notification.
            var screen = Tablet.Run(Tablet.Login("Dana Reyes") + "tap \"Chloe Nguyen\"\nback\nnotify");

            // The text for the login step holds the Home screen, where the tile marks Chloe Nguyen
            // as tappable.
            Assert.Contains("\"Chloe Nguyen\" [tap]", Step(screen, "tap Login"));
            Assert.Contains("(WorkChartList)", Step(screen, "tap \"Chloe Nguyen\""));
            Assert.Contains("(WorkChartList)", Step(screen, "notify"));
        }

        [Fact]
        public void OffTimeTileListsOnlyOverTheLimitAndOnlyTheSupervisorsCrew()
        {
            // Kevin (Sam's crew): clocked 07:00-08:00, one job 07:31-08:00, so 31 minutes off.
            // Rosa (Dana's crew): clocked 08:00-11:30, one job 08:30-11:30, so 30 minutes off.
            var today = ServerToday();
            // Transaction type 1 is Kevin's clock-in at 07:00 and type 2 his clock-out at 08:00.
            Send("POST", "api/clockin/manual-transaction", new { EmployeeId = 12, TransactionDate = today.AddHours(7), TransactionTypeId = 1 });
            Send("POST", "api/clockin/manual-transaction", new { EmployeeId = 12, TransactionDate = today.AddHours(8), TransactionTypeId = 2 });
            // 451 minutes after midnight is 07:31, so Kevin's job leaves 31 minutes of his clocked
            // hour off the job.
            Send("POST", "api/timestudy/add-detail", new
            {
                TimestudyDetail = new[]
                {
                    new { TimeStudyId = 204, EmployeeId = 12, StartTime = today.AddMinutes(451), EndTime = today.AddHours(8), WorkcenterId = 11 },
                    new { TimeStudyId = 203, EmployeeId = 9, StartTime = today.AddHours(8.5), EndTime = today.AddHours(11.5), WorkcenterId = 38 }
                }
            });

            // Each login runs as its own tablet session, with the back end keeping the rows added
            // above.
            var plant = Step(Tablet.Run(Tablet.Login("Pat Morgan") + "print"), "print");
            var sam = Step(Tablet.Run(Tablet.Login("Sam Carter") + "print"), "print");

            Assert.Contains("\"Kevin Ortiz\" [tap]", plant);
            Assert.Contains("\"Chloe Nguyen\" [tap]", plant);
            // Rosa's 30 minutes do not count, while Kevin's 31 do, so only time above 30 minutes
            // lists a worker.
            Assert.DoesNotContain("\"Rosa Diaz\" [tap]", plant);
            Assert.Contains("\"Kevin Ortiz\" [tap]", sam);
            // Sam sees only his own crew, while the plant supervisor sees Kevin and Chloe from
            // both crews.
            Assert.DoesNotContain("\"Chloe Nguyen\" [tap]", sam);
        }

        [Fact]
        public void SupervisorWhoseCrewHasNoRowsTodayReachesHomeWithNoOffTimeTile()
        {
            // Dana's crew (Ben, Chloe) worked yesterday only, as at the start of a shift.
            var yesterday = ServerToday().AddDays(-1);
            // Moving rows 14, 15 and 16 to yesterday leaves Dana's crew with no rows dated today.
            Send("POST", "api/timestudy/update-detail", new
            {
                TimestudyDetail = new[]
                {
                    new { Id = 14, TimeStudyId = 203, EmployeeId = 6, StartTime = yesterday.AddHours(7.5), EndTime = yesterday.AddHours(9.5), WorkcenterId = 36 },
                    new { Id = 15, TimeStudyId = 101, EmployeeId = 6, StartTime = yesterday.AddHours(9.5), EndTime = yesterday.AddHours(9.75), WorkcenterId = 47 },
                    new { Id = 16, TimeStudyId = 203, EmployeeId = 7, StartTime = yesterday.AddHours(9.75), EndTime = yesterday.AddHours(11), WorkcenterId = 37 }
                }
            });

            // The 2 s wait gives Home time to load the tile's data before print.
            var screen = Tablet.Run(Tablet.Login("Dana Reyes") + "wait 2000\nprint");

            Assert.DoesNotContain("FATAL", screen);
            var home = Step(screen, "print");
            Assert.Contains("(HomePage)", home);
            // No tappable name means the tile shows nobody when no crew rows exist for today.
            Assert.DoesNotContain("\" [tap]", home);
        }

        [Fact]
        public void WorkChartSplitsTheDayIntoMergedJobsAndGaps()
        {
            var today = ServerToday();

            // Luis, three days ago: clocked 07:58-16:00, one job 08:00-10:00.
            Assert.Equal(new[] { "off 120", "on 7200", "off 21600" }, Chart(today.AddDays(-3), "Luis Garcia"));
            // Omar, yesterday: clocked out at 15:00, before his last job ended, so no gap after it.
            Assert.Equal(new[] { "off 300", "on 9000", "off 9000", "on 9600" }, Chart(today.AddDays(-1), "Omar Haddad"));
            // Ana, today: jobs 08:00-10:00, 10:00-10:15 and 10:15-11:15 make one on-job stretch.
            Assert.Equal(new[] { "off 600", "on 11700" }, Chart(today, "Ana Torres").Take(2));
            // Every row for Ana Torres carries the same supervisor group, so Distinct leaves a
            // single value.
            var group = Json(Send("POST", "api/reports/get-workchart", new { Date = today })).EnumerateArray()
                .Where(r => r.GetProperty("EmployeeName").GetString() == "Ana Torres").Select(r => r.GetProperty("SupervisorGroup").GetString()).Distinct();
            Assert.Equal(new[] { "Sam Carter" }, group);
        }

        [Fact]
        public void UpdateWithoutIdMatchesWorkCenterAndDayElseCreates()
        {
            var yesterday = ServerToday().AddDays(-1);

            // Id 0 with a work center and day that match existing entry 2 updates that entry in
            // place.
            Send("PUT", "api/supervisor", new { Id = 0, NumberOfSupervisors = 4, StartTime = yesterday.AddHours(8), EndTime = yesterday.AddHours(16), WorkcenterName = "Woodshop" });
            Send("PUT", "api/supervisor", new { Id = 0, NumberOfSupervisors = 1, StartTime = yesterday.AddHours(9), EndTime = yesterday.AddHours(17), WorkcenterName = "Line 2" });

            var entries = Entries();
            Assert.Equal(3, entries.Count);
            var woodshop = entries.Single(e => e.GetProperty("Id").GetInt32() == 2);
            Assert.Equal(4, woodshop.GetProperty("NumberOfSupervisors").GetInt32());
            Assert.Equal(yesterday.AddHours(8), woodshop.GetProperty("StartTime").GetDateTime());
            Assert.Single(entries, e => e.GetProperty("WorkcenterName").GetString() == "Line 2");
            // The request sends id 99 in both the path and the query, and the server answers 400
            // instead of returning an entry.
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, BackEnd.Http.GetAsync("api/supervisor/99?Id=99").Result.StatusCode);
        }

        /// <summary>
        /// What the screen printed after one command, up to the next command.
        /// </summary>
        static string Step(string screen, string command)
        {
            // IndexOf finds the first run of the command, so a command repeated in one script
            // always yields its first output.
            int start = screen.IndexOf("> " + command + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, "no step " + command + " in:\n" + screen);
            // The next "\n> " marks where the following command's echo starts; when there is none,
            // the output is taken to the end.
            int end = screen.IndexOf("\n> ", start + 1, StringComparison.Ordinal);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }

        static string Send(string method, string path, object body) => BackEnd.Send(method, path, body);

        static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

        /// <summary>
        /// The date comes from the back end, whose clock Reset sets, so expected dates follow the
        /// server's day and not the test machine's.
        /// </summary>
        static DateTime ServerToday() => Json(BackEnd.Http.GetStringAsync("api/timestudy/server-time").Result).GetProperty("ServerDate").GetDateTime().Date;

        /// <summary>
        /// Entries are read from the reply's Response array.
        /// </summary>
        List<JsonElement> Entries() => Json(backEnd.Get("api/supervisor")).GetProperty("Response").EnumerateArray().ToList();

        /// <summary>
        /// Each row of the day's chart for the employee becomes "on" or "off" plus its seconds,
        /// keeping the report's order, e.g. "off 120".
        /// </summary>
        static string[] Chart(DateTime date, string employee) => Json(Send("POST", "api/reports/get-workchart", new { Date = date })).EnumerateArray()
            .Where(r => r.GetProperty("EmployeeName").GetString() == employee)
            .Select(r => (r.GetProperty("IsOnJob").GetBoolean() ? "on " : "off ") + r.GetProperty("TotalSeconds").GetInt32()).ToArray();
    }
}
