/*
 * Runs inventory screens on the tablet as a seeded user and reads on-hand quantities and batches
 * back from the back end. Later tests call the inventory and order endpoints directly to check
 * posting, counting and daily balances. Expected on-hand values are written as sums and products
 * of counts and sizes, so each number can be traced to a line in the script. Post sends raw JSON
 * and returns the parsed root, and OnHand picks one item's end balance from the wood-on-hand list.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: adjustments, batches and their lines, posting, comparing, the daily wood
    /// inventory; the Obmetix orders through ObmetixHelper, and the posting and daily-balance rules.
    /// </summary>
    [Collection("app")]
    public class InventoryTests
    {
        readonly BackEnd backEnd;

        public InventoryTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            // Each test starts from the seeded back end, so batch and line ids such as 1, 3 and 4
            // below are fixed.
            backEnd.Reset();
        }

        static readonly string Login = Tablet.Login("Luis Garcia");

        // Adds a line on PhysicalInventoryTransactionEdit: type Wood/Cardboard, the material, whole pieces.
        static string Line(string type, string material, int qty) =>
            $"tap \"Add New Transaction\"\ntap {type}\npick Picker@0 \"{material}\"\ntype Entry@0 {qty}\ntap Save\n";

        /// <summary>
        /// The reply is parsed whatever it holds, so an error message can be read from the same
        /// call as a success result.
        /// </summary>
        static JsonElement Post(string path, string json) => JsonDocument.Parse(BackEnd.Send("POST", path, json)).RootElement;

        /// <summary>
        /// Single requires exactly one entry with that id.
        /// </summary>
        decimal OnHand(int id) => JsonDocument.Parse(backEnd.Get("api/Inventory/wood-on-hand")).RootElement
            .EnumerateArray().Single(x => x.GetProperty("id").GetInt32() == id).GetProperty("endOH").GetDecimal();

        [Fact]
        public void AdjustmentBatchPostsInchesWithReturnsNegated()
        {
            // The first Save without a material type is refused. A Remove of two whole pieces and
            // a partial Return of three pieces of 2 ft by 1 ft 6 in are then added and posted.
            var screen = Tablet.Run(Login + "tap HomeInventoryAdjustment\ntap Label@1\ntap Save\nanswer Ok\n" +
                "pick RawMaterialTypePicker Wood\npick RawMaterialPicker \"2x4x96 SPF\"\npick TransactionTypePicker Remove\ntype QuantityEntry 2\ntap Save\n" +
                "tap Label@1\npick RawMaterialTypePicker Cardboard\npick RawMaterialPicker \"Cardboard sheet 96x48\"\npick TransactionTypePicker Return\n" +
                "type QuantityEntry 3\ntap Partial\ntype LengthFeetEntry 2\ntype WidthFeetEntry 1\ntype WidthInchesEntry 6\ntap Save\n" +
                "tap \"Process Batch\"\nanswer Yes");

            Assert.Contains("Raw Material Type must be specified.", screen);
            Assert.Contains("[1] \"Cardboard sheet 96x48\"  \"Return\"  \"3\"", screen);
            // Item 1 goes up by 2×96 = 192 from 118, and item 10 goes down by 3×24×18 = 1296 from
            // 50.
            Assert.Equal(118 + 2 * 96, OnHand(1));
            Assert.Equal(50 - 3 * 24 * 18, OnHand(10));
        }

        [Fact]
        public void EditingAPartialLineKeepsItsMaterialAndStoresTheGivenSize()
        {
            const string Partial = "tap Partial\ntype LengthFeetEntry 3\ntype WidthFeetEntry 2\ntype WidthInchesEntry 6\ntap Save\n";
            // The line is first saved with 2 pieces. Editing it to 3 pieces with a size of 3 ft by
            // 2 ft 6 in must keep its material in the picker.
            var screen = Tablet.Run(Login + "tap HomeInventoryAdjustment\ntap Label@1\npick RawMaterialTypePicker Cardboard\n" +
                "pick RawMaterialPicker \"Double-wall sheet 96x60\"\npick TransactionTypePicker Remove\ntype QuantityEntry 2\n" + Partial +
                "tap Edit@0\ntype QuantityEntry 3\n" + Partial + "tap \"Process Batch\"\nanswer Yes");

            Assert.Contains("Picker #RawMaterialPicker title \"Raw Material\" \"Double-wall sheet 96x60\"", screen.Split("> tap Edit@0")[1]);
            Assert.Contains("[0] \"Double-wall sheet 96x60\"  \"Remove\"  \"3\"", screen.Split("> tap \"Process Batch\"")[1]);
            // Item 11 gains 3×36×30 = 3240 over its 25.
            Assert.Equal(25 + 3 * 36 * 30, OnHand(11));
        }

        [Fact]
        public void BatchIsDeletedStartedAndResumed()
        {
            // The seeded batch is deleted and a new physical batch is started; it gets id 3, which
            // the edit page shows.
            var screen = Tablet.Run(Login + "tap HomePhysicalInventory\ntap Delete@0\nanswer Yes\n" +
                "tap \"Physical Inventory\"\ntap Start\ntap \"Save Batch\"\ntap Edit@0");

            Assert.Contains("#BatchGrid 0 rows", screen);
            Assert.Contains("Batch Type: \"Physical\"  Counted By: \"Luis Garcia\"", screen);
            Assert.Contains("Label \"Batch Id: 3\"\nLabel \"Batch Type: Physical\"", screen.Split("> tap Edit@0")[1]);
            var batches = Post("api/Inventory/getbatches", "{\"includeProcessed\":true}").GetProperty("batches").GetProperty("batches");
            // Batch 1 must be absent even though processed batches are included in the list.
            Assert.DoesNotContain(batches.EnumerateArray(), b => b.GetProperty("id").GetInt32() == 1);
        }

        [Fact]
        public void LinesAreAddedEditedAndDeleted()
        {
            // Deleting the second line leaves the first, whose quantity is edited to 30 and keeps
            // its cost of 4.25. The new 4x4 line is refused without a cost and saved once 9.8 is
            // typed.
            var screen = Tablet.Run(Login + "tap HomePhysicalInventory\ntap Edit@0\ntap Delete@1\nanswer Ok\n" +
                "tap Edit@0\ntype Entry@0 30\ntap Save\n" + Line("Wood", "4x4x96 Post", 5) + "answer Ok\ntype Entry@1 9.8\ntap Save");

            Assert.Contains("Cost Must Be Specified", screen);
            var details = Post("api/Inventory/getbatch", "{\"batchId\":1}").GetProperty("batch").GetProperty("details").EnumerateArray()
                .Select(d => (d.GetProperty("inventoryId").GetInt32(), d.GetProperty("qty").GetDecimal(), d.GetProperty("cost").GetDecimal())).ToList();
            Assert.Equal(new[] { (1, 30m, 4.25m), (3, 5m, 9.8m) }, details);
        }

        [Fact]
        public void DeliveryIsPostedWithPartialsRescaledAndMerged()
        {
            // The Units entry gives 12 pieces of 48 inches at 4.5. The list groups the two 2x4
            // lines into one row totalling 36.
            var screen = Tablet.Run(Login + "tap HomePhysicalInventory\ntap Edit@0\n" +
                "tap \"Add New Transaction\"\ntap Wood\npick Picker@0 \"2x4x96 SPF\"\ntap Units\ntype Entry@0 12\ntype Entry@1 48\ntype Entry@2 4.5\ntap Save\n" +
                "tap \"Process Batch\"\nanswer Ok");

            Assert.Contains("-- \"2x4x96 SPF (2 items)\"  36", screen);
            // Posting counts the short pieces as 12×48/96 = 6 full ones, so item 1 reaches 118 +
            // 24 + 6 = 148.
            Assert.Equal(118 + 24 + 12 * 48 / 96, OnHand(1));
            Assert.Equal(50 + 10, OnHand(10));
            var batch = Post("api/Inventory/getbatch", "{\"batchId\":1}").GetProperty("batch");
            Assert.True(batch.GetProperty("isProcessed").GetBoolean());
            // Posting marks the batch processed, and item 10's line keeps its cost of 12.5.
            Assert.Contains(batch.GetProperty("details").EnumerateArray(), d => d.GetProperty("inventoryId").GetInt32() == 10 && d.GetProperty("cost").GetDecimal() == 12.5m);
        }

        [Fact]
        public void TwoCountsAreComparedAndTheChosenOneIsPosted()
        {
            // Two physical counts are built: batch 3 with 60 and 40 of the same 2x4, and batch 4
            // with 90 of it and 20 of a cardboard sheet.
            var screen = Tablet.Run(Login + "tap HomePhysicalInventory\ntap Delete@0\nanswer Yes\n" +
                "tap \"Physical Inventory\"\ntap Start\n" + Line("Wood", "2x4x96 SPF", 60) + Line("Wood", "2x4x96 SPF", 40) + "tap \"Save Batch\"\n" +
                "tap \"Physical Inventory\"\ntap Start\n" + Line("Wood", "2x4x96 SPF", 90) + Line("Cardboard", "Double-wall sheet 96x60", 20) + "tap \"Save Batch\"\n" +
                "select BatchGrid 1\nselect BatchGrid 0\ntap \"Compare Batches\"\ntap \"Batch Id: 4\"\nanswer Ok");

            // The compare view sums batch 3 to 100 and shows the sheet as Missing there. Choosing
            // batch 4 posts its counts as the new on-hand, leaves item 10 at 50 and removes batch
            // 3.
            var compare = screen.Split("> tap \"Compare Batches\"")[1];
            Assert.Contains("[0] \"2x4x96 SPF\"  \"100\"", compare);
            Assert.Contains("[1] \"Missing\"", compare);
            Assert.Contains("[0] \"2x4x96 SPF\"  \"90\"", compare);
            Assert.Equal(90, OnHand(1));
            Assert.Equal(20, OnHand(11));
            Assert.Equal(50, OnHand(10));
            Assert.Equal(0, Post("api/Inventory/getbatches", "{\"includeProcessed\":true}").GetProperty("batches").GetProperty("batches")
                .EnumerateArray().Count(b => b.GetProperty("id").GetInt32() == 3));
        }

        [Fact]
        public void DailyInventoryShowsTheDaysMovementsAndBalances()
        {
            var screen = Tablet.Run(Login + "tap HomeDailyInventory\npick WoodPicker \"2x4x96 SPF\"\ntap BackButton");

            // The slice between picking the material and leaving holds today's rows. Starting from
            // 120, a row of 3 lowers the balance to 117 and a row of -1 raises it to 118, so
            // consumption is shown as positive.
            var today = screen.Split("> tap BackButton")[0].Split("> pick WoodPicker")[1];
            Assert.Contains("Beginning Balance: 120", today);
            Assert.Contains("\"3\"  \"117\"", today);
            Assert.Contains("\"-1\"  \"118\"", today);
            Assert.Contains("Ending Balance: 118", today);
            Assert.Contains("#TransactionList 0 rows", screen.Split("> tap BackButton")[1]);
        }

        [Fact]
        public async Task ObmetixHelperReadsUpsertsAndDeletesOrders()
        {
            // Works on the seeded single order: its first line is raised to 20 and a new part line
            // is added.
            var helper = new ObmetixHelper();

            Assert.Equal(3, (await helper.GetAllParts()).Count);
            var order = (await helper.GetOrders()).Single();
            order.LineItems[0].QtyNeeded = 20;
            order.LineItems.Add(new UpdateObmetixOrderRequest.LineItem { PartNo = "OBX-300", QtyNeeded = 7 });
            var updated = await helper.UpdateOrder(order);
            var added = await helper.UpdateOrder(new ObmetixOrder { OrderDate = DateTime.Today.AddDays(1), ReferenceNo = "REF-2", LineItems = { new UpdateObmetixOrderRequest.LineItem { PartNo = "OBX-200", QtyNeeded = 1 } } });
            await helper.DeleteOrderLineItem(2);
            var orders = await helper.GetOrders();

            Assert.Equal(new[] { (1, 20), (2, 4), (3, 7) }, updated.LineItems.Select(l => (l.Id, l.QtyNeeded)));
            Assert.Equal((2, 4), (added.OrderId, added.LineItems.Single().Id));
            Assert.Equal(new[] { 2, 1 }, orders.Select(o => o.OrderId));
            Assert.Equal(new[] { "OBX-100", "OBX-300" }, orders[1].LineItems.Select(l => l.PartNo));
        }

        [Fact]
        public void PhysicalCountSetsOnHandAndAPostedBatchTakesNoMoreLines()
        {
            // A physical count of 33 posted through the API replaces item 3's on-hand.
            int batch = Post("api/inventory/createbatch", "{\"batchDate\":\"2026-01-02T08:00:00\",\"inventoryTransactionType\":3,\"user\":\"Ana Torres\"}").GetProperty("batchId").GetInt32();
            Post("api/inventory/AddBatchDetailRecord", $"{{\"batchId\":{batch},\"inventoryId\":3,\"qty\":33}}");
            Post("api/inventory/processbatch", $"{{\"batchId\":{batch},\"batchDate\":\"2026-01-02T08:00:00\"}}");

            Assert.Equal(33, OnHand(3));
            // A further line on the processed batch is refused, and creating a batch with type 4
            // is refused with a message that contains "must be 2".
            Assert.Contains("already processed", Post("api/inventory/AddBatchDetailRecord", $"{{\"batchId\":{batch},\"inventoryId\":3,\"qty\":1}}").GetProperty("message").GetString());
            Assert.Contains("must be 2", Post("api/inventory/createbatch", "{\"inventoryTransactionType\":4}").GetProperty("message").GetString());
        }

        [Fact]
        public void DailyRowsCountConsumptionPositiveSoTheBalancesChain()
        {
            // A day before the seed's opening balance (a week ago), so the day opens at 0.
            string day = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd");
            // The day opens at 0. The -5 adjustment is listed as 5 with balance -5, then the +8 as
            // -8 with balance 3, and the reply lists the later row first.
            Post("api/billing/inventoryadjustment", $"{{\"Inventory_Id\":4,\"DateEntered\":\"{day}T10:00:00\",\"TransactionQty\":-5,\"TransactionTypeId\":5}}");
            Post("api/billing/inventoryadjustment", $"{{\"Inventory_Id\":4,\"DateEntered\":\"{day}T11:00:00\",\"TransactionQty\":8,\"TransactionTypeId\":4}}");
            var rows = Post("api/Inventory/transactions", $"{{\"InventoryId\":4,\"StartDate\":\"{day}T00:00:00\",\"EndDate\":\"{day}T00:00:00\"}}")
                .GetProperty("Details").EnumerateArray().Select(d => (d.GetProperty("transactionQty").GetDecimal(), d.GetProperty("endOH").GetDecimal())).ToList();
            string next = DateTime.Today.AddDays(-29).ToString("yyyy-MM-dd");
            var none = Post("api/Inventory/transactions", $"{{\"InventoryId\":4,\"StartDate\":\"{next}T00:00:00\",\"EndDate\":\"{next}T00:00:00\"}}");

            Assert.Equal(new[] { (-8m, 3m), (5m, -5m) }, rows);
            // The item's current on-hand is 3 above 60, the net of the two rows, and the following
            // day has no rows.
            Assert.Equal(60, OnHand(4) - 3);
            Assert.Equal(0, none.GetProperty("Details").GetArrayLength());
        }
    }
}
