/*
 * Shows one day's inventory transactions for a selected wood raw material, with beginning and
 * ending balances. Changing the date or the material reloads the list through FilterChanged. The
 * constructor stores the server time, and BindPage loads the materials and selects the first one,
 * which triggers the first load. Tapping a transaction opens the woodshop usage page for its time
 * study.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyInventory : ContentPage
    {
        private DateTime currentDate;
        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                currentDate = value;
                // Before BindPage has picked a material there is nothing to filter by, so a date
                // change then only stores the value.
                if (SelectedWoodItem != null)
                    FilterChanged(CurrentDate, SelectedWoodItem);
                OnPropertyChanged();
            }
        }

        private string beginningInventory;
        public string BeginningInventory
        {
            get => beginningInventory;
            set
            {
                beginningInventory = value;
                OnPropertyChanged();
            }
        }

        private string endingInventory;
        public string EndingInventory
        {
            get => endingInventory;
            set
            {
                endingInventory = value;
                OnPropertyChanged();
            }
        }

        private RawMaterials woodItems;
        public RawMaterials WoodItems
        {
            get => woodItems;
            set
            {
                woodItems = value;
                OnPropertyChanged();
            }
        }

        private RawMaterials.Material selectedWoodItem;
        public RawMaterials.Material SelectedWoodItem
        {
            get => selectedWoodItem;
            set
            {
                selectedWoodItem = value;
                // Every assignment reloads transactions for the current date, including the first
                // one made by BindPage.
                FilterChanged(CurrentDate, SelectedWoodItem);
                OnPropertyChanged();
            }
        }

        private ObservableCollection<InventoryTransactions.Detail> inventoryTransactions;
        public ObservableCollection<InventoryTransactions.Detail> InventoryTransactions
        {
            get => inventoryTransactions;
            set
            {
                inventoryTransactions = value;
                OnPropertyChanged();
            }
        }

        public DailyInventory(DateTime serverTime)
        {
            InitializeComponent();
            // These initial texts stay only until FilterChanged replaces them with balances from
            // the loaded transactions.
            BeginningInventory = $"Beginning Inventory: {100}";
            EndingInventory = $"Ending Inventory: {50}";
            // This writes the backing field, bypassing the setter, and raises the notification
            // explicitly so bindings still receive the starting date.
            currentDate = serverTime;
            OnPropertyChanged(nameof(CurrentDate));
            BindPage();
        }

        private async void BindPage()
        {
            var woodHelper = new RawMaterialHelper();
            WoodItems = await woodHelper.GetWoodRawMaterials();
            // Assigning through the property triggers the first FilterChanged. Containers must
            // hold at least one item, or the index throws.
            SelectedWoodItem = WoodItems.Containers[0];
        }

        private void BackTapped(object sender, EventArgs e)
        {
            // This goes through the setter, so stepping a day reloads the list once a material is
            // selected.
            CurrentDate = CurrentDate.AddDays(-1);
        }

        private void ForwardTapped(object sender, EventArgs e)
        {
            CurrentDate = CurrentDate.AddDays(1);
        }

        /// <summary>
        /// Both date arguments end up equal, because every caller passes CurrentDate and the method
        /// also reads CurrentDate itself.
        /// </summary>
        private async void FilterChanged(DateTime currentDate, RawMaterials.Material material)
        {
            var helper = new InventoryReceivingHelper();
            var transactions = await helper.GetInventoryTransactions(material.id, currentDate, CurrentDate);

            // Sorting newest first puts the latest transaction at index 0 and the oldest at the
            // last index.
            InventoryTransactions = new ObservableCollection<InventoryTransactions.Detail>(
                transactions.Details.OrderByDescending(x => x.dateEntered).ToList()
            );

            if (InventoryTransactions.Count > 0)
            {
                // The beginning balance is the oldest transaction's endOH plus its transactionQty;
                // for example, endOH 40 and qty 10 give "Beginning Balance: 50". The ending
                // balance is the newest transaction's endOH.
                BeginningInventory = $"Beginning Balance: {InventoryTransactions[InventoryTransactions.Count-1].endOH + InventoryTransactions[InventoryTransactions.Count-1].transactionQty}";
                EndingInventory = $"Ending Balance: {InventoryTransactions[0].endOH}";
            }
            else
            {
                // A day with no transactions shows zero for both balances.
                BeginningInventory = $"Beginning Balance: 0";
                EndingInventory = $"Ending Balance: 0";
            }
        }

        private async void TransactionTapped(object sender, EventArgs e)
        {
            var tappedEvent = (TappedEventArgs)e;
            var transaction = (InventoryTransactions.Detail)tappedEvent.Parameter;

            var timeStudyHelper = new TimeStudyHelper();
            // A null timestudyId becomes 0 through GetValueOrDefault. The usage page is pushed
            // only when a study comes back.
            var study = await timeStudyHelper.GetTimeStudyById(transaction.timestudyId.GetValueOrDefault());

            if (study != null)
            {
                var wood = new WoodshopUsage(study, study.ACardHeaderId);
                wood.OnFormClosed += UsageClosed;
                await Application.Current.MainPage.Navigation.PushAsync(wood);
            }
        }

        private async void UsageClosed(object sender, EventArgs e)
        {
        }
    }
}
