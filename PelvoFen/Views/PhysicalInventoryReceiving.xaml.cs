/*
 * Shows the list of inventory batches and lets the user choose a batch type (physical or
 * receiving) and start a new batch, resume or delete an existing one, or compare two selected
 * rows. Selecting a type sets BatchType, whose setter also raises change notifications for the
 * button colours and the start-enabled flag that are computed from it. Each time the page appears,
 * the list is reloaded from InventoryReceivingHelper. Start and resume both open the detail page
 * with a BatchCreateReturn that carries the batch id. Compare opens the compare page with the rows
 * currently selected in the grid.
 */
using PelvoFen.Helpers;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalInventoryReceiving : ContentPage
    {
        public enum BatchTypes
        {
            Physical = 0,
            Receiving = 1
        }

        public Command ResumeBatchCommand { get; }
        public Command CompareBatchesCommand { get; }
        public Command StartCommand { get; }
        public Command CancelCommand { get; }
        public Command PhysicalCommand { get; }
        public Command ReceivingCommand { get; }
        public Command DeleteBatchCommand { get; }
        /// <summary>
        /// Static, so one instance is shared by every page of this type; StartTapped uses it to get
        /// the server time that is stamped on a new batch.
        /// </summary>
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();

        private BatchTypes? batchType;
        /// <summary>
        /// Null until the user taps a type, so neither type button is highlighted and
        /// StartButtonEnabled is false until then.
        /// </summary>
        public BatchTypes? BatchType
        {
            get
            {
                return batchType;
            }
            set
            {
                batchType = value;

                OnPropertyChanged("BatchType");
                OnPropertyChanged("PhysicalButtonColor");
                OnPropertyChanged("ReceivingButtonColor");
                OnPropertyChanged("StartButtonEnabled");
            }
        }

        public string PhysicalButtonColor
        {
            get
            {
                // A null BatchType compares unequal to both enum values, so both colour getters
                // return "Gray" before any choice is made.
                if (BatchType == BatchTypes.Physical)
                {
                    return "#2196f3";
                }
                else
                {
                    return "Gray";
                }
            }
        }

        public string ReceivingButtonColor
        {
            get
            {
                if (BatchType == BatchTypes.Receiving)
                {
                    return "#2196f3";
                }
                else
                {
                    return "Gray";
                }
            }
        }

        public bool StartButtonEnabled
        {
            get
            {
                if (BatchType != null)
                    return true;
                return false;
            }
        }

        ObservableCollection<Models.BatchHeader> batchesAll;
        public ObservableCollection<Models.BatchHeader> BatchesAll
        {
            get
            {
                return batchesAll;
            }
            set
            {
                batchesAll = value;
                OnPropertyChanged("BatchesAll");
            }
        }

        bool batchesCompareButtonIsVisible;

        public bool BatchesCompareButtonIsVisible
        {
            get
            {
                return batchesCompareButtonIsVisible;
            }
            set
            {
                batchesCompareButtonIsVisible = value;
                OnPropertyChanged("BatchesCompareButtonIsVisible");
            }
        }
        /// <summary>
        /// The command properties are get-only, so they can only be set here, and they are assigned
        /// before InitializeComponent loads the XAML.
        /// </summary>
        public PhysicalInventoryReceiving()
        {
            ResumeBatchCommand = new Command(ResumeBatchTapped);
            CompareBatchesCommand = new Command(CompareBatchesTapped);
            CancelCommand = new Command(CancelTapped);
            StartCommand = new Command(StartTapped);
            PhysicalCommand = new Command(PhysicalTapped);
            ReceivingCommand = new Command(ReceivingTapped);
            DeleteBatchCommand = new Command(DeleteBatchTapped);
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            var helper = new Helpers.InventoryReceivingHelper();
            var batches = await helper.GetBatches();
            // The collection is replaced rather than cleared and refilled, and the setter raises a
            // single BatchesAll notification; because this runs on every appearance, returning
            // from a detail page shows the current list.
            this.BatchesAll = new ObservableCollection<Models.BatchHeader>(batches);
        }

        private void ReceivingTapped(object parameters)
        {
            IsBusy = true;
            BatchType = BatchTypes.Receiving;
            IsBusy = false;
        }

        private void PhysicalTapped(object parameters)
        {
            IsBusy = true;
            BatchType = BatchTypes.Physical;
            IsBusy = false;
        }

        private async void CancelTapped(object parameters)
        {
            await Navigation.PopAsync();
        }

        private async void StartTapped(object parameters)
        {
            IsBusy = true;
            Helpers.InventoryReceivingHelper helper = new Helpers.InventoryReceivingHelper();

            int transactionType;
            // Receiving maps to transaction type 2, and any other value, including Physical, maps
            // to 3.
            if (BatchType == BatchTypes.Receiving)
                transactionType = 2;
            else transactionType = 3;
            // The server time is awaited first, then passed to CreateBatch together with the
            // current user's username.
            Models.BatchCreateReturn batchIdReturn = await helper.CreateBatch(await TimeZoneHelper.GetServerTimeInTimeZone(), transactionType, App.DeviceInfoData.User.username, true);
            // IsBusy is cleared before navigation, so the busy state ends once the batch has been
            // created.
            IsBusy = false;

            await Navigation.PushAsync(new PhysicalInventoryReceivingDetail(batchIdReturn));
        }

        private async void ResumeBatchTapped(object e)
        {
            Models.BatchCreateReturn batchIdReturn = new Models.BatchCreateReturn();
            // Only batchId is set, which lets a resumed batch open the same detail page as a newly
            // created one; a parameter that is not a BatchHeader throws InvalidCastException.
            batchIdReturn.batchId = ((Models.BatchHeader)e).id;

            await Navigation.PushAsync(new PhysicalInventoryReceivingDetail(batchIdReturn));
        }

        private void CompareBatchesTapped(object parameters)
        {
            List<Models.BatchHeader> selectedBatches = new List<Models.BatchHeader>();
            // Copies whatever rows are selected when the command runs into a typed list for the
            // compare page.
            foreach (var item in BatchGrid.SelectedItems)
            {
                selectedBatches.Add((Models.BatchHeader)item);
            }

            PhysicalInventoryReceivingCompare PhysicalInventoryReceivingCompare = new PhysicalInventoryReceivingCompare(selectedBatches);
            // The push is not awaited, so this method returns before navigation completes.
            Navigation.PushAsync(PhysicalInventoryReceivingCompare);
        }

        private async void DeleteBatchTapped(object parameter)
        {
            var answer = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Are you sure you want to delete this batch?", "Cancel", null, new string[] { "Yes", "No" });
            // The sheet returns the text of the chosen button, so "No", "Cancel" or dismissing the
            // sheet all end here without deleting anything.
            if (answer != "Yes")
            {
                return;
            }

            var batch = (Models.BatchHeader)parameter;

            var helper = new InventoryReceivingHelper();
            var status = await helper.DeleteInventoryReceivingBatch(batch.id);
            // The row is removed locally only when the delete call returns a non-null status. The
            // row is looked up by id, so a match is found even when the list holds a different
            // object with that id.
            if(status != null)
            {
                BatchesAll.Remove(BatchesAll.FirstOrDefault(x => x.id == batch.id));
            }
        }

        /// <summary>
        /// Keeps at most two rows selected: when a third row is added, the oldest selection at
        /// index 0 is dropped, so the compare link stays visible with exactly two.
        /// </summary>
        private void BatchSelected(object sender,  GridSelectionChangedEventArgs e)
        {
            //Max of 2 can be selected
            if (BatchGrid.SelectedItems.Count == 3)
            {
                // For example, if rows A and B are selected and C is then added, SelectedItems is
                // [A, B, C], and removing index 0 leaves [B, C].
                BatchGrid.SelectedItems.RemoveAt(0);
                BatchesCompareButtonIsVisible = true;
            }
            else if (BatchGrid.SelectedItems.Count == 2)
            {
                BatchesCompareButtonIsVisible = true;
            }
            else
                BatchesCompareButtonIsVisible = false;
        }
    }
}
