/*
 * Wraps the inventory receiving and wood shop inventory calls to the server. Each public method
 * builds one request object, sends it with ApiClient.Dispatch and returns the response content.
 * Exceptions are caught inside each method, shown as an alert on the current main page, and turned
 * into a null return (false for DeleteWoodShopUsage), so callers test the result rather than
 * catch. ProcessBatch is the one multi-step path: it rewrites each detail's quantity in stock
 * units, merges details that share an inventory item, and only then asks the server to process the
 * batch. The private steps call the public methods and rely on their null returns to detect
 * failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PelvoFen.Models;
using PelvoFen.Api.Requests;
using PelvoFen.Api;
using PelvoFen.Api.Responses;

namespace PelvoFen.Helpers
{
    public class InventoryReceivingHelper
    {
        /// <summary>
        /// Sends a new batch header with its open flag and the user name, and returns the created
        /// batch as the server reports it.
        /// </summary>
        public async Task<BatchCreateReturn> CreateBatch(DateTime batchDate, int inventoryTransactionType, string user, bool isBatchOpen)
        {
            var addBatchRequest = new AddInventoryBatchRequest()
            {
                batchDate = batchDate,
                inventoryTransactionType = inventoryTransactionType,
                user = user,
                isBatchOpen = isBatchOpen,
            };

            try
            {
                StatusResponse<BatchCreateReturn> result = await ApiClient.Dispatch(addBatchRequest);
                if (result != null)
                    return result.Content;
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error - CreateBatch", result.Message, "Ok");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while dispatching is shown in full with its stack trace,
                // and the caller only learns of it through the null return.
                await Application.Current.MainPage.DisplayAlert("Error - CreateBatch", ex.ToString(), "Ok");
                return null;
            }
        }

        public async Task<List<BatchHeader>> GetBatches()
        {
            var getBatches = new GetBatchesRequest();

            try
            {
                StatusResponse<BatchesAll> result = await ApiClient.Dispatch(getBatches);
                // The list sits two levels down in the response content. If the content or either
                // nested level is null, the exception lands in the catch below and the caller gets
                // null.
                return result.Content.batches.batches;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetBatches", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Fetches one batch with its details. CalculateFractionals and ConsolidateBatch both read
        /// details through this method, so a null return here surfaces as an exception inside
        /// ProcessBatch.
        /// </summary>
        public async Task<BatchSingle> GetBatch(int batchId)
        {
            var getBatch = new GetBatchRequest()
            {
                batchId = batchId
            };

            try
            {
                StatusResponse<BatchSingle> result = await ApiClient.Dispatch(getBatch);
                return result.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetBatch", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Creates a detail on the server from the given detail's fields. The id and cost are not
        /// copied into the request. ConsolidateBatch uses this method to write the merged total.
        /// </summary>
        public async Task<StatusResponse> AddDetailRecord(BatchDetail batchDetail)
        {
            var addInventoryDetailRequest = new AddInventoryDetailRequest()
            {
                batchId = batchDetail.batchId,
                dateEntered = batchDetail.dateEntered,
                inventoryId = batchDetail.inventoryId,
                qty = batchDetail.qty,
                lengthft = batchDetail.lengthft,
                lengthin = batchDetail.lengthin,
                widthft = batchDetail.widthft,
                widthin = batchDetail.widthin,
                memo = batchDetail.memo
            };

            try
            {
                StatusResponse<StatusResponse> result = await ApiClient.Dispatch(addInventoryDetailRequest);
                return result.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - AddDetailRecord", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Sends a detail's editable fields keyed by its id, including cost. Unlike
        /// AddDetailRecord, dateEntered is not sent. A null return on failure is what
        /// CalculateFractionals turns into an exception.
        /// </summary>
        public async Task<StatusResponse> UpdateDetailRecord(BatchDetail batchDetail)
        {
            var updateInventoryDetailRecord = new UpdateInventoryDetailRecord
            {
                id = batchDetail.id,
                batchId = batchDetail.batchId,
                inventoryId = batchDetail.inventoryId,
                qty = batchDetail.qty,
                lengthft = batchDetail.lengthft,
                lengthin = batchDetail.lengthin,
                widthft = batchDetail.widthft,
                widthin = batchDetail.widthin,
                memo = batchDetail.memo,
                cost = batchDetail.cost
            };

            try
            {
                StatusResponse<StatusResponse> result = await ApiClient.Dispatch(updateInventoryDetailRecord);
                return result.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - UpdateDetailRecord", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Runs the processing in a fixed order: scale quantities, merge duplicates, then post the
        /// process request. Scaling must come first because consolidation re-reads the batch and
        /// sums the already scaled quantities. The server call is reached only if both steps finish
        /// without throwing.
        /// </summary>
        public async Task<StatusResponse> ProcessBatch(BatchHeader batchHeader)
        {
            try
            {
                //Calculate
                await CalculateFractionals(batchHeader.id);
                //Consolidate
                await ConsolidateBatch(batchHeader.id);
            }
            catch (Exception err)
            {
                // A failed detail update or add throws from the private steps and ends here, so
                // the batch is not sent for processing. The failing helper call may already have
                // shown its own alert, so the user can see two.
                await Application.Current.MainPage.DisplayAlert("Error - ProcessBatch", err.ToString(), "Ok");
                return null;
            }

            // Only the id and date are sent, because the details were already rewritten on the
            // server by the two steps above.
            var processInventoryBatch = new ProcessInventoryBatch
            {
                batchId = batchHeader.id,
                batchDate = batchHeader.batchDate
            };

            try
            {
                StatusResponse<StatusResponse> result = await ApiClient.Dispatch(processInventoryBatch);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - ProcessBatch", err.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Removes one detail transaction by id. ConsolidateBatch does not check this result, so a
        /// failed delete there shows only through this method's alert.
        /// </summary>
        public async Task<StatusResponse> DeleteDetailRecord(int transactionId)
        {
            var deleteRecord = new DeleteInventoryTransaction()
            {
                id = transactionId
            };
            try
            {
                StatusResponse<StatusResponse> result = await ApiClient.Dispatch(deleteRecord);
                return result.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - DeleteDetailRecord", ex.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Converts a detail's count into multiples of its raw material's stock size. Wood is
        /// matched first, so an id present in both lists is treated as wood. Ids in neither list,
        /// and details with no size entered, keep their quantity. Feet and inches are folded into
        /// inches (ft × 12 + in), and the quantity is scaled by entered size over stock size.
        /// Example: 4 pieces at 6 ft 0 in against a stock length of 144 give 4 × 72 / 144 = 2.
        /// </summary>
        private float CalculateDetailQuantity(BatchDetail batchDetail, RawMaterials wood, RawMaterials cardboard)
        {
            var woodMaterial = wood.Containers.FirstOrDefault(x => x.id == batchDetail.inventoryId);
            if (woodMaterial != null)
            {
                float length = (batchDetail.lengthft * 12f) + batchDetail.lengthin;
                if (length == 0)
                    return batchDetail.qty;
                float multiplier = length / woodMaterial.length;
                return batchDetail.qty * multiplier;
            }

            var cardboardMaterial = cardboard.Containers.FirstOrDefault(x => x.id == batchDetail.inventoryId);
            if (cardboardMaterial != null)
            {
                // Cardboard is scaled by area: both sides in inches, multiplied. Example: 24 × 36
                // = 864 against a 48 × 72 stock sheet (3456) gives a factor of 0.25, so a quantity
                // of 8 becomes 2. A zero length or zero width makes the area zero, and the raw
                // quantity is kept.
                float detailSize = ((batchDetail.lengthft * 12f) + batchDetail.lengthin) * ((batchDetail.widthft * 12f) + batchDetail.widthin);
                if (detailSize == 0)
                    return batchDetail.qty;
                float rawMaterialSize = cardboardMaterial.length * cardboardMaterial.width;
                float multiplier = detailSize / rawMaterialSize;
                return batchDetail.qty * multiplier;
            }
            
            return batchDetail.qty;
        }

        /// <summary>
        /// Writes the scaled quantity back to each detail on the server, one update per detail.
        /// The sizes are cleared with it, as the quantity is then in whole stock pieces, so running
        /// this again leaves it as it is.
        /// </summary>
        private async Task CalculateFractionals(int batchId)
        {
            // Both raw material lists are loaded once before the loop and reused for every detail.
            var rmHelper = new RawMaterialHelper();
            var wood = await rmHelper.GetWoodRawMaterials();
            var cardboard = await rmHelper.GetCardboardRawMaterials();
            BatchSingle batch = await GetBatch(batchId);
            foreach (var d in batch.batch.details)
            {
                // The quantity must be computed before the next line clears the sizes, since
                // CalculateDetailQuantity reads them.
                d.qty = CalculateDetailQuantity(d, wood, cardboard);
                d.lengthft = d.lengthin = d.widthft = d.widthin = 0;
                // Each detail is saved as it is changed. If one update fails, the earlier details
                // stay scaled on the server and the later ones are untouched, because the
                // exception stops both the loop and ProcessBatch.
                if (await UpdateDetailRecord(d) == null)
                    throw new InvalidOperationException("Detail " + d.id + " could not be updated.");
            }
        }

        private async Task ConsolidateBatch(int batchId)
        {
            // The batch is fetched again so the quantities summed here are the scaled values
            // written by CalculateFractionals, not a stale copy.
            BatchSingle batch = await GetBatch(batchId);

            int groupInventoryId = 0;
            // Sorting by inventory id puts equal ids next to each other. Comparing with the last
            // seen id therefore enters each group once, at its first member.
            batch.batch.details = batch.batch.details.OrderBy(x => x.inventoryId).ToList();
            foreach (var detail in batch.batch.details)
            {
                if (detail.inventoryId != groupInventoryId)
                {
                    groupInventoryId = detail.inventoryId;
                    // A group of one needs no merge and is left as it is.
                    if (batch.batch.details.Where(x => x.inventoryId == detail.inventoryId).Count() > 1)
                    {
                        var consolidateDetails = batch.batch.details.Where(x => x.inventoryId == detail.inventoryId).ToList();
                        float totalQuantity = consolidateDetails.Sum(x => x.qty);
                        // The first detail of the group is the template for the merged record, so
                        // its date, memo and other fields carry over. Its quantity is overwritten
                        // only after the sum is taken. Example: details for one item with 2, 3 and
                        // 1.5 give one new record of 6.5.
                        BatchDetail saveTransaction = consolidateDetails[0];
                        saveTransaction.qty = totalQuantity;
                        if (await AddDetailRecord(saveTransaction) == null)
                            throw new InvalidOperationException("Merged detail for inventory " + groupInventoryId + " could not be added.");
                        foreach (var deleteTransaction in consolidateDetails)
                        {
                            // One new record is first added with the total, and every record in
                            // the group is then deleted, including the template. If the add
                            // fails, the group's records are left in place.
                            await DeleteDetailRecord(deleteTransaction.id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the open flag for a batch together with a user name to compare against. The
        /// response is not inspected and errors only show an alert, so a caller cannot tell whether
        /// the update took effect.
        /// </summary>
        private async Task UpdateInventoryReceivingBatch(int batchId, bool isBatchOpen, string compareUser)
        {
            var request = new UpdateInventoryBatchRequest()
            {
                BatchId = batchId,
                IsBatchOpen = isBatchOpen,
                CompareUser = compareUser
            };

            try
            {
                StatusResponse<StatusResponse> result = await ApiClient.Dispatch(request);
                return;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
                return;
            }
        }

        /// <summary>
        /// Returns the open batches as the server lists them, or null on failure.
        /// </summary>
        public async Task<List<InventoryBatch>> GetOpenBatches()
        {
            var request = new GetOpenInventoryBatchesRequest();

            try
            {
                StatusResponse<List<InventoryBatch>> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
                return null;
            }
        }

        public async Task<StatusResponse> DeleteInventoryReceivingBatch(int batchId)
        {
            var request = new DeleteInventoryReceivingBatchRequest()
            {
                batchId = batchId
            };

            try
            {
                // Unlike most methods here, this returns the whole dispatch response rather than
                // its Content.
                return await ApiClient.Dispatch(request);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - DeleteInventoryReceivingBatch", ex.ToString(), "Ok");
                return null;
            }
        }

        public enum MaterialType
        {
            wood = 2,
            cardboard = 3
        }

        /// <summary>
        /// Records wood shop material usage for one container against an ACard header and work
        /// center in a single request. Like DeleteInventoryReceivingBatch, it returns the dispatch
        /// response itself.
        /// </summary>
        public async Task<StatusResponse> AddWoodShopUsage(int containerId, int containerQty, int timeStudyId, int acardHeaderId, int workCenterId, List<WoodShopMaterial> materials)
        {
            var requset = new AddInventoryTransactionsByACardRequest()
            {
                ContainerId = containerId,
                ContainerQty = containerQty,
                TimeStudyId = timeStudyId,
                ACardHeaderId = acardHeaderId,
                WorkCenterId = workCenterId,
                Materials = materials
            };
            try
            {
                return await ApiClient.Dispatch(requset);
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - AddWoodShopUsage", err.ToString(), "Ok");
                return null;
            }
        }


        /// <summary>
        /// Lists the transactions recorded for an ACard header at one work center, or null on
        /// failure.
        /// </summary>
        public async Task<TransactionResponse> GetInventoryTransactionsByACardHeaderId(int acardId, int workCenterId)
        {
            var request = new GetInventoryTransactionsByACardIdRequest()
            {
                ACardHeaderId = acardId,
                WorkCenterId = workCenterId
            };

            try
            {
                StatusResponse<TransactionResponse> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetInventoryTransactionsByACardHeaderId", err.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Returns the server's boolean result. A failed call also returns false, so false does not
        /// separate a refused removal from an error.
        /// </summary>
        public async Task<bool> DeleteWoodShopUsage(int transactionId)
        {
            var request = new RemoveInventoryTransactionsByACardRequest()
            {
                TransactionId = transactionId
            };

            try
            {
                StatusResponse<bool> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - DeleteInventoryTransactionsByACardHeaderId", err.ToString(), "Ok");
                return false;
            }
        }

        /// <summary>
        /// Fetches the transactions for one inventory item over the given date range.
        /// </summary>
        public async Task<InventoryTransactions> GetInventoryTransactions(int inventoryId, DateTime startDate, DateTime endDate)
        {
            var request = new API.Requests.GetDailyInventoryTransactionsRequest()
            {
                InventoryId = inventoryId,
                StartDate = startDate,
                EndDate = endDate
            };

            try
            {
                StatusResponse<InventoryTransactions> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetInventoryTransactions", err.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Fetches the wood shop daily inventory over the given date range, with no item filter.
        /// </summary>
        public async Task<InventoryTransactions> GetWoodShopDailyInventory(DateTime startDate, DateTime endDate)
        {
            var request = new API.Requests.GetWoodShopDailyInventoryRequest()
            {
                StartDate = startDate,
                EndDate = endDate
            };

            try
            {
                StatusResponse<InventoryTransactions> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetWoodShipDailyInventory", err.ToString(), "Ok");
                return null;
            }
        }

        /// <summary>
        /// Returns the on-hand inventory list, or null on failure.
        /// </summary>
        public async Task<List<OHInventory>> GetOHInventory()
        {
            var request = new GetOHInventoryRequest();

            try
            {
                StatusResponse<List<OHInventory>> result = await ApiClient.Dispatch(request);
                return result.Content;
            }
            catch (Exception err)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetOHInventory", err.ToString(), "Ok");
                return null;
            }
        }
    }
}
