/*
 * Loads two inventory receiving batches and compares them side by side, then lets the user process
 * one and discard the other. Each time the page appears, BindPage fetches both batches by id and
 * keeps JSON snapshots of them. It then merges each batch's lines by item and size, and marks
 * quantity differences and unmatched lines in red on both sides before handing each batch to its
 * own grid. From a grid, tapping a line opens an editor; processing a batch sends it to the
 * service, deletes the other batch and leaves the page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Controls;
using Xamarin.CommunityToolkit.Extensions;
using PelvoFen.Helpers;
using PelvoFen.Api.Responses;
using Newtonsoft.Json;

namespace PelvoFen.Views
{
    /// <summary>
    /// View for comparing two physical inventory receiving batches.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalInventoryReceivingCompare : ContentPage
    {
        /// <summary>
        /// Holds the batches passed to the constructor; BindPage reads only entries 0 and 1, so the
        /// list needs at least two.
        /// </summary>
        private List<BatchHeader> batchHeaders;
        /// <summary>
        /// batch1Save and batch2Save are deep copies taken before tagging, merging and colouring
        /// change the fetched batches.
        /// </summary>
        BatchHeader batch1Save;
        BatchHeader batch2Save;
        BatchHeader batch1;
        BatchHeader batch2;
        /// <summary>
        /// Assigned before InitializeComponent so the command already exists when the XAML is
        /// loaded.
        /// </summary>
        public Command ProcessBatchCommand { get; }

        /// <summary>
        /// Gets or sets the list of batch headers to compare.
        /// </summary>
        public List<BatchHeader> BatchHeaders
        {
            get { return batchHeaders; }
            set { batchHeaders = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Gets or sets the first batch header for comparison.
        /// </summary>
        public BatchHeader Batch1
        {
            get { return batch1; }
            set { batch1 = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Gets or sets the second batch header for comparison.
        /// </summary>
        public BatchHeader Batch2
        {
            get { return batch2; }
            set { batch2 = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalInventoryReceivingCompare"/> class.
        /// </summary>
        /// <param name="batches">List of batch headers to compare.</param>
        public PhysicalInventoryReceivingCompare(List<BatchHeader> batches)
        {
            ProcessBatchCommand = new Command(ProcessBatchTapped);

            InitializeComponent();
            BatchHeaders = batches;
        }

        /// <summary>
        /// Called when the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including the return from the editor, so both batches are
            // fetched again and edits show up.
            BindPage();
        }

        /// <summary>
        /// Binds the page data.
        /// </summary>
        private async void BindPage()
        {
            var service = new InventoryReceivingHelper();

            // The two fetches run one after the other.
            var list1 = await service.GetBatch(BatchHeaders[0].id);
            // Fields are written directly here so the grids are not notified until the comparison
            // has finished; the properties are set at the end.
            batch1 = list1.batch;
            var list2 = await service.GetBatch(BatchHeaders[1].id);
            batch2 = list2.batch;

            // Snapshots are taken before any mutation, so they keep the server's lines, order and
            // colours.
            batch1Save = DuplicateBatch(batch1);
            batch2Save = DuplicateBatch(batch2);

            batch1.details = batch1.details.OrderBy(x => x.inventoryId).ToList();
            batch2.details = batch2.details.OrderBy(x => x.inventoryId).ToList();

            CompareRecords();

            // Raises property-changed only after details have been merged, compared and sorted.
            Batch1 = batch1;
            Batch2 = batch2;

            // New grids are built and the containers cleared each time, so repeated appearances
            // replace the grids rather than stacking them.
            PhysicalReceivingInventoryGrid grid1 = new PhysicalReceivingInventoryGrid();
            PhysicalReceivingInventoryGrid grid2 = new PhysicalReceivingInventoryGrid();
            grid1.OnFormClosed += RecordTapped1;
            grid2.OnFormClosed += RecordTapped2;


            grid1.BatchHeader = Batch1;
            grid2.BatchHeader = Batch2;

            Batch1Container.Children.Clear();
            Batch1Container.Children.Add(grid1);
            Batch2Container.Children.Clear();
            Batch2Container.Children.Add(grid2);
        }

        /// <summary>
        /// Only the Edit state opens the editor. Other closed states are ignored.
        /// </summary>
        void RecordTapped1(object sender, PhysicalReceivingInventoryGrid.FormClosedEventArgs args)
        {
            switch (args.FormClosedState)
            {
                case PhysicalReceivingInventoryGrid.FormClosedState.Edit:
                    PhysicalInventoryTransactionEdit physicalInventoryTransactionEdit = new PhysicalInventoryTransactionEdit(args.Batch, args.BatchDetail);
                    Navigation.PushAsync(physicalInventoryTransactionEdit);
                    break;
            }
        }

        /// <summary>
        /// Same handling as RecordTapped1 for the second grid: only Edit opens the editor, with the
        /// tapped batch and line.
        /// </summary>
        void RecordTapped2(object sender, PhysicalReceivingInventoryGrid.FormClosedEventArgs args)
        {
            switch (args.FormClosedState)
            {
                case PhysicalReceivingInventoryGrid.FormClosedState.Edit:
                    PhysicalInventoryTransactionEdit physicalInventoryTransactionEdit = new PhysicalInventoryTransactionEdit(args.Batch, args.BatchDetail);
                    Navigation.PushAsync(physicalInventoryTransactionEdit);
                    break;
            }
        }

        /// <summary>
        /// Compares the records between two batches.
        /// </summary>
        private void CompareRecords()
        {
            // Merging must run before comparing, so each item and size is compared as a single
            // summed quantity.
            batch1.details = ConsolidateBatch(batch1);
            batch2.details = ConsolidateBatch(batch2);

            // Comparison runs in both directions so lines unique to either batch get a Missing
            // placeholder in the other batch. The second pass skips placeholders added by the
            // first pass.
            CompareOneBatchToOther(batch1, batch2);
            CompareOneBatchToOther(batch2, batch1);

            // LINQ OrderBy is stable, so the second sort orders by TransactionType and keeps
            // inventoryId order within each type. For example, Partial 5, Partial 9, Whole 2 stay
            // in that order.
            batch1.details = batch1.details.OrderBy(x => x.inventoryId).OrderBy(x => x.TransactionType).ToList();
            batch2.details = batch2.details.OrderBy(x => x.inventoryId).OrderBy(x => x.TransactionType).ToList();
        }

        /// <summary>
        /// Compares one batch to another and marks differences.
        /// </summary>
        /// <param name="batch1">First batch to compare.</param>
        /// <param name="batch2">Second batch to compare.</param>
        void CompareOneBatchToOther(BatchHeader batch1, BatchHeader batch2)
        {
            foreach (var transaction1 in batch1.details)
            {
                // Placeholders added by an earlier pass are skipped so they are never matched or
                // given placeholders of their own.
                if (transaction1.description != "Missing")
                {
                    // Lines are matched on inventoryId, TransactionType and all four dimensions,
                    // so partials of different sizes are each compared with their own size.
                    var transaction2 = batch2.details.Where(x => x.inventoryId == transaction1.inventoryId && x.TransactionType == transaction1.TransactionType && x.lengthft == transaction1.lengthft && x.lengthin == transaction1.lengthin && x.widthft == transaction1.widthft && x.widthin == transaction1.widthin).FirstOrDefault();

                    // No match in the other batch adds a red Missing line that carries only
                    // inventoryId and TransactionType. Its dimensions and qty are left at their
                    // defaults.
                    if (transaction2 == null)
                    {
                        batch2.details.Add(new BatchDetail { inventoryId = transaction1.inventoryId, TransactionType = transaction1.TransactionType, description = "Missing", backgroundColor = "Red" });
                    }
                    else if (transaction1.qty != transaction2.qty)
                    {
                        // With a match, unequal quantities colour both lines red. For example,
                        // item 12 Whole with qty 7 against qty 5 turns both red, while equal
                        // quantities leave both uncoloured.
                        transaction1.backgroundColor = transaction2.backgroundColor = "Red";
                    }
                }
            }
        }

        /// <summary>
        /// Consolidates the transactions in a batch by grouping them.
        /// </summary>
        /// <param name="batch">Batch to consolidate.</param>
        /// <returns>List of consolidated transactions.</returns>
        List<BatchDetail> ConsolidateBatch(BatchHeader batch) 
        { 
            // Tagging changes the batch's own lines in place; the returned header is the same
            // object.
            var batch1 = TagTransactionTypes(batch);
            var batch1Grouped = (from transaction in batch1.details
                                 group transaction by new
                                 {
                                     // Description is part of the key, so lines for the same item
                                     // and size with different descriptions stay separate.
                                     // Matching in CompareOneBatchToOther ignores description.
                                     transaction.batchId,
                                     transaction.inventoryId,
                                     transaction.description,
                                     transaction.TransactionType,
                                     transaction.lengthft,
                                     transaction.lengthin,
                                     transaction.widthft,
                                     transaction.widthin,
                                 } into transactionGroup
                                 select new
                                 {
                                     // Merged lines get id 0 and no batchId, so a merged line does
                                     // not point back to any single stored line.
                                     id = 0,
                                     batchId = transactionGroup.Key.batchId,
                                     description = transactionGroup.Key.description,
                                     TransactionType = transactionGroup.Key.TransactionType,
                                     inventoryId = transactionGroup.Key.inventoryId,
                                     lengthft = transactionGroup.Key.lengthft,
                                     lengthin = transactionGroup.Key.lengthin,
                                     widthft = transactionGroup.Key.widthft,
                                     widthin = transactionGroup.Key.widthin,
                                     qty = transactionGroup.Sum(x => x.qty),
                                 });

            List<BatchDetail> list = new List<BatchDetail>();

            foreach(var item in batch1Grouped)
            {
                list.Add(new BatchDetail { id = item.id, inventoryId = item.inventoryId, description = item.description, TransactionType = item.TransactionType, lengthft = item.lengthft, lengthin = item.lengthin, widthft = item.widthft, widthin = item.widthin, qty = item.qty });
            }

            // Sorted the same way as in CompareRecords: by TransactionType, then by inventoryId
            // within each type.
            return list.OrderBy(x => x.inventoryId).OrderBy(x => x.TransactionType).ToList();
        }

        /// <summary>
        /// Tags the transaction types in a batch.
        /// </summary>
        /// <param name="batch">Batch to tag.</param>
        /// <returns>The tagged batch header.</returns>
        BatchHeader TagTransactionTypes(BatchHeader batch)
        {
            foreach(var transaction in batch.details)
            {
                // A line is Whole only when all four dimensions are zero. For example, lengthft 0
                // and lengthin 6 makes it Partial.
                if(transaction.lengthft == 0 && transaction.lengthin == 0 && transaction.widthft == 0 && transaction.widthin == 0)
                {
                    transaction.TransactionType = "Whole";
                }
                else
                {
                    transaction.TransactionType = "Partial";
                }
            }

            return batch;
        }

        /// <summary>
        /// Handles the processing of a batch.
        /// </summary>
        /// <param name="parameter">Batch header to process.</param>
        async void ProcessBatchTapped(object parameter)
        {
            // Page.IsBusy is set for the whole prompt and service call and is cleared on every
            // path through the final line.
            IsBusy = true;
            // The command parameter must be a BatchHeader; the cast throws for any other type.
            BatchHeader batch = (BatchHeader)parameter;
            // Any result other than Ok, including Cancel, falls to the default branch and leaves
            // both batches untouched.
            var action = await Application.Current.MainPage.DisplayActionSheet("Continue to process batch?", "Cancel", null, "Ok");

            switch (action)
            {
                case "Ok":
                    InventoryReceivingHelper service = new InventoryReceivingHelper();
                    StatusResponse status = await service.ProcessBatch(batch);

                    // A null status means nothing is deleted and the page stays open.
                    if (status != null)
                    {
                        // This is a reference comparison with the batch1 field. Any other object,
                        // including batch2, leads to deleting batch1.
                        if(batch == batch1)
                        {
                            // DeleteBatch is async void and is not awaited, so the page pops
                            // without waiting for the delete to finish.
                            DeleteBatch(batch2);
                        }
                        else
                        {
                            DeleteBatch(batch1);
                        }

                        await Navigation.PopAsync();
                        IsBusy = false;
                    }

                    break;

                default:
                    break;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Deletes the specified batch.
        /// </summary>
        /// <param name="batch">Batch header to delete.</param>
        async void DeleteBatch(BatchHeader batch)
        {
            InventoryReceivingHelper service = new InventoryReceivingHelper();
            // The response is not examined; the call is only awaited.
            StatusResponse response = await service.DeleteInventoryReceivingBatch(batch.id);
        }

        /// <summary>
        /// Duplicates the given batch header.
        /// </summary>
        /// <param name="batch">Batch header to duplicate.</param>
        /// <returns>Duplicated batch header.</returns>
        private BatchHeader DuplicateBatch(BatchHeader batch)
        {
            BatchHeader batchHeader;

            // A JSON round trip produces a copy that shares no objects with the source, so later
            // changes to the fetched batch leave it untouched.
            var json = JsonConvert.SerializeObject(batch);
            batchHeader = JsonConvert.DeserializeObject<BatchHeader>(json);

            return batchHeader;
        }
    }
}
