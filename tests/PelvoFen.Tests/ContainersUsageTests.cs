/*
 * Each UI test builds a script of console commands, usually a login followed by the OpenStudy
 * steps, and runs it with Tablet.Run, which returns all the screen text printed. Most tests cut
 * that text at the last echoed "> command" line, so their asserts see only what followed that
 * step. The stored result is then read back through backEnd.Get or Send and parsed with
 * System.Text.Json.Nodes. Server-only tests skip the tablet and call the endpoints through Send.
 * Every test starts from the seeded data because the constructor resets the back end.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: the study's container, containers and their bills of materials,
    /// recipes, woodshop take/return, drops and UDOs; then the server rules they rest on (BOM
    /// quantities per build quantity, take/return balances, containers, UDO shipments, special
    /// A-card time records).
    /// </summary>
    [Collection("app")]
    public class ContainersUsageTests
    {
        /// <summary>
        /// Button texts that tap commands name, joined with an @ suffix in the scripts below; they
        /// are kept as constants so the scripts can interpolate them.
        /// </summary>
        const string Add = "\uF055";
        const string Delete = "\uF056";

        readonly BackEnd backEnd;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this constructor runs before
        /// every test. The Collection attribute keeps these tests from running in parallel with
        /// others in the "app" collection that share this back end.
        /// </summary>
        public ContainersUsageTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // The reset brings back the seeded data before each test, so ids a test creates, such
            // as 3250, come out the same in every test, and one test's edits never reach another.
            backEnd.Reset();
        }

        /// <summary>Dana opens the woodshop study 203 as Wood Cutting in the new editor.</summary>
        static string OpenStudy() => Tablet.Login("Dana Reyes") + "pick Picker@0 Woodshop\ntap NewTimeStudies\ntap \"Wood Cutting\"\nanswer Yes\n";

        /// <summary>
        /// Sends the body through BackEnd.Send using the verb name from HttpMethod.Method (for
        /// example "PUT"), then parses the reply text as JSON.
        /// </summary>
        static JsonNode Send(HttpMethod method, string path, object body) => JsonNode.Parse(BackEnd.Send(method.Method, path, body));

        /// <summary>
        /// Scans the "containers" array of a containers reply for the entry whose id matches, or
        /// returns null when no entry has that id.
        /// </summary>
        static JsonNode Container(string containers, int id)
        {
            foreach (var c in JsonNode.Parse(containers)["containers"].AsArray())
            {
                if ((int)c["id"] == id)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Returns the endOH value of the on-hand row with that material id. A missing id gives -1,
        /// which fails any assert that expects a real count.
        /// </summary>
        static decimal OnHand(string onHand, int id)
        {
            foreach (var m in JsonNode.Parse(onHand).AsArray())
            {
                if ((int)m["id"] == id)
                    return (decimal)m["endOH"];
            }
            return -1;
        }

        [Fact]
        public void SearchAndSelectAContainerPutsItOnTheStudy()
        {
            // Typing "Small" filters the search list, and tapping the first Select returns to the
            // study editor with that container's description.
            var screen = Tablet.Run(OpenStudy() + "tap TimeStudyDetailEditContainer\ntype SearchBar Small\ntap Select@0");

            // LastIndexOf finds the echoed command, so only the lines printed after the last
            // select are checked. If the command was never echoed, it returns -1 and Substring
            // throws.
            var after = screen.Substring(screen.LastIndexOf("> tap Select@0"));
            Assert.Contains("SearchBar \"Small\"", screen);
            Assert.Contains("(EditTimeStudyNew)", after);
            Assert.Contains("Label \"Small crate 24x20x18\"", after);
        }

        [Fact]
        public void CancelKeepsTheContainerAndZeroQuantityIsRefused()
        {
            // The container quantity is set to 0. Selecting then raises the quantity error, and
            // Edit raises the alert that asks for a quantity first. Cancel must leave the study's
            // container unchanged and must not crash the app.
            var screen = Tablet.Run(OpenStudy() + "tap TimeStudyDetailEditContainer\ntype Entry 0\ntap Select@0\nanswer Ok\ntap Edit@0\nanswer Ok\ntap Cancel");

            Assert.Contains("Alert \"Error - OnCompleteCommand\": Please Enter Container Quantity", screen);
            Assert.Contains("Alert \"Alert\": Enter container quantity before this operation.", screen);
            Assert.DoesNotContain("FATAL", screen);
            Assert.Contains("Label \"Pallet crate 48x40x36\"", screen.Substring(screen.LastIndexOf("> tap Cancel")));
        }

        [Fact]
        public void ViewIsReadOnlyAndNoContainerClearsIt()
        {
            // In view mode the description entry is read-only and no Add Wood button is shown. No
            // Container then clears the study's container.
            var screen = Tablet.Run(OpenStudy() + "tap TimeStudyDetailViewContainer\nback\ntap TimeStudyDetailNoContainer");

            Assert.Contains("Entry #DescriptionEntry \"Pallet crate 48x40x36\" (read-only)", screen);
            Assert.DoesNotContain("Button [Add Wood]", screen);
            Assert.Contains("Label \"No Container\"", screen.Substring(screen.LastIndexOf("> tap TimeStudyDetailNoContainer")));
        }

        [Fact]
        public void RefreshShowsTheContainerAsStored()
        {
            // The edit saves a new height, 32 instead of 36, to the container, and Cancel leaves
            // the editor without reloading the study.
            var screen = Tablet.Run(OpenStudy() + "tap TimeStudyDetailEditContainer\ntap Edit@0\ntype DescriptionEntry \"Pallet crate 48x40x32\"\n" +
                "tap Save\nanswer Ok\ntap Cancel\ntap TimeStudyDetailRefreshContainer");

            // Between Cancel and the refresh the study still shows the old 36 description. Only
            // the text after the refresh shows the stored 32.
            int cancel = screen.LastIndexOf("> tap Cancel"), refresh = screen.LastIndexOf("> tap TimeStudyDetailRefreshContainer");
            Assert.Contains("Label \"Pallet crate 48x40x36\"", screen[cancel..refresh]);
            Assert.Contains("Label \"Pallet crate 48x40x32\"", screen[refresh..]);
        }

        [Fact]
        public void EditingAContainerSavesItsBillOfMaterials()
        {
            var screen = Tablet.Run(OpenStudy() + "tap TimeStudyDetailEditContainer\ntap Edit@0\n" +
                "type DescriptionEntry \"Pallet crate v2\"\ntap \"Add Wood\"\npick BomTypePicker@4 Vertical\npick MaterialPicker@4 \"2x4x96 SPF\"\n" +
                "type QuantityEntry@4 2\ntype LengthEntry@5 30\ntap Save\nanswer Ok");

            // After the wood row is added, the container's bill of materials is checked in the
            // stored data and not only on screen.
            Assert.Contains("Label #TotalLabel \"30\"", screen);
            Assert.Contains("Alert \"Success!\": Your container was saved.", screen);
            var container = Container(backEnd.Get("api/billing/containers"), 3001);
            Assert.Equal("Pallet crate v2", (string)container["description"]);
            // The seeded container has 9 entries, so 10 means the added wood row was stored
            // alongside them and did not replace any.
            Assert.Equal(10, container["bom"].AsArray().Count);
            Assert.Contains(container["bom"].AsArray(), b => (int)b["bomTypeId"] == 4 && (int)b["rawMaterialId"] == 1 && (decimal)b["quantity"] == 2 && (double)b["inchesUsedLength"] == 30);
        }

        [Fact]
        public void ANewContainerNeedsItsSizesAndGetsAPartNumber()
        {
            // The first Save runs with every field empty, so the validation messages appear before
            // the form is filled in and saved a second time.
            var screen = Tablet.Run(OpenStudy() + $"tap TimeStudyDetailEditContainer\ntap {Add}@0\ntap Save\nanswer Ok\n" +
                "type DescriptionEntry \"Crate 30x20x10\"\ntype LengthEntry 30\ntype WidthEntry 20\ntype HeightEntry 10\ntap \"Add Cardboard\"\n" +
                "pick BomTypePicker Top\ntype QuantityEntry 1\ntap Save\nanswer Ok");

            Assert.Contains("Description is required", screen);
            Assert.Contains("Height is required", screen);
            // The back end is reset for each test, so the first new container always gets id 3250,
            // and its part number is built from that id.
            var container = Container(backEnd.Get("api/billing/containers"), 3250);
            Assert.Equal("CNT-3250", (string)container["partNo"]);
            Assert.Equal(4, container["bom"].AsArray().Count);
        }

        [Fact]
        public void ARecipeIsACopyUnderItsContainer()
        {
            // Opening the seeded container lists its recipes, including the "heavy" one. The
            // second add button creates a recipe under that container.
            var screen = Tablet.Run(OpenStudy() + $"tap TimeStudyDetailEditContainer\ntap \"Pallet crate 48x40x36\"\ntap {Add}@1\n" +
                "type DescriptionEntry \"Pallet crate light\"\ntap Save\nanswer Ok");

            Assert.Contains("\"Pallet crate 48x40x36 heavy\"", screen);
            var recipe = Container(backEnd.Get("api/billing/containers"), 3250);
            Assert.Equal("Pallet crate light", (string)recipe["description"]);
            // The recipe records its container as parent and copies the parent's 9 entries.
            Assert.Equal(3001, (int)recipe["parentId"]);
            Assert.Equal(9, recipe["bom"].AsArray().Count);
        }

        [Fact]
        public void TakeReturnAndDeleteMaterialForTheACard()
        {
            var screen = Tablet.Run(OpenStudy() + $"tap UsageButton\ntap @0\nanswer Whole\ntap {Add}@0\n" +
                $"tap Return\ntap @3\nanswer Partial\ntype 96@3 30\ntap {Add}@3\ntap {Delete}@0\ntap Done");

            Assert.Contains("\"2x4x96 SPF (2 items)\"  Total Quantity: 18", screen);
            Assert.Contains("(EditTimeStudyNew)", screen.Substring(screen.LastIndexOf("> tap Done")));
            // 120 + seeded take 3 and return 1, then 15 taken; the seeded partial return was deleted, the new one kept.
            var onHand = backEnd.Get("api/Inventory/wood-on-hand");
            Assert.Equal(102, OnHand(onHand, 1));
            Assert.Equal(39, OnHand(onHand, 3));
        }

        [Fact]
        public void TheSuggestedBoardsRoundUp()
        {
            // 9 blocks of 6 in. a crate, 10 crates: 90 blocks at 16 a 96 in. post is 5.625, so 6 posts.
            // Blocks of 11 in.: a 96 in. board yields 8 whole ones (8.73), so 90 take 11.25, so 12 boards.
            Send(HttpMethod.Put, "api/billing/container/update", new { Id = 3001, Description = "Pallet crate 48x40x36", Length = 48, Width = 40, Height = 36,
                Boms = new[] { new { BomTypeId = 5, MaterialId = 3, Length = 6, Quantity = 9 }, new { BomTypeId = 5, MaterialId = 1, Length = 11, Quantity = 9 } } });

            // The two Whole answers fill in the suggested board counts for the first two rows, one
            // row for each updated BOM line.
            var screen = Tablet.Run(OpenStudy() + "tap UsageButton\ntap @0\nanswer Whole\ntap @1\nanswer Whole");

            var usage = screen.Substring(screen.LastIndexOf("> answer Whole"));
            Assert.Contains("\"Block\"  \"9.0\"  \"6\"  \"0\"  \"Whole\" [tap]  \"6\"", usage);
            Assert.Contains("\"Block\"  \"9.0\"  \"11\"  \"0\"  \"Whole\" [tap]  \"12\"", usage);
        }

        [Fact]
        public void DailyInventoryOpensTheStudysUsage()
        {
            // Daily inventory opens the usage page from a time slot. Return followed by add, with
            // no unit picked, must raise the "Specify unit first" error.
            var screen = Tablet.Run(Tablet.Login("Dana Reyes") + "pick Picker@0 \"Wood Cutting\"\ntap HomeDailyInventory\npick WoodPicker \"2x4x96 SPF\"\ntap \"9:10 AM\"\ntap Take\ntap @0\nanswer Whole\ntap Return\ntap " + Add + "@0");

            Assert.Contains("(WoodshopUsage)", screen);
            Assert.Contains("Label \"Pallet crate 48x40x36\"", screen);
            Assert.Contains("Alert \"Error\": Specify unit first", screen);
        }

        [Fact]
        public void DropsAndUDOsFilterByTheirFields()
        {
            // Each search bar filters its own list: the drops list by part number and the UDO list
            // by A-card number, and each cuts 2 rows to 1.
            var screen = Tablet.Run(Tablet.Login("Ana Torres") + "tap HomeDrops\ntype PartSearchBar 1002\nback\ntap HomeUDO\ntype AcardSearchBar R240107");

            Assert.Contains("ListView #lstDrops 2 rows", screen);
            Assert.Contains("ListView #lstDrops 1 row\n   [0] \"DS-1002\"", screen);
            Assert.Contains("ListView #lstUDOs 2 rows", screen);
            Assert.Contains("ListView #lstUDOs 1 row\n   [0] \"R240107\" \"Remaining: 60\"", screen);
        }

        [Fact]
        public void PartOfAUDOsRemainderIsShipped()
        {
            // 60 remaining minus the 15 shipped gives the 45 in the success alert and in the list
            // shown after going back.
            var screen = Tablet.Run(Tablet.Login("Ana Torres") + "tap HomeUDO\nselect lstUDOs 0\ntype QuantityEntry 15\ntype UPSNumberEntry 1Z999\ntap Save\nanswer Ok\nback");

            Assert.Contains("Label \"Acard #: R240107\"", screen);
            Assert.Contains("Alert \"VelveRia\": UDO added successfully. 45 remaining.", screen);
            Assert.Contains("[0] \"R240107\" \"Remaining: 45\"", screen.Substring(screen.LastIndexOf("> back")));
            // The stored RemainingQuantity must agree with what the screen showed.
            Assert.Equal(45, (int)JsonNode.Parse(backEnd.Get("api/billing/udos"))["UDOs"][0]["RemainingQuantity"]);
        }

        [Fact]
        public void AUDOShipmentNeedsAUPSNumber()
        {
            // With no UPS number the save is refused, and the stored remainder stays at 60.
            var screen = Tablet.Run(Tablet.Login("Ana Torres") + "tap HomeUDO\nselect lstUDOs 0\ntype QuantityEntry 15\ntap Save\nanswer Ok");

            Assert.Contains("Alert \"VelveRia\": UPS Number can't be blank", screen);
            Assert.Equal(60, (int)JsonNode.Parse(backEnd.Get("api/billing/udos"))["UDOs"][0]["RemainingQuantity"]);
        }

        [Fact]
        public void ExpectedUsageIsTheBomQuantityTimesTheBuildQuantity()
        {
            // For a build quantity of 7, the fourth row's 14 means a BOM quantity of 2 and the
            // fifth row's 28 means 4. Each expected quantity is the BOM quantity times 7.
            var expected = Send(HttpMethod.Post, "api/inventory/get-expected-usage", new { ContainerId = 3002, Quantity = 7 }).AsArray();

            Assert.Equal(8, expected.Count);
            Assert.Equal(14m, (decimal)expected[3]["quantity"]);
            Assert.Equal(4, (int)expected[3]["inventoryId"]);
            Assert.Equal(28m, (decimal)expected[4]["quantity"]);
        }

        [Fact]
        public void TakesLowerOnHandReturnsRaiseItAndRemovingRevertsIt()
        {
            // One whole take of 10 and one partial return with a length of 40, both recorded
            // against A-card 1003 and work center 41.
            var usage = new { ContainerId = 3002, ContainerQty = 5, TimeStudyId = 204, ACardHeaderId = 1003, WorkCenterId = 41,
                Materials = new object[] { new { InventoryId = 4, IsPartial = false, TransactionTypeId = 6, Quantity = 10 },
                    new { InventoryId = 4, IsPartial = true, TransactionTypeId = 7, Length = 40, Quantity = 1 } } };
            Send(HttpMethod.Post, "api/Inventory/addusage", usage);
            var rows = Send(HttpMethod.Post, "api/Inventory/detail-by-acard", new { ACardHeaderId = 1003, WorkCenterId = 41 })["Transactions"].AsArray();
            // On hand after both transactions is 51. Removing the 10-unit take below raises it to
            // 61, so a take lowers on hand by its quantity and removing it adds that back.
            Assert.Equal(51, OnHand(backEnd.Get("api/Inventory/wood-on-hand"), 4));

            Assert.Equal(2, rows.Count);
            Assert.Equal("Used", (string)rows[0]["TransactionType"]);
            Assert.Equal(10m, (decimal)rows[0]["TransactionQty"]);
            Assert.Equal("Partial", (string)rows[1]["WholePartial"]);
            Assert.Equal(40, (double)rows[1]["PostUsageLength"]);
            // Transactions are filtered by work center as well as A-card: the same A-card under
            // work center 36 has none.
            Assert.Empty(Send(HttpMethod.Post, "api/Inventory/detail-by-acard", new { ACardHeaderId = 1003, WorkCenterId = 36 })["Transactions"].AsArray());

            Assert.True((bool)Send(HttpMethod.Post, "api/Inventory/removeusage", new { TransactionId = (int)rows[0]["Id"] }));
            Assert.Equal(61, OnHand(backEnd.Get("api/Inventory/wood-on-hand"), 4));
            // A transaction type of 5 is refused, and the reply text names the required type.
            Assert.Contains("must be 6", Send(HttpMethod.Post, "api/Inventory/addusage", new { ContainerId = 3002, Materials = new[] { new { InventoryId = 4, TransactionTypeId = 5, Quantity = 1 } } }).ToJsonString());
        }

        [Fact]
        public void UpdatingAContainerReplacesItsBomAndRecipesListUnderTheParent()
        {
            // The update replaces the whole bill of materials with this one line, and the
            // container keeps its stored part number.
            Send(HttpMethod.Put, "api/billing/container/update", new { Id = 3002, Description = "Small crate", Length = 24, Width = 20, Height = 12,
                Boms = new[] { new { BomTypeId = 1, MaterialId = 4, Length = 24, Quantity = 3 } } });
            var container = Send(HttpMethod.Post, "api/billing/container", new { Id = 3002, PartNumber = "" });
            var recipes = Send(HttpMethod.Post, "api/Billing/containersbyparent", new { id = 3001 }).AsArray();

            Assert.Equal("WS-3310", (string)container["partNo"]);
            Assert.Single(container["bom"].AsArray());
            // 480 is the length times the width, 24 × 20. The height of 12 is not part of it.
            Assert.Equal(480, (int)container["squareInches"]);
            Assert.Single(recipes);
            // The recipes listed under parent 3001 come back as the single recipe 3003. Container
            // 3249 must still exist after the update.
            Assert.Equal(3003, (int)recipes[0]["id"]);
            Assert.NotNull(Container(backEnd.Get("api/billing/containers"), 3249));
        }

        [Fact]
        public void AUDOShipmentCannotExceedWhatRemainsAndAShippedUDOLeavesTheList()
        {
            // UDO 2 has 20 remaining. 21 is refused, 5 leaves 15, and the last 15 leaves 0, after
            // which that UDO's A-card no longer appears in the list.
            var tooMany = Send(HttpMethod.Post, "api/billing/udos/add", new { UDOId = 2, Quantity = 21, UPSNumber = "1Z1" });
            var part = Send(HttpMethod.Post, "api/billing/udos/add", new { UDOId = 2, Quantity = 5, UPSNumber = "1Z2" });
            var rest = Send(HttpMethod.Post, "api/billing/udos/add", new { UDOId = 2, Quantity = 15, UPSNumber = "1Z3" });

            Assert.Contains("more than the 20 remaining", (string)tooMany["message"]);
            Assert.Equal(15, (int)part["QuantityRemaining"]);
            Assert.Equal(0, (int)rest["QuantityRemaining"]);
            Assert.DoesNotContain("R240103", backEnd.Get("api/billing/udos"));
        }

        [Fact]
        public void StoppingATimeRecordEndsItAndClosingEndsTheRest()
        {
            // The seeded second time record has no end time yet.
            var before = JsonNode.Parse(backEnd.Get("api/SpecialAcard/employee/get?Id=1"))["TimeRecords"].AsArray();
            Send(HttpMethod.Post, "api/SpecialAcard/repack/time/add", new { Id = 5008, EmployeeTimeId = 1 });
            // An end time earlier than the record's start is refused with a message that says
            // "before". The next update, sent with no end time, is the one that stops the record.
            var stopped = Send(HttpMethod.Put, "api/SpecialAcard/repack/time/update", new { Id = 2, EmployeeTimeId = 1, EndTime = "2000-01-01T00:00:00" });
            Send(HttpMethod.Put, "api/SpecialAcard/repack/time/update", new { Id = 2, EmployeeTimeId = 1 });
            Send(HttpMethod.Put, "api/SpecialAcard/employee/close", new { Id = 1 });
            var after = JsonNode.Parse(backEnd.Get("api/SpecialAcard/employee/get?Id=1"));

            Assert.Equal("R240106", (string)before[1]["Acard_Num_Ref"]);
            Assert.Null(before[1]["EndTime"]);
            Assert.Contains("before", (string)stopped["message"]);
            // Closing the employee time ends every record that is still open, including the one
            // added above, so all three records have an end time.
            Assert.Equal(3, after["TimeRecords"].AsArray().Count);
            Assert.All(after["TimeRecords"].AsArray(), r => Assert.NotNull(r["EndTime"]));
            Assert.NotNull(after["EmployeeTime"]["EndTime"]);
        }
    }
}
