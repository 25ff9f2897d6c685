/*
 * Drives the old time-study editor end to end by scripting a tablet run with Tablet.Run, then
 * checks both the printed screens and what the back end stored. Each test starts from the back
 * end's seed because the constructor resets it, and some tests first shorten the autosave interval
 * or move the clock. Screen checks use the whole output for anything printed along the way, and
 * Tablet.Last for the state after the final command. Back-end checks read the study by id and look
 * only at detail rows added since the seed.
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
    /// The old editor (EditTimeStudy), from the start: timing workers, crew,
    /// employee options, save, complete, cancel, scoreboard, several studies, break and re-adding
    /// recorded workers; then the rules they rest on.
    /// </summary>
    [Collection("app")]
    public class OldEditorTests
    {
        /// <summary>
        /// The fixture is shared across the "app" collection, so every test class in it talks to
        /// the same back-end process.
        /// </summary>
        readonly BackEnd backEnd;

        /// <summary>
        /// xUnit builds a new instance for each test, so the Reset below runs before every test and
        /// no test sees another's rows or settings.
        /// </summary>
        public OldEditorTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            backEnd.Reset();
        }

        /// <summary>
        /// A null json sends no body; a string body goes out unchanged as application/json through
        /// BackEnd.Send.
        /// </summary>
        static string Post(string path, string json = null) => BackEnd.Send("POST", path, json);

        /// <summary>
        /// Detail rows are saved as often as the tests need (the seed saves every 30 s).
        /// </summary>
        static void AutosaveEverySecond() => Post("_standin/setting?name=TimeStudyTimePointSaveInterval&value=1");

        /// <summary>
        /// Logs in, sets the work center and opens a study of the old list in the old editor.
        /// </summary>
        static string Open(string study, string user = "Sam Carter", string workCenter = "Line 1") =>
            Tablet.Login(user) + $"pick Picker@0 \"{workCenter}\"\ntap HomeTimeStudies\ntap {study}\nanswer Edit\n";

        /// <summary>
        /// Reads the study as stored now, so each call sees rows written since the last one,
        /// including autosaves made while the app ran.
        /// </summary>
        JsonElement Study(int id) => JsonDocument.Parse(backEnd.Get($"api/TimeStudy/timestudybyid?Id={id}")).RootElement;

        /// <summary>
        /// The study's detail rows that the seed did not have (the seed's ids end at 17).
        /// </summary>
        List<JsonElement> NewDetails(int id) => Study(id).GetProperty("Details").EnumerateArray().Where(d => d.GetProperty("Id").GetInt32() > 17).ToList();

        /// <summary>
        /// The duration is fractional, e.g. a row from 06:00:00 to 06:20:00 gives 1200.
        /// </summary>
        static double Seconds(JsonElement d) => (d.GetProperty("EndTime").GetDateTime() - d.GetProperty("StartTime").GetDateTime()).TotalSeconds;

        [Fact]
        public void TimersTickAndTheRunningDetailIsAutosaved()
        {
            // Without the shorter interval, a 2.5 s run would end before any autosave and no row
            // would exist to check.
            AutosaveEverySecond();
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\nwait 2500\ntap SSButton");

            Assert.Contains("[Stop Timer]", screen);
            Assert.Contains("\"02:55:02\"", screen);
            Assert.Contains("[Start Timer]", Tablet.Last(screen));
            Assert.Contains("#SaveButton [Save] key=TimeStudyDetailSave\n", Tablet.Last(screen));
            // Assert.Single both requires exactly one new row and returns it, so repeated
            // autosaves during the run must have updated one row rather than adding more.
            var row = Assert.Single(NewDetails(201));
            Assert.Equal(4, row.GetProperty("EmployeeId").GetInt32());
            Assert.True(Seconds(row) >= 1);
        }

        [Fact]
        public void CrewPickedIsAddedAndCarriedToTheNextStudy()
        {
            // The + button opens the employee picker, Save stores Ana Torres in the crew, and the
            // search on the new study then shows which workers came along.
            var screen = Tablet.Run(Open("201") + "tap +\ntap Refresh\ntap \"Ana Torres\"\ntap Select\ntap SaveButton\nanswer OK\n" +
                "answer \"Stay on this time study?\"\ntap \"New Time Study\"\ntype ReceiverNo R240101\ntype PO PO-77120\ntype Part INT-4410\ntap Search");

            Assert.Contains("(SelectTimeStudyEmployees)", screen);
            Assert.Contains("Time study saved.", screen);
            var last = Tablet.Last(screen);
            Assert.Contains("\"R240101\"", last);
            Assert.Contains("\"Ana Torres\"", last);
            Assert.Contains("\"Luis Garcia\"", last);
            // The device id is the one Tablet.Run puts in the app's environment, so the crew is
            // also recorded against this tablet on the back end.
            Assert.Contains("Ana Torres", backEnd.Get("api/account/device-info?DeviceId=test-tablet"));
        }

        [Fact]
        public void EmployeeOptionsMoveAWorkerToIndirectAndRemoveHim()
        {
            // The first tap on Luis Garcia opens the actions, and Cleaning moves him while the
            // timer is still running; the second tap on him leads to Remove.
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\ntap \"Luis Garcia\"\ntap Cleaning\nprint\ntap \"Luis Garcia\"\ntap Remove");

            Assert.Contains("TimeStudyActions #TimeStudyActionsControl", screen);
            // The text runs from the print to the end of the output, so it also holds the screens
            // printed after Remove.
            var moved = screen.Substring(screen.LastIndexOf("> print", StringComparison.Ordinal));
            Assert.Contains("\"INDIRECT\"", moved);
            Assert.Contains("[Stop Timer]", moved);
            var last = Tablet.Last(screen);
            Assert.Contains("\"INDIRECT\"", last);
            // After Remove, the indirect entry stays on the last screen while the worker's name is
            // gone.
            Assert.DoesNotContain("Luis Garcia", last);
        }

        [Fact]
        public void SavingAWoodcutStudyConfirmsTheReportedInventoryThenShowsTheScoreboard()
        {
            // The Yes answers the inventory confirmation; declining it is not covered here.
            var screen = Tablet.Run(Open("203", "Dana Reyes", "Wood Cutting") +
                "tap StartStopButton\ntap StartStopButton\ntap SaveButton\nanswer OK\nanswer Yes\nanswer \"Leave this time study?\"");

            // The dialog text is printed with its line breaks as literal backslash-n, hence the
            // doubled backslashes in the expected string.
            Assert.Contains("You reported the following transactions\\n3 - 2x4x96 SPF\\n2 - 4x4x96 Post\\n1 - 2x4x96 SPF\\nIs this correct?", screen);
            Assert.Contains("ScoreboardControl #TSScoreboardControl", Tablet.Last(screen));
            var rows = NewDetails(203);
            // Sorting makes the check independent of the order in which the two workers' rows were
            // stored.
            Assert.Equal(new[] { 6, 7 }, rows.Select(d => d.GetProperty("EmployeeId").GetInt32()).OrderBy(x => x));
            Assert.All(rows, d => Assert.Equal(1, d.GetProperty("WSWoodCutStatusId").GetInt32()));
        }

        [Fact]
        public void CompletingRanksTheStudyAndFireworksWhenItBeatsTheBest()
        {
            // The typed package count feeds the per-package rate checked below.
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\ntap StartStopButton\ntype Package 100\ntap CompleteButton\nanswer Yes\nanswer OK");

            var last = Tablet.Last(screen);
            Assert.Contains("MediaElement #FireworksPlayer", last);
            Assert.Contains("[0] Rank: \"1\"  Employee: \"Luis Garcia\"", last);
            var study = Study(201);
            Assert.Equal(2, study.GetProperty("StatusId").GetInt32());
            Assert.Equal(100, study.GetProperty("Packages").GetDecimal());
            // With 100 packages, a rate of 105 to 106 seconds per package means the study's total
            // recorded work lies between 10500 and 10600 seconds.
            Assert.InRange(study.GetProperty("SecondsPerPkg").GetDouble(), 105, 106);
        }

        [Fact]
        public void CancelLeavesTheEditorWithoutSaving()
        {
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\ntap StartStopButton\ntap CancelButton\nanswer Yes");

            Assert.Contains("Are you sure?", screen);
            Assert.Contains("(TimeStudyList)", Tablet.Last(screen));
            // The interval stays at the seed's here, so the short run produced no autosave, and an
            // empty list shows that Cancel wrote nothing either.
            Assert.Empty(NewDetails(201));
        }

        [Fact]
        public void TheBackButtonStopsTheRunningStudyAndItsAutosave()
        {
            AutosaveEverySecond();
            // The 4 s wait after back gives a still-running autosave time to stretch the row.
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\nwait 1500\nback\nwait 4000");

            Assert.Contains("(TimeStudyList)", Tablet.Last(screen));
            var row = Assert.Single(NewDetails(201));
            // Had the timer kept running through the wait, the row would last about 5.5 s; under 3
            // s shows it stopped at back.
            Assert.True(Seconds(row) < 3);
        }

        [Fact]
        public void ScoreboardShowsTheOpenStudysRateBesideTheRankedOnes()
        {
            var screen = Tablet.Run(Open("201") + "tap Scoreboard\nprint\ntap CloseButton");

            // The text from the print onward covers the open scoreboard and the close that
            // follows.
            var board = screen.Substring(screen.LastIndexOf("> print", StringComparison.Ordinal));
            Assert.Contains("Label \"420.00\"", board);
            Assert.Contains("SfDataGrid #ScoreGrid 3 rows", board);
            Assert.DoesNotContain("FireworksPlayer", board);
            Assert.Contains("SfPopupLayout #TimeStudyPopup closed", Tablet.Last(screen));
            Assert.Contains("(EditTimeStudy)", Tablet.Last(screen));
        }

        [Fact]
        public void SuspendPicksAnotherStudyIntoASecondTab()
        {
            var created = JsonDocument.Parse(Post("api/timestudy/create",
                "{\"LineID\":5001,\"AcardHeaderId\":1001,\"CreatedBy\":\"Dana Reyes\",\"WorkcenterId\":10,\"Quantity\":400,\"Packages\":40}"));
            // The new study's id comes from the create reply, so the script can tap it in the
            // picker.
            int id = created.RootElement.GetProperty("TimeStudy").GetProperty("Id").GetInt32();

            var screen = Tablet.Run(Open("201") + $"tap StartStopButton\ntap \"Suspend Time Study\"\ntap {id}\nprint\ntap 201");

            Assert.Contains("(TimeStudyPicker)", screen);
            var picked = screen.Substring(screen.LastIndexOf("> print", StringComparison.Ordinal));
            Assert.Contains("CollectionView 2 rows", picked);
            // The quantity is matched without its closing quote, so any digits printed after 400
            // still pass.
            Assert.Contains("Entry #Quantity \"400", picked);
            var last = Tablet.Last(screen);
            Assert.Contains("Entry #Quantity \"250\"", last);
            // Returning to study 201 shows its own quantity, and its timer still running while it
            // was suspended.
            Assert.Contains("[Stop Timer]", last);
        }

        [Fact]
        public void BreakWarnsThenMovesTheCrewToTheBreakStudy()
        {
            // Group A's morning break is 10:00-10:15 with a 5 minute warning; the page checks every 15 s.
            backEnd.Reset("09:59:33");
            // A short interval lets the row on break study 101 be written within the wait.
            AutosaveEverySecond();
            // Starting at 09:59:33, a 33 s wait carries the clock to about 10:00:06, so the 15 s
            // check runs both inside the warning window and after the break starts.
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\nwait 33000");

            Assert.Contains("** Warning - About to stop timestudy **", screen);
            Assert.Contains("Label \"Morning break\"", screen);
            Assert.Contains("[Start Timer]", Tablet.Last(screen));
            var onBreak = Assert.Single(NewDetails(101));
            Assert.Equal(4, onBreak.GetProperty("EmployeeId").GetInt32());
            // The break row is expected to start no earlier than the 10:00 break start.
            Assert.True(onBreak.GetProperty("StartTime").GetDateTime().TimeOfDay >= TimeSpan.FromHours(10));
        }

        [Fact]
        public void WorkersRecordedOnAnIndirectStudyAreOfferedBack()
        {
            var indirect = JsonDocument.Parse(Post("api/TimeStudy/timestudy-by-part-and-date", "{\"IntlPart\":\"INDIRECT\"}")).RootElement[0];
            int id = indirect.GetProperty("Id").GetInt32();
            var day = indirect.GetProperty("Date").GetDateTime().Date;
            // The doubled braces in the interpolated string produce literal JSON braces; the row
            // is dated on the study's own day, so the study counts it as already recorded.
            Post("api/timestudy/add-detail", $"{{\"TimestudyDetail\":[{{\"TimeStudyId\":{id},\"EmployeeId\":5,\"StartTime\":\"{day:yyyy-MM-dd}T06:00:00\",\"EndTime\":\"{day:yyyy-MM-dd}T06:20:00\"}}]}}");

            // The Indirect work center opens this indirect study, and print captures the popup
            // offering the recorded workers.
            var screen = Tablet.Run(Open(id.ToString(), workCenter: "Indirect") + "print\ntap Add");

            var offered = screen.Substring(screen.LastIndexOf("> print", StringComparison.Ordinal));
            Assert.Contains("Employees already on this study", offered);
            Assert.Contains("Label \"Ana Torres\"", offered);
            var last = Tablet.Last(screen);
            Assert.Contains("SfPopupLayout #TimeStudyPopup closed", last);
            // The test expects employee 5's recorded row to come back as Ana Torres on the editor
            // after Add.
            Assert.Contains("Label \"Ana Torres\"", last);
        }

        [Fact]
        public void AutosaveKeepsOneRowPerRunAndSaveTotalsTheRows()
        {
            AutosaveEverySecond();
            // Two separate start-stop runs of 2.5 s and 1.5 s, each autosaved every second, then a
            // save that stays on the study.
            Tablet.Run(Open("201") + "tap StartStopButton\nwait 2500\ntap StartStopButton\ntap StartStopButton\nwait 1500\ntap StartStopButton\n" +
                "tap SaveButton\nanswer OK\nanswer \"Stay on this time study?\"");

            var study = Study(201);
            var rows = study.GetProperty("Details").EnumerateArray().ToList();
            // Two new rows means one row per run, not one per autosave tick.
            Assert.Equal(2, NewDetails(201).Count);
            // The study's total equals every row's duration summed and then truncated to whole
            // seconds.
            Assert.Equal((int)rows.Sum(Seconds), study.GetProperty("SecondsOfWork").GetInt32());
            // The added 3 seconds is less than the 4 s waited in the two runs, which leaves slack
            // for timing.
            Assert.True(study.GetProperty("SecondsOfWork").GetInt32() >= 10500 + 3);
        }

        [Fact]
        public void AnEditorOpenedForAnIndirectOptionClosesItsScoreboardAndSuspends()
        {
            // Cleaning is picked from the Indirect option, so the editor opens without going
            // through a study from the list.
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"\ntap HomeTimeStudies\ntap Indirect\ntap Cleaning\n" +
                "tap Scoreboard\ntap CloseButton\nprint\ntap \"Suspend Time Study\"");

            // Everything after the print shows that closing the scoreboard leaves the editor open
            // with its popup closed.
            var closed = screen.Substring(screen.LastIndexOf("> print", StringComparison.Ordinal));
            Assert.Contains("(EditTimeStudy)", closed);
            Assert.Contains("SfPopupLayout #TimeStudyPopup closed", closed);
            Assert.Contains("(TimeStudyPicker)", Tablet.Last(screen));
        }

        [Fact]
        public void ContinueInTheWarningKeepsTheCrewOnItsStudy()
        {
            backEnd.Reset("09:59:33");
            AutosaveEverySecond();
            // The 17 s wait reaches the warning. Continue dismisses it, and the further 16 s
            // carries the clock past the 10:00 break start.
            var screen = Tablet.Run(Open("201") + "tap StartStopButton\nwait 17000\ntap Continue\nwait 16000");

            Assert.Contains("** Warning - About to stop timestudy **", screen);
            var last = Tablet.Last(screen);
            Assert.Contains("SfPopupLayout #TimeStudyPopup closed", last);
            Assert.Contains("[Stop Timer]", last);
            // No row on break study 101 shows that Continue kept the crew off the break study even
            // after the break began.
            Assert.Empty(NewDetails(101));
        }
    }
}
