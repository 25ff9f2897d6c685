/*
 * Requests the wood and cardboard raw-material lists and records inventory transactions through
 * ApiClient.Dispatch. Each method builds its request and awaits the dispatch. On any exception it
 * shows the full exception text in an alert on the current main page instead of throwing. The
 * fetch methods then return null, and UpdateInventory just completes.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using VelveRiaApiHelper.Models.Response;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class RawMaterialHelper
    {
        public async Task<RawMaterials> GetWoodRawMaterials()
        {
            GetRawMaterialsWoodRequest request = new GetRawMaterialsWoodRequest();

            try
            {
                // Resuming on the captured context means the catch block's alert is shown from the
                // context the call started on.
                StatusResponse<RawMaterials> response = await ApiClient.Dispatch<RawMaterials>(request).ConfigureAwait(true);

                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetWoodRawMaterials", ex.ToString(), "Ok");
            }

            // This is reached only after an exception, so null means the fetch failed and the
            // alert was already shown.
            return null;
        }

        public async Task<RawMaterials> GetCardboardRawMaterials()
        {
            GetRawMaterialsCardboardRequest request = new GetRawMaterialsCardboardRequest();

            try
            {
                StatusResponse<RawMaterials> response = await ApiClient.Dispatch<RawMaterials>(request).ConfigureAwait(true);

                return response.Content;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error - GetCardboardRawMaterials", ex.ToString(), "Ok");
            }

            return null;
        }

        public async Task UpdateInventory(int inventoryId, decimal quantity, string memo, int? aCardHeaderId, DateTime transactionDate, int transactionTypeId)
        {
            // Each parameter maps one to one onto the request, and a null aCardHeaderId is passed
            // through as null.
            UpdateInventoryRequest request = new UpdateInventoryRequest()
            {
                Inventory_Id = inventoryId,
                DateEntered = transactionDate,
                Memo = memo,
                TransactionTypeId = transactionTypeId,
                TransactionQty = quantity,
                ACardHeaderId = aCardHeaderId
            };

            try
            {
                StatusResponse<NoContentResponse> response = await ApiClient.Dispatch<NoContentResponse>(request).ConfigureAwait(true);

                return;
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the returned task completes normally whether
                // or not the update succeeded.
                await Application.Current.MainPage.DisplayAlert("Error - UpdateInventory", ex.ToString(), "Ok");
            }

            return;
        }
    }
}
