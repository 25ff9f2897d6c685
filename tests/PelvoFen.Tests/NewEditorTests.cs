/*
 * Exercises the new study editor end to end: timing a crew, adding and removing workers, moving a
 * worker to indirect work, saving, completing, cancelling, the scoreboard, several open studies,
 * saving the open set, and breaks. Each test resets the back end with its clock at 09:00, or
 * 09:59:30 for the break tests. It then opens a study through Open or a longer script and checks
 * the printed screens with After and Tablet.Last. Recorded time is read back through Study and
 * NewDetails; NewDetails keeps only rows started from 08:59 up to 10:00, so most seeded rows are
 * left out. The final tests post to the back end directly to pin how study time and rankings are
 * computed.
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
    /// The new editor (EditTimeStudyNew) from the start: timing the crew, adding crew,
    /// remove / indirect, save, complete, cancel, scoreboard, several studies, the saved set, break
    /// and lunch and re-adding recorded workers; then the rules they rest on.
    /// </summary>
    [Collection("app")]
    public class NewEditorTests
    {
        /// <summary>
        /// This is the fixture client; Study reads studies back through its Get.
        /// </summary>
        readonly BackEnd backEnd;

        public NewEditorTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // A 09:00 clock puts the rows the app creates inside the window that NewDetails reads.
            backEnd.Reset("09:00");
        }

        /// <summary>
        /// Logs in and opens a study of a work center's list in the new editor.
        /// </summary>
        static string Open(string workCenter = "Line 1", int id = 201) =>
            Tablet.Login("Sam Carter") + $"pick Picker@0 \"{workCenter}\"\ntap NewTimeStudies\ntap {id}\nanswer Edit\n";

        /// <summary>
        /// What the screen printed after a command, up to the next one.
        /// </summary>
        static string After(string screen, string command)
        {
            // Finds the echoed command line using ordinal matching. If the command is absent,
            // start is -1 and Substring throws, which fails the test.
            int start = screen.IndexOf("> " + command + "\n", StringComparison.Ordinal);
            // The search starts at start + 2 to skip this command's own "> ", so the next echoed
            // command marks the end. If there is no later command, the rest of the output is
            // taken.
            int end = screen.IndexOf("\n> ", start + 2, StringComparison.Ordinal);
            return screen.Substring(start, (end < 0 ? screen.Length : end) - start);
        }

        /// <summary>
        /// Parses the study's JSON from the back end and returns its root element.
        /// </summary>
        JsonElement Study(int id) => JsonDocument.Parse(backEnd.Get($"api/TimeStudy/timestudybyid?Id={id}")).RootElement;

        /// <summary>
        /// The study's detail rows recorded today after 08:59 (those the app made), as
        /// (employee, seconds, category).
        /// </summary>
        (int Employee, double Seconds, int? Category)[] NewDetails(int id) => Study(id).GetProperty("Details").EnumerateArray()
            .Where(d => d.GetProperty("StartTime").GetDateTime().TimeOfDay >= TimeSpan.FromMinutes(539) && d.GetProperty("StartTime").GetDateTime().Hour < 10)
            .Select(d => (d.GetProperty("EmployeeId").GetInt32(), (d.GetProperty("EndTime").GetDateTime() - d.GetProperty("StartTime").GetDateTime()).TotalSeconds,
                d.GetProperty("CategoryId").ValueKind == JsonValueKind.Null ? (int?)null : d.GetProperty("CategoryId").GetInt32()))
            .ToArray();

        static string Post(string path, string json) => BackEnd.Send("POST", path, json);

        [Fact]
        public void StartingTheCrewTicksAndAutosavesTheOpenRecord()
        {
            // StartStopButton starts the whole crew, and the 32-second wait lets the timer tick
            // and the open record autosave.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 32000");

            // Before the start, the row shows 02:55:00 already recorded, which is 10500 seconds.
            // About 30 seconds later, the last screen reads 02:55:3x.
            Assert.Contains("\"Luis Garcia\"  [tap]  \"02:55:00\"", screen);
            Assert.Contains("[Stop Timer]", Tablet.Last(screen));
            Assert.Contains("\"02:55:3", Tablet.Last(screen));
            // Exactly one new row must exist. It is for employee id 4 and lasts 28 to 32 seconds,
            // which allows for launch and timer tick delays.
            var saved = Assert.Single(NewDetails(201));
            Assert.Equal(4, saved.Employee);
            Assert.InRange(saved.Seconds, 28, 32);
        }

        [Fact]
        public void AddedCrewIsTimedAndCarriesToTheNextEmptyStudy()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"\ntap LocalButtonBusy\n" +
                "tap TimeStudyDetailAddEmployees\npick Picker \"Line 2\"\npick Picker All\ntap \"Ana Torres\"\ntap \"Omar Haddad\"\ntap Select\n" +
                "tap SSButton@0\nwait 1500\ntap StartStopButton\ntap SaveButton\nanswer OK\ntap CloseButton\n" +
                "tap TimeStudyDetailNewTimeStudy\ntype ReceiverNo R240101\ntype PO PO-77120\ntype Part INT-4410\ntap Search\nwait 1500");

            Assert.Contains("#AllEmployeesList 2 rows", After(screen, "pick Picker \"Line 2\""));
            Assert.Contains("[Stop Timer]", After(screen, "tap SSButton@0"));
            // Only employee id 5 gets a new row in study 855577.
            Assert.Equal(new[] { 5 }, NewDetails(855577).Select(d => d.Employee));
            // The last screen is the study opened by Search, and it must already contain both
            // added workers.
            var last = Tablet.Last(screen);
            Assert.Contains("\"R240101\"", last);
            Assert.Contains("\"Ana Torres\"", last);
            Assert.Contains("\"Omar Haddad\"", last);
        }

        [Fact]
        public void AWorkerMovesToIndirectAndIsRemovedThere()
        {
            // Tapping the running worker and then Cleaning moves them to indirect work. The later
            // tap and TimeStudyRemove then remove them there.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 1500\ntap \"Luis Garcia\"\ntap Cleaning\nwait 1500\n" +
                "print\ntap \"Luis Garcia\"\ntap TimeStudyRemove\nwait 500");

            var moved = After(screen, "print");
            Assert.Contains("\"INDIRECT\"", moved);
            Assert.Contains("\"Cleaning\"", moved);
            Assert.Contains("[Stop Timer]", moved);
            Assert.Contains("#EmployeeList 0 rows", Tablet.Last(screen));
            // Study 201 keeps exactly one new row, for employee id 4.
            Assert.Equal(4, Assert.Single(NewDetails(201)).Employee);
            // The indirect study is found by posting the INDIRECT part and taking the first
            // result's id.
            int indirect = JsonDocument.Parse(Post("api/TimeStudy/timestudy-by-part-and-date", "{\"IntlPart\":\"INDIRECT\"}")).RootElement[0].GetProperty("Id").GetInt32();
            var there = Assert.Single(NewDetails(indirect));
            // Its single new row is for the same employee, with category id 1.
            Assert.Equal((4, 1), (there.Employee, there.Category.Value));
        }

        [Fact]
        public void SaveSendsTheCrewsTimeAndShowsTheScoreboard()
        {
            // The crew is started, stopped, set to 30 packages and saved; OK answers the success
            // alert.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 1500\ntap StartStopButton\ntype Packages 30\ntap SaveButton\nanswer OK\nwait 500");

            Assert.Contains("Alert \"Success\": Time study saved.", screen);
            Assert.Contains("(ScoreBoard)", Tablet.Last(screen));
            var study = Study(201);
            Assert.Equal(30, study.GetProperty("Packages").GetDecimal());
            Assert.Equal(1, study.GetProperty("StatusId").GetInt32());
            // SecondsOfWork is the recorded 10500 seconds plus the new row's whole seconds. For a
            // row of about 1.5 seconds, that is 10500 + 1 = 10501.
            Assert.Equal(10500 + (int)Assert.Single(NewDetails(201)).Seconds, study.GetProperty("SecondsOfWork").GetInt32());
        }

        [Fact]
        public void CompleteRanksTheStudyAndClosesTheEditor()
        {
            // Completing asks for confirmation and then an OK. print captures the scoreboard
            // before CloseButton leaves it.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 1500\ntap StartStopButton\ntype Packages 100\n" +
                "tap CompleteButton\nanswer Yes\nanswer OK\nwait 500\nprint\ntap CloseButton\nwait 500");

            var board = After(screen, "print");
            Assert.Contains("MediaElement #FireworksPlayer", board);
            Assert.Contains("[0] Rank: \"1\"  Employee: \"Luis Garcia\"", board);
            Assert.Contains("(TimeStudyList)", Tablet.Last(screen));
            var study = Study(201);
            Assert.Equal(2, study.GetProperty("StatusId").GetInt32());
            // With 100 packages, seconds per package must equal SecondsOfWork / 100 to two
            // decimals; for example, 10501 gives 105.01.
            Assert.Equal(study.GetProperty("SecondsOfWork").GetInt32() / 100f, study.GetProperty("SecondsPerPkg").GetSingle(), 2);
        }

        [Fact]
        public void CancelAndBackStopTheTimers()
        {
            // The first pass cancels with Yes and prints the list. The second pass reopens the
            // study, starts the crew again and leaves with back.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 1500\ntap CancelButton\nanswer Yes\nwait 500\nprint\n" +
                "tap 201\nanswer Edit\ntap StartStopButton\nwait 1500\nback\nwait 1500\nprint");

            Assert.Contains("(TimeStudyList)", After(screen, "print"));
            Assert.Equal(1, Study(201).GetProperty("StatusId").GetInt32());
            // Each pass leaves one new row, two in all, while the status stays 1.
            Assert.Equal(2, NewDetails(201).Length);
            // Background timer names join either the worker or SaveTimePoint with the study id,
            // and both must show as paused after back.
            Assert.Contains("Luis Garcia-201 (paused)", Tablet.Last(screen));
            Assert.Contains("SaveTimePoint-201 (paused)", Tablet.Last(screen));
        }

        [Fact]
        public void ScoreboardOpensFromTheEditorAndCloses()
        {
            // The first tap goes to the third element labelled with the first character, and the
            // second tap, on the second character, opens the scoreboard.
            var screen = Tablet.Run(Open() + "tap \uf070@2\ntap \uf005\nprint\ntap CloseButton");

            var board = After(screen, "print");
            Assert.Contains("(ScoreBoard)", board);
            // Rank 1 lists two workers in a single entry.
            Assert.Contains("[0] Rank: \"1\"  Employee: \"Luis Garcia, Ana Torres\"", board);
            Assert.Contains("(EditTimeStudyNew)", Tablet.Last(screen));
        }

        [Fact]
        public void SeveralStudiesOpenAndSwitch()
        {
            // Suspend opens the study picker, choosing 201 adds it, and tapping 855577 switches
            // back.
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"\ntap LocalButtonBusy\n" +
                "tap TimeStudyDetailSuspedTimeStudy\ntap 201\nwait 1000\nprint\ntap 855577");

            Assert.Contains("(TimeStudyPicker)", screen);
            Assert.Contains("Label \"201\"", After(screen, "print"));
            var last = Tablet.Last(screen);
            Assert.Contains("CollectionView 2 rows", last);
            Assert.Contains("Label \"855577\"", last);
            // After the switch, both rows are still listed, but 201's label is no longer shown.
            Assert.DoesNotContain("Label \"201\"", last);
        }

        [Fact]
        public void TheOpenSetIsSavedAndRestored()
        {
            // A double tap on the new-study button saves the open set.
            var saved = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"\ntap LocalButtonBusy\n" +
                "tap TimeStudyDetailSuspedTimeStudy\ntap 201\nwait 1000\ndoubletap TimeStudyDetailNewTimeStudy");
            // This second run uses a fresh device directory, so the set can only be restored from
            // the back end.
            var restored = Tablet.Last(Tablet.Run(Tablet.Login("Sam Carter") + "tap NewTimeStudies\ntap Restore\nwait 2000"));

            Assert.Contains("Alert \"Success!\": Time studies saved for future use", saved);
            // The set is stored inside device-info as escaped JSON, with the ids in this order.
            Assert.Contains("\\\"LastTimeStudies\\\":[855577,201]", backEnd.Get("api/account/device-info?DeviceId=test-tablet"));
            Assert.Contains("CollectionView 2 rows", restored);
            Assert.Contains("\"855577\"", restored);
        }

        [Fact]
        public void ABreakMovesTheRunningCrewToTheBreakStudy()
        {
            // A clock of 09:59:30 puts the break about 30 seconds into the run.
            backEnd.Reset("09:59:30");
            // The first wait reaches the warning shown before the break, and the second wait
            // carries the run past 10:00.
            var screen = Tablet.Run(Open() + "tap StartStopButton\nwait 16000\nprint\nwait 16000");

            var warning = After(screen, "print");
            Assert.Contains("BreakLunchPopUp", warning);
            Assert.Contains("\"Morning break\"", warning);
            var last = Tablet.Last(screen);
            Assert.Contains("[Start Timer]", last);
            // A background timer keyed to the worker and study 101 must appear in the output.
            Assert.Contains("Background Timer: Luis Garcia-101: ", screen);
            // The only detail row with an id above 17 must end between 10:00:00 and 10:00:20.
            var stopped = Study(201).GetProperty("Details").EnumerateArray().Single(d => d.GetProperty("Id").GetInt32() > 17);
            Assert.InRange(stopped.GetProperty("EndTime").GetDateTime().TimeOfDay, new TimeSpan(10, 0, 0), new TimeSpan(10, 0, 20));
        }

        [Fact]
        public void AReaddedWorkerKeepsTheTimeRecorded()
        {
            // Removing the worker empties the list, and adding them back must bring back the
            // recorded 02:55:00 rather than zero.
            var screen = Tablet.Run(Open() + "tap \"Luis Garcia\"\ntap TimeStudyRemove\nprint\n" +
                "tap TimeStudyDetailAddEmployees\ntap \"Luis Garcia\"\ntap Select\nwait 500");

            Assert.Contains("#EmployeeList 0 rows", After(screen, "print"));
            Assert.Contains("\"Luis Garcia\"  [tap]  \"02:55:00\"", Tablet.Last(screen));
        }

        /// <summary>
        /// A detail row (Id 0 adds one) of 2026-01-05 from 09:00 to the given time.
        /// </summary>
        static string Detail(int id, int study, int employee, string end) =>
            $"{{\"TimestudyDetail\":[{{\"Id\":{id},\"TimeStudyId\":{study},\"EmployeeId\":{employee},\"StartTime\":\"2026-01-05T09:00:00\",\"EndTime\":\"2026-01-05T{end}:00\"}}]}}";

        [Fact]
        public void StudyTimeIsTheSumOfItsDetailRecords()
        {
            // Id 0 adds a 30-minute row to study 204, and the study's total becomes 3600 + 1800
            // seconds.
            var added = JsonDocument.Parse(Post("api/timestudy/update-detail", Detail(0, 204, 12, "09:30"))).RootElement;
            int id = added.GetProperty("TimestudyDetail")[0].GetProperty("Id").GetInt32();
            Assert.Equal(3600 + 1800, Study(204).GetProperty("SecondsOfWork").GetInt32());

            // Updating the same row to end at 09:10 replaces its 1800 seconds with 600, giving
            // 4200.
            Post("api/timestudy/update-detail", Detail(id, 204, 12, "09:10"));
            Assert.Equal(3600 + 600, Study(204).GetProperty("SecondsOfWork").GetInt32());
            // The endpoint recomputes seconds per package from the new total.
            Assert.Contains("\"SecondsPerPkg\":350", Post("api/timestudy/secondsperpkg", "{\"Id\":204}"));
        }

        [Fact]
        public void ScoreboardRanksCompletedStudiesByTheirRecordedSecondsPerPackage()
        {
            // This local function returns the incentive ranking for part INT-4410 as the order of
            // study ids.
            static int[] Ranking() => JsonDocument.Parse(Post("api/incentive", "{\"IntlPart\":\"INT-4410\"}")).RootElement.EnumerateArray()
                .Select(r => r.GetProperty("TimeStudyId").GetInt32()).ToArray();

            // Study 151 ranks first until a one-hour row (09:00 to 10:00, 3600 s) is added to it,
            // which drops it to last.
            Assert.Equal(new[] { 151, 150, 152 }, Ranking());
            Post("api/timestudy/add-detail", Detail(0, 151, 5, "10:00"));
            Assert.Equal(new[] { 150, 152, 151 }, Ranking());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OnlyRunningStudiesAreWarnedAndContinueWorksThroughTheBreak(bool running)
        {
            // This uses the same break clock as above; one case starts the crew and the other
            // leaves it idle.
            backEnd.Reset("09:59:30");
            var screen = Tablet.Run(Open() + (running ? "tap StartStopButton\n" : "") + "wait 16000\n" +
                (running ? "tap Continue\n" : "print\n") + "wait 16000");

            if (running)
            {
                Assert.Contains("BreakLunchPopUp", screen);
                Assert.Contains("[Stop Timer]", Tablet.Last(screen));
                // Continue closes the popup, and the crew keeps timing without moving to the study
                // 101 timer.
                Assert.Contains("TimeStudyPopup closed", Tablet.Last(screen));
                Assert.DoesNotContain("Luis Garcia-101", screen);
            }
            else
            {
                Assert.DoesNotContain("BreakLunchPopUp", screen);
                // An idle study gets no warning and no new rows.
                Assert.Empty(NewDetails(201));
            }
        }
    }
}
