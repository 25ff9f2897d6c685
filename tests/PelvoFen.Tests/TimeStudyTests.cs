/*
 * Drives the tablet app through scripted command lines and checks both the resulting screen text
 * and what the back end stored. Each test joins commands such as tap, type, answer and select with
 * newlines, usually after the OpenList prefix, and runs them with Tablet.Run. It then asserts on
 * the whole transcript or on Tablet.Last of it. Stored results are read back through backEnd.Get
 * or POST list routes. The constructor resets the back end before every test, so changes made by
 * one test don't reach the next.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: browse, start from an A-card, open, complete,
    /// woodshop stages, indirect, repack, review, offline studies and the test-study button.
    /// </summary>
    [Collection("app")]
    public class TimeStudyTests
    {
        /// <summary>
        /// The shared back end. xUnit supplies it through the "app" collection, so every test class
        /// in that collection uses the same instance.
        /// </summary>
        readonly BackEnd backEnd;

        public TimeStudyTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // xUnit builds a new instance for each test, so this reset runs before every test. A
            // test that needs a particular clock resets again with a time.
            backEnd.Reset();
        }

        /// <summary>
        /// A POST on the back end, for reading lists that only have POST routes.
        /// </summary>
        static string Post(string path, string json = null) => BackEnd.Send("POST", path, json);

        /// <summary>
        /// Logs in, sets the device's work center on Home and opens a time-study list.
        /// </summary>
        static string OpenList(string user, string workCenter, string button = "NewTimeStudies") =>
            Tablet.Login(user) + $"pick Picker@0 \"{workCenter}\"\ntap {button}\n";

        /// <summary>
        /// The doubled braces produce literal JSON braces. For example, OpenStudies(10, 1) posts
        /// {"StatusId":1,"WorkcenterId":10}. When no status is given, StatusId defaults to 0.
        /// </summary>
        static string OpenStudies(int workCenterId, int statusId = 0) =>
            Post("api/timestudy/timestudies-by-status", $"{{\"StatusId\":{statusId},\"WorkcenterId\":{workCenterId}}}");

        [Fact]
        public void BrowseListsTodaysStudiesOfTheDevicesWorkCenter()
        {
            var screen = Tablet.Last(Tablet.Run(OpenList("Sam Carter", "Line 2")));

            Assert.Contains("(TimeStudyList)", screen);
            Assert.Contains("\"204\"", screen);
            Assert.DoesNotContain("\"201\"", screen);
            Assert.DoesNotContain("\"153\"", screen);
        }

        /// <summary>
        /// Runs once for each button, pairing the list it opens with the editor that study 201
        /// should land in.
        /// </summary>
        [Theory]
        [InlineData("HomeTimeStudies", "(EditTimeStudy)")]
        [InlineData("NewTimeStudies", "(EditTimeStudyNew)")]
        public void EachListOpensItsOwnEditor(string button, string editor)
        {
            var screen = Tablet.Last(Tablet.Run(OpenList("Sam Carter", "Line 1", button) + "tap 201\nanswer Edit"));

            Assert.Contains(editor, screen);
            Assert.Contains("Luis Garcia", screen);
        }

        [Fact]
        public void AddStartsAStudyOnTheACardFound()
        {
            var screen = Tablet.Last(Tablet.Run(OpenList("Sam Carter", "Line 1") +
                "tap Add\ntype ReceiverNo R240101\ntype PO PO-77120\ntype Part INT-4410\ntap Search"));

            Assert.Contains("(EditTimeStudyNew)", screen);
            Assert.Contains("\"R240101\"", screen);
            // The added study must now appear among work center 10's status-1 studies, carrying
            // the card's quantity of 400.
            var open = OpenStudies(10, 1);
            Assert.Contains("\"AcardNumber\":\"R240101\"", open);
            Assert.Contains("\"Quantity\":400", open);
        }

        [Fact]
        public void SearchNeedsEveryFieldAndOffersEachLineOfACardWithSeveral()
        {
            // The first Search runs with every field empty and its alert is dismissed. The filled
            // search then finds a card with two lines, and the second line (index 1) is submitted.
            var screen = Tablet.Run(OpenList("Sam Carter", "Line 1", "HomeTimeStudies") +
                "tap Add\ntap Search\nanswer Ok\ntype ReceiverNo R240103\ntype PO PO-77130\ntype Part INT-5520\ntap Search\n" +
                "select CollectionView 1\ntap Submit");

            // All three missing-field messages arrive together in one alert, in this order.
            Assert.Contains("Please enter a receiver number. Please enter a part. Please enter a PO Number.", screen);
            Assert.Contains("CollectionView 2 rows", screen);
            Assert.Contains("(EditTimeStudy)", Tablet.Last(screen));
            Assert.Contains("\"LineID\":5004", OpenStudies(10, 1));
        }

        [Fact]
        public void DuringABreakOnlyOverrideStartsAStudy()
        {
            // A new device takes the first work center (Assembly, break group B: break 09:30-09:45).
            backEnd.Reset("09:35");
            var screen = Tablet.Run(OpenList("Sam Carter", "Line 1") + "tap Add\nanswer OK\nprint\ntap Add\nanswer Override");

            Assert.Contains("Timestudies cannot be started during breaks and lunch.", screen);
            // The transcript echoes each command with "> ". This slices out the part between the
            // answer OK and the second tap Add, so it can check that dismissing the alert left the
            // list on screen.
            var afterOk = screen.Substring(screen.IndexOf("> answer OK", StringComparison.Ordinal));
            Assert.Contains("(TimeStudyList)", afterOk.Substring(0, afterOk.IndexOf("> tap Add", StringComparison.Ordinal)));
            Assert.Contains("(ACards)", Tablet.Last(screen));
        }

        [Fact]
        public void CompleteFromTheListKeepsTheDetailsAndWorksOutTheRate()
        {
            Tablet.Run(OpenList("Sam Carter", "Line 1") + "tap 201\nanswer \"Complete this time study?\"");

            // Reads the stored record back to check what completing it saved.
            var study = backEnd.Get("api/TimeStudy/timestudybyid?Id=201");
            Assert.Contains("\"StatusId\":2", study);
            Assert.Contains("\"SecondsOfWork\":10500", study);
            Assert.Contains("\"PkgQtyProd\":25", study);
            // The rate comes from the two saved values: 10500 seconds over 25 packages gives 420
            // seconds per package.
            Assert.Contains("\"SecondsPerPkg\":420", study);
            // The trailing comma keeps an id such as 80 or 100 from matching.
            Assert.Contains("\"Id\":8,", study);
            Assert.Contains("\"Id\":10,", study);
        }

        [Fact]
        public void WoodshopStageOpensTheGroupsStudy()
        {
            var screen = Tablet.Run(OpenList("Dana Reyes", "Wood Cutting") + "tap \"Wood Cutting\"\nanswer Yes");

            Assert.Contains("\"Woodshop Id: 1\"", screen);
            Assert.Contains("Edit As Wood Cutting?", screen);
            Assert.Contains("(EditTimeStudyNew)", Tablet.Last(screen));
            Assert.Contains("Ben Walker", Tablet.Last(screen));
        }

        [Fact]
        public void IndirectOptionOpensTodaysOneIndirectStudy()
        {
            var screen = Tablet.Last(Tablet.Run(OpenList("Sam Carter", "Line 1") + "tap Indirect\ntap Cleaning"));

            Assert.Contains("(EditTimeStudy)", screen);
            Assert.Contains("Sam Carter", screen);
            var today = Post("api/TimeStudy/timestudy-by-part-and-date", "{\"IntlPart\":\"INDIRECT\"}");
            // Splitting on the marker gives one more piece than it has matches, so 2 means exactly
            // one indirect study exists today.
            Assert.Equal(2, today.Split("\"AcardNumber\":\"INDIRECT\"").Length);
        }

        [Fact]
        public void RepackBeginsAStudyOnTheChosenCard()
        {
            var screen = Tablet.Run(Tablet.Login("Sam Carter") + "tap HomeRepack\nanswer Repack\ntype acardSearchBar R240106\nselect lstAcards 0\nanswer Yes");

            Assert.Contains("Begin working on Acard R240106?", screen);
            Assert.Contains("(EditTimeStudy)", Tablet.Last(screen));
            // The repack study is stored under work center 27 with the card's 20 packages.
            var open = OpenStudies(27, 1);
            Assert.Contains("\"AcardNumber\":\"R240106\"", open);
            Assert.Contains("\"Packages\":20", open);
        }

        [Fact]
        public void ReviewShowsEachStudyOfACardAndItsTimes()
        {
            // Three searches run in turn: one with no field filled, one for a receiver with no
            // studies, and one for R240101, whose first study is then selected.
            var screen = Tablet.Run(Tablet.Login("Sam Carter") +
                "tap ReviewAcardTimestudy\ntap Search\nanswer Ok\ntype ReceiverNo R999\ntap Search\nanswer Ok\n" +
                "type ReceiverNo R240101\ntap Search\nselect CollectionView 0");

            Assert.Contains("Please enter at least one search field", screen);
            Assert.Contains("No timestudy found for the provided search criteria", screen);
            var last = Tablet.Last(screen);
            Assert.Contains("CollectionView 2 rows, selected 0", last);
            Assert.Contains("\"Omar Haddad\"", last);
            Assert.Contains("\"Kevin Ortiz\"", last);
        }

        [Fact]
        public void TestButtonOpensTheFixedStudy()
        {
            var screen = Tablet.Last(Tablet.Run(Tablet.Login("Sam Carter") + "tap LocalButtonBusy"));

            Assert.Contains("(EditTimeStudyNew)", screen);
            Assert.Contains("\"855577\"", screen);
        }

        [Fact]
        public void OfflineStudiesAreListedPurgedDeletedAndContinued()
        {
            // A throwaway device folder is passed to Tablet.Run so the app reads offline studies
            // from it.
            var device = Directory.CreateTempSubdirectory("pelvofen-device").FullName;
            var files = Directory.CreateDirectory(Path.Combine(device, "data", "com.bravario.pelvofen", "files")).FullName;
            foreach (var id in new[] { 150, 153, 204 })
            {
                // Each offline file holds the back end's JSON for that study and is named
                // TimeStudy.{id}.11.txt.
                File.WriteAllText(Path.Combine(files, $"TimeStudy.{id}.11.txt"), backEnd.Get($"api/TimeStudy/timestudybyid?Id={id}"));
            }

            // Deletes the second offline row, then continues the first one, confirming each step
            // with Yes.
            var screen = Tablet.Run(OpenList("Sam Carter", "Line 2", "HomeTimeStudies") +
                "tap Delete@1\nanswer Yes\ntap Continue@0\nanswer Yes", device);

            Assert.Contains("Continue this offline time study?", screen);
            Assert.Contains("(EditTimeStudy)", Tablet.Last(screen));
            Assert.Contains("Omar Haddad", Tablet.Last(screen));
            // After the run only study 204's file is left, so the files for 150 and 153 were both
            // removed along the way.
            Assert.Equal(new[] { "TimeStudy.204.11.txt" }, Array.ConvertAll(Directory.GetFiles(files, "TimeStudy.*"), Path.GetFileName));
        }
    }
}
