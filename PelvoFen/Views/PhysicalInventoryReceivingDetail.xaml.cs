/*
 * Shows one inventory receiving batch and lets the user add, edit, delete and process its
 * transactions. The constructor keeps only the batch id. Each OnAppearing reloads the batch and
 * on-hand inventory through InventoryReceivingHelper, copies endOH onto matching details, then
 * publishes BatchHeader for binding. The edit and delete commands take a BatchDetail as their
 * parameter. The picker's date is written into the batch date when the picker form closes and
 * again just before processing.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalInventoryReceivingDetail : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and reused for every reload, so returning from the edit page
        /// shows fresh data.
        /// </summary>
        int batchId;
        BatchSingle batchHeader;

        public Command EditTransactionCommand { get; }
        public Command DeleteTransactionCommand { get; }

        /// <summary>
        /// BindPage fills the backing field first and assigns this property last, so bindings
        /// refresh after OnHand values are set.
        /// </summary>
        public BatchSingle BatchHeader
        {
            get { return batchHeader; }
            set
            {
                batchHeader = value;
                OnPropertyChanged(nameof(BatchHeader));
            }
        }

        bool processBatchVisible;
        /// <summary>
        /// True only when the loaded batch type description is "Delivery".
        /// </summary>
        public bool ProcessBatchVisible
        {
            get { return processBatchVisible; }
            set
            {
                processBatchVisible = value;
                OnPropertyChanged(nameof(ProcessBatchVisible));
            }
        }

        public PhysicalInventoryReceivingDetail(BatchCreateReturn batchHeader)
        {
            InitializeComponent();

            batchId = batchHeader.batchId;

            EditTransactionCommand = new Command(EditTransaction);
            DeleteTransactionCommand = new Command(DeleteTransaction);

            // The page is its own binding source, so XAML binds straight to these commands and
            // properties.
            BindingContext = this;

            DateTimePicker.OnFormClosed += SelectedDateChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await BindPage(batchId);
        }

        private async Task BindPage(int batchId)
        {
            InventoryReceivingHelper helper = new InventoryReceivingHelper();

            batchHeader = await helper.GetBatch(batchId);
            var inventory = await helper.GetOHInventory();
            
            // Details with no matching inventory id keep their existing OnHand value.
            foreach (var item in batchHeader.batch.details)
            {
                // If several inventory rows share an id, the first one wins.
                var inv = inventory.FirstOrDefault(x => x.id == item.inventoryId);
                if (inv != null)
                {
                    item.OnHand = inv.endOH;
                }
            }

            ProcessBatchVisible = batchHeader.batch.BatchTypeDescription == "Delivery";
            BatchHeader = batchHeader;
        }

        private async void CompleteBatchTapped(object sender, System.EventArgs e)
        {
            IsBusy = true;

            TimeZoneHelper timeZoneHelper = new TimeZoneHelper();

            var action = await Application.Current.MainPage.DisplayActionSheet("Continue to process batch?", "Cancel", null, new string[] { "Ok" });
            // Cancel or dismissing the sheet returns something other than "Ok", so the batch is
            // left unprocessed.
            if (action == "Ok")
            {
                BatchHeader.batch.batchDate = DateTimePicker.SelectedDate;
                InventoryReceivingHelper helper = new InventoryReceivingHelper();
                StatusResponse response = await helper.ProcessBatch(BatchHeader.batch);
                if(response != null)
                {
                    IsBusy = false;
                }

                // The page is popped whether or not a response came back.
                await Navigation.PopAsync();
            }

            IsBusy = false;
        }

        private async void SuspendBatchTapped(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void AddNewTransactionTapped(object sender, System.EventArgs e)
        {
            // A null detail opens the edit page to create a new transaction.
            await Navigation.PushAsync(new PhysicalInventoryTransactionEdit(BatchHeader.batch, null));
        }

        private async void EditTransaction(object parameters)
        {
            BatchDetail transaction = (BatchDetail)parameters;
            await Navigation.PushAsync(new PhysicalInventoryTransactionEdit(BatchHeader.batch, transaction));
        }

        private async void DeleteTransaction(object parameters)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Are you sure you want to delete this transaction?", "Cancel", null, new string[] { "Ok" });
            if (action == "Ok")
            {
                InventoryReceivingHelper helper = new InventoryReceivingHelper();
                BatchDetail transaction = (BatchDetail)parameters;

                // The response is not checked, and the page reloads either way.
                StatusResponse response = await helper.DeleteDetailRecord(transaction.id);
                await BindPage(batchId);
            }
        }

        private void SelectedDateChanged(object sender, EventArgs e)
        {
            // This cast requires the picker to raise FormClosedEventArgs.
            var args = (Controls.DateTimePicker.FormClosedEventArgs)e;
            BatchHeader.batch.batchDate = args.SelectedDate;
        }
    }
}
