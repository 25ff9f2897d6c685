/*
 * Lets the user record wood material taken or returned for a container against a time study and
 * card header. The constructor builds the grid templates and then starts BindForm, which loads the
 * container's bill of materials (BOM) and opens the Take tab. Switching tabs sets TransactionType,
 * reloads the BOM with its expected pre-usage quantities, and fetches the server transactions of
 * the matching type. Adding or deleting an item calls the inventory service. Adding refetches the
 * active list; deleting removes the row locally. Cancel and Save pop the page and report through
 * OnFormClosed, and Save carries the current Take transactions.
 */
using AutoMapper;
using PelvoFen.Api.Requests;
using static PelvoFen.Controls.ContainerTransaction;
using PelvoFen.Helpers;
using PelvoFen.Models;
using VelveRiaApiHelper;
using Syncfusion.Data.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WoodshopUsage : ContentPage
    {
        /// <summary>
        /// Raised by CancelTapped and SaveTapped after the page is popped, and only when a handler
        /// is attached. Subscribers read FormState, and on save also Materials and TimeStudy.
        /// </summary>
        public event FormClosed OnFormClosed;
        public Command CancelCommand { get; }
        public Command SaveCommand { get; }
        public Command DeleteItemCommand { get; }
        public Command TransactionTypeCommand { get; }
        /// <summary>
        /// Supplies ContainerId, ContainerQty, Id, ACardHeaderId and Packages to the loading,
        /// defaulting and saving steps below.
        /// </summary>
        public EditTimestudyRequest TimeStudy { get; set; }
        private Container selectedContainer;
        /// <summary>
        /// Holds the container after FormatInventoryItems has filtered and enriched its BOM; its id
        /// is sent by AddItemTapped and looked up again by SaveTapped.
        /// </summary>
        public Container SelectedContainer
        {
            get { return selectedContainer; }
            set
            {
                selectedContainer = value;
                OnPropertyChanged(nameof(SelectedContainer));
            }
        }
        private ObservableCollection<Container.Bom> containerTransactions;
        public ObservableCollection<Container.Bom> ContainerTransactions
        {
            get { return containerTransactions; }
            set
            {
                containerTransactions = value;
                OnPropertyChanged(nameof(ContainerTransactions));
            }
        }
        /// <summary>
        /// Overwritten by every GetInventoryTransactions call with a copy of the list just fetched,
        /// whatever its transaction type.
        /// </summary>
        private List<Transaction> SaveTransactions { get; set; }

        private ObservableCollection<Transaction> takeTransactions;
        public ObservableCollection<Transaction> TakeTransactions
        {
            get { return takeTransactions; }
            set
            {
                takeTransactions = value;
                OnPropertyChanged(nameof(TakeTransactions));
                OnPropertyChanged(nameof(ExistingTransactionsVisible));
            }
        }

        /// <summary>
        /// Depends only on TakeTransactions and has no setter, so its change notification is raised
        /// from the TakeTransactions setter.
        /// </summary>
        public bool ExistingTransactionsVisible
        {
            get
            {
                if(TakeTransactions != null && TakeTransactions.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private ObservableCollection<Transaction> returnTransactions;
        public ObservableCollection<Transaction> ReturnTransactions
        {
            get { return returnTransactions; }
            set
            {
                returnTransactions = value;
                OnPropertyChanged(nameof(ReturnTransactions));
            }
        }

        private int buildQuantity;
        public int BuildQuantity
        {
            get { return buildQuantity; }
            set
            {
                buildQuantity = value;
                OnPropertyChanged(nameof(BuildQuantity));
            }
        }

        private string takeBackgroundColor;
        public string TakeBackgroundColor
        {
            get { return takeBackgroundColor; }
            set
            {
                takeBackgroundColor = value;
                OnPropertyChanged(nameof(TakeBackgroundColor));
            }
        }

        private string returnBackgroundColor;
        public string ReturnBackgroundColor
        {
            get { return returnBackgroundColor; }
            set
            {
                returnBackgroundColor = value;
                OnPropertyChanged(nameof(ReturnBackgroundColor));
            }
        }

        public bool takeTransactionsVisible = false;

        public bool TakeTransactionsVisible
        {
            get { return takeTransactionsVisible; }
            set
            {
                takeTransactionsVisible = value;
                OnPropertyChanged(nameof(TakeTransactionsVisible));
            }
        }

        public bool returnTransactionsVisible = false;
        public bool ReturnTransactionsVisible
        {
            get { return returnTransactionsVisible; }
            set
            {
                returnTransactionsVisible = value;
                OnPropertyChanged(nameof(ReturnTransactionsVisible));
            }
        }

        private bool containerTransactionsVisible = false;
        public bool ContainerTransactionsVisible
        {
            get { return containerTransactionsVisible; }
            set
            {
                containerTransactionsVisible = value;
                OnPropertyChanged(nameof(ContainerTransactionsVisible));
            }
        }

        /// <summary>
        /// Planned while the Take tab is active and Returned on the Return tab; it decides which
        /// list AddItemTapped refreshes and DeleteItemTapped edits.
        /// </summary>
        private WoodShopMaterialTransactionType transactionType;
        public WoodShopMaterialTransactionType TransactionType
        {
            get { return transactionType; }
            set
            {
                transactionType = value;
                OnPropertyChanged(nameof(TransactionType));
            }
        }
        /// <summary>
        /// Used to fetch transactions, while AddItemTapped sends TimeStudy.ACardHeaderId to the
        /// server instead.
        /// </summary>
        private int ACardHeaderId { get; set; }


        /// <summary>
        /// The commands are created before InitializeComponent and before BindingContext is set, so
        /// the XAML bindings find them when the page binds to itself.
        /// </summary>
        public WoodshopUsage(EditTimestudyRequest timeStudy, int aCardHeaderId)
        {
            SaveCommand = new Command(SaveTapped);
            CancelCommand = new Command(CancelTapped);
            TransactionTypeCommand = new Command(TransactionTypeTapped);
            DeleteItemCommand = new Command(DeleteItemTapped);

            InitializeComponent();
            // The XAML leaves the BOM row and the Delete cell templates empty; they are built in code.
            ContainerTransactionList.ItemTemplate = CreateContainerTransactionTemplate();
            ((GridTemplateColumn)TakeGrid.Columns.First(x => x.MappingName == "Delete")).CellTemplate = CreateDeleteItemTemplate();
            ((GridTemplateColumn)ReturnGrid.Columns.First(x => x.MappingName == "Delete")).CellTemplate = CreateDeleteItemTemplate();
            TimeStudy = timeStudy;
            ACardHeaderId = aCardHeaderId;
            BuildQuantity = (int)timeStudy.Packages;
            // Binds the XAML to this page's own properties; it is set before BindForm so the
            // change notifications from loading reach the view.
            BindingContext = this;

            // BindForm is async void and is not awaited, so the constructor returns while the
            // container and transactions are still loading.
            BindForm();
        }
        /// <summary>
        /// Loads the container BOM, then switches to the Take tab, which loads the BOM a second
        /// time along with the Take transactions. TransactionTypeTapped is async void and not
        /// awaited, so execution goes on past it at its first await.
        /// </summary>
        private async void BindForm()
        {
            IsBusy = true;

            await GetContainerTransactions();

            TransactionTypeTapped("Take");

            IsBusy = false;
        }
        /// <summary>
        /// Fills InventoryItem on each transaction with one lookup at a time, in order. It changes
        /// the passed response in place and returns that same object.
        /// </summary>
        private async Task<TransactionResponse> AddInventoryItems(TransactionResponse transactions)
        {
            ContainersHelper inventoryHelper = new ContainersHelper();

            foreach (var transaction in transactions.Transactions)
            {
                transaction.InventoryItem = await inventoryHelper.GetInventoryItem(transaction.InventoryId);
            }

            return transactions;
        }
        /// <summary>
        /// For each expected entry that matches a BOM line by inventory id and BOM type, stores the
        /// number of stock pieces needed, rounded up, in PreUsageInventoryQuantity. Unmatched BOM
        /// lines keep their current value.
        /// </summary>
        private async void DefaultQuantities(List<PreUsageExpected> expected, ObservableCollection<Container.Bom> containerBOM)
        {

            foreach (PreUsageExpected item in expected)
            {
                foreach (Container.Bom bom in containerBOM)
                {
                    if (item.inventoryId == bom.inventoryItem.inventory.id && item.typeId == bom.bomTypeId)
                    {
                        // A zero or negative used length would make the division below
                        // meaningless, so the whole method stops here.
                        if(bom.inchesUsedLength> 0)
                        {
                            // Number of whole used lengths one stock piece yields; the cast drops
                            // the fraction, so a 96-inch board at 36 inches used gives 2.67 and
                            // becomes 2.
                            int inventorUsedPerPackage = (int)(bom.inventoryItem.inventory.length / bom.inchesUsedLength);
                            if (inventorUsedPerPackage > 0)
                            {
                                // Total used lengths for the batch: a BOM quantity of 3 with
                                // ContainerQty 5 gives 15.
                                int packagesPreUsagetCount = Convert.ToInt32(bom.quantity * TimeStudy.ContainerQty);

                                // Decimal division keeps the fraction: 15 used lengths at 2 per
                                // stock piece gives 7.5 pieces.
                                decimal inventoryPerPackageCount = (decimal)packagesPreUsagetCount / inventorUsedPerPackage;
                                int inventoryPerPackageCountInt = Convert.ToInt32(inventoryPerPackageCount);
                                // Equal only when the division came out whole, for example 14 / 2
                                // = 7, which is stored as is.
                                if (inventoryPerPackageCount == inventoryPerPackageCountInt)
                                {
                                    bom.inventoryItem.inventory.PreUsageInventoryQuantity = Convert.ToInt32(inventoryPerPackageCount);
                                }
                                else
                                {
                                    // Rounds a fractional count up, so 7.5 becomes 8 and a partial
                                    // piece still counts as a whole one.
                                    bom.inventoryItem.inventory.PreUsageInventoryQuantity = (int)inventoryPerPackageCount + 1;
                                }
                            }
                            else
                            {
                                // The return leaves both loops, so the remaining expected items
                                // get no default once a stock piece yields no whole used length.
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops BOM types by work center, then loads the inventory item for each remaining line by
        /// rawMaterialId. It also sets that item's extendedDescription from the BOM types table.
        /// Every remaining bomTypeId must exist in that table, since Description is read from
        /// FirstOrDefault's result. It changes the passed container and returns it.
        /// </summary>
        private async Task<Container> FormatInventoryItems(Container containerBOMs)
        {
            // The wood cutting work center keeps B, C, D, E and F lines. Every other work center
            // keeps G, H and the E/F line types excluded here, and both drop ECoreThickness.
            if (App.DeviceInfoData.WorkCenter.Id == App.WoodCutting)
            {
                containerBOMs.bom = containerBOMs.bom.Where(x => x.bomTypeId != (int)BOMType.ECoreThickness).Where(x => x.bomTypeId != (int)BOMType.EFSubLine).Where(x => x.bomTypeId != (int)BOMType.EFMainLine).Where(x => x.bomTypeId != (int)BOMType.G).Where(x => x.bomTypeId != (int)BOMType.H).ToList();
            }
            else
            {
                containerBOMs.bom = containerBOMs.bom.Where(x => x.bomTypeId != (int)BOMType.ECoreThickness).Where(x => x.bomTypeId != (int)BOMType.B).Where(x => x.bomTypeId != (int)BOMType.E).Where(x => x.bomTypeId != (int)BOMType.C).Where(x => x.bomTypeId != (int)BOMType.D).Where(x => x.bomTypeId != (int)BOMType.F).ToList();
            }

            ContainersHelper containerHelper = new ContainersHelper();
            InventoryBOMTypesTable bomTypesTable = new InventoryBOMTypesTable();
            foreach (var inventoryItem in containerBOMs.bom)
            {
                inventoryItem.inventoryItem = await containerHelper.GetInventoryItem(inventoryItem.rawMaterialId);

                inventoryItem.inventoryItem.inventory.extendedDescription = bomTypesTable.InventoryBOMTypes.FirstOrDefault(x => x.Id == inventoryItem.bomTypeId).Description;

            }
            return containerBOMs;
        }
        /// <summary>
        /// PopAsync is not awaited, so the Cancel event is raised while the navigation is still
        /// running.
        /// </summary>
        private void CancelTapped(object parameter)
        {
            Navigation.PopAsync();
            if (OnFormClosed != null)
            {
                OnFormClosed(this, new FormClosedEventArgs { FormState = FormState.Cancel });
            }

        }

        /// <summary>
        /// Waits for the page to pop, then sends only the Take transactions, never the Return ones,
        /// as the saved materials.
        /// </summary>
        private async void SaveTapped(object parameter)
        {
            await Navigation.PopAsync();
            if (OnFormClosed != null)
            {
                ContainersHelper containerHelper = new ContainersHelper();
                var container = await containerHelper.GetContainer(SelectedContainer.id);

                var config = new MapperConfiguration(cfg => cfg.CreateMap<Container, Container>());
                var mapper = config.CreateMapper();
                var tempContainer = mapper.Map<Container>(container);


                TransactionResponse saveTransactions = new TransactionResponse();
                // Copies TakeTransactions into a plain list for the event payload, so later
                // changes to the bound collection do not alter it.
                saveTransactions.Transactions = new List<Transaction>(TakeTransactions);
                OnFormClosed(this, new FormClosedEventArgs { FormState = FormState.Saved, Materials = saveTransactions, TimeStudy = this.TimeStudy });
            }
        }

        /// <summary>
        /// Focus handler that selects the whole entry text. It is queued on the main thread so it
        /// runs after the focus event is handled, and null text selects nothing.
        /// </summary>
        private void SelectText(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }

        /// <summary>
        /// Posts one material built from the tapped BOM item and quantity. It then reloads the
        /// active list from the server instead of adding the row locally, so the grid shows the ids
        /// the server assigned.
        /// </summary>
        private async void AddItemTapped(object sender, AddItemEventArgs e)
        {
            IsBusy = true;
            InventoryReceivingHelper inventoryReceivingHelper = new InventoryReceivingHelper();

            List<WoodShopMaterial> materialsToSave = new List<WoodShopMaterial>();

            materialsToSave.Add(new WoodShopMaterial
            {
                InventoryId = e.Item.inventoryItem.inventory.id,
                IsPartial = e.Item.inventoryItem.inventory.WholePartialUnit.id == 1,
                TransactionTypeId = (int)TransactionType,
                Length = e.Item.inventoryItem.inventory.length,
                Width = e.Item.inventoryItem.inventory.width,
                Quantity = e.Quantity
            });

            await inventoryReceivingHelper.AddWoodShopUsage(SelectedContainer.id, TimeStudy.ContainerQty, TimeStudy.Id, TimeStudy.ACardHeaderId, App.DeviceInfoData.WorkCenter.Id, materialsToSave);

            switch (TransactionType)
            {
                case WoodShopMaterialTransactionType.Planned:
                    TakeTransactions = await GetInventoryTransactions(TransactionType, TimeStudy, ACardHeaderId);
                 break;
                case WoodShopMaterialTransactionType.Returned:
                    ReturnTransactions = await GetInventoryTransactions(TransactionType, TimeStudy, ACardHeaderId);
                    break;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Maps the enum to the server's type strings, Planned to Used and Returned to Returned. It
        /// fetches every transaction for the card header and work center, keeps the matching type
        /// and attaches inventory items. Any other enum value keeps the empty string and matches
        /// only transactions with an empty type.
        /// </summary>
        private async Task<ObservableCollection<Transaction>> GetInventoryTransactions(WoodShopMaterialTransactionType transactionType, EditTimestudyRequest timeStudy, int aCardHeaderId)
        {
            string stringTransactionType = "";

            InventoryReceivingHelper inventoryReceivingHelper = new InventoryReceivingHelper();
            switch (transactionType)
            {
                case WoodShopMaterialTransactionType.Planned:
                    stringTransactionType = "Used";
                    break;
                case WoodShopMaterialTransactionType.Returned:
                    stringTransactionType = "Returned";
                    break;
            }

            var transactions = await inventoryReceivingHelper.GetInventoryTransactionsByACardHeaderId(aCardHeaderId, App.DeviceInfoData.WorkCenter.Id);

            transactions.Transactions = transactions.Transactions.Where(x => x.TransactionType == stringTransactionType).ToList();
            transactions = await AddInventoryItems(transactions);

            SaveTransactions = new List<Transaction>(transactions.Transactions);
            return new ObservableCollection<Transaction>(transactions.Transactions);
        }

        /// <summary>
        /// Any TransactionType other than Planned is treated as the Return list. The row is found
        /// by Id, so a transaction that is no longer in the list leaves it as it was.
        /// </summary>
        private async void DeleteItemTapped(object parameters)
        {
            IsBusy = true;
            var transaction = (Transaction)parameters;
            InventoryReceivingHelper inventoryReceivingHelper = new InventoryReceivingHelper();
            ObservableCollection<Transaction> deleteTransactions;

            if (TransactionType == WoodShopMaterialTransactionType.Planned)
            {
                deleteTransactions = TakeTransactions;
            }
            else
            {
                deleteTransactions = ReturnTransactions;
            }

            bool success = await inventoryReceivingHelper.DeleteWoodShopUsage(transaction.Id);

            deleteTransactions.Remove((deleteTransactions.FirstOrDefault(x => x.Id == transaction.Id)));


            // Assigning a new collection runs the property setter, so the grid and
            // ExistingTransactionsVisible get their change notifications.
            if (TransactionType == WoodShopMaterialTransactionType.Planned)
            {
                TakeTransactions = new ObservableCollection<Transaction>(deleteTransactions);
            }
            else
            {
                ReturnTransactions = new ObservableCollection<Transaction>(deleteTransactions);
            }


            IsBusy = false;
        }

        /// <summary>
        /// Expects "Take" or "Return". Each reloads the container BOM and then the list for that
        /// type. Any other string changes nothing but ContainerTransactionsVisible and IsBusy.
        /// </summary>
        private async void TransactionTypeTapped(object parameters)
        {
            IsBusy = true;
            switch ((string)parameters)
            {
                case "Take":
                    TakeBackgroundColor = "Green";
                    ReturnBackgroundColor = App.BlueColor;

                    TakeTransactionsVisible = true;
                    ReturnTransactionsVisible = false;
                    TransactionType = WoodShopMaterialTransactionType.Planned;
                    await GetContainerTransactions();
                    TakeTransactions = await GetInventoryTransactions(WoodShopMaterialTransactionType.Planned, TimeStudy, ACardHeaderId);
                    break;
                case "Return":
                    TakeBackgroundColor = App.BlueColor;
                    ReturnBackgroundColor = "Green";

                    TakeTransactionsVisible = false;
                    ReturnTransactionsVisible = true;
                    TransactionType = WoodShopMaterialTransactionType.Returned;
                    await GetContainerTransactions();
                    ReturnTransactions = await GetInventoryTransactions(WoodShopMaterialTransactionType.Returned, TimeStudy, ACardHeaderId);
                    break;
                default:
                    break;
            }
            ContainerTransactionsVisible = true;


            IsBusy = false;
        }

        /// <summary>
        /// A null ContainerId becomes 0 through GetValueOrDefault. When no container comes back,
        /// SelectedContainer and ContainerTransactions keep their earlier values.
        /// </summary>
        private async Task GetContainerTransactions()
        {
            ContainersHelper containerHelper = new ContainersHelper();
            var container = await containerHelper.GetContainer(TimeStudy.ContainerId.GetValueOrDefault());
            if (container != null)
            {
                SelectedContainer = await FormatInventoryItems(container);
                var preTransactions = await containerHelper.GetPreUsageExpected(TimeStudy.ContainerId.GetValueOrDefault(), TimeStudy.ContainerQty);
                InventoryReceivingHelper inventoryReceivingHelper = new InventoryReceivingHelper();
                // DefaultQuantities has no await inside, so it runs to completion before
                // ContainerTransactions is assigned on the next line.
                DefaultQuantities(preTransactions, new ObservableCollection<Container.Bom>(SelectedContainer.bom));
                ContainerTransactions = new ObservableCollection<Container.Bom>(SelectedContainer.bom);
            }
        }
    }
}
