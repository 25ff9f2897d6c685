/*
 * Edits one batch detail line for a batch header. The page loads wood and cardboard raw material
 * lists, lets the user pick a material type, a raw material and a whole-or-units mode, then saves
 * the detail through InventoryReceivingHelper and leaves the page. The constructor starts one of
 * two BindPage overloads: one prepares a new detail, the other restores the choices stored in an
 * existing detail. The material type and unit type setters raise no change notice, so each tap
 * handler follows a type change with RefreshMaterialScreen or RefreshUnitsScreen to update the
 * colour and visibility properties derived from them.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalInventoryTransactionEdit : ContentPage
    {
        /// <summary>
        /// Null until a material button is tapped or an existing detail is restored.
        /// </summary>
        private MaterialType? _selectedMaterialType;
        public MaterialType? SelectedMaterialType
        {
            get => _selectedMaterialType;
            set
            {
                _selectedMaterialType = value;
            }
        }

        private bool materialSelected;
        /// <summary>
        /// Setting this to any value also clears SelectedRawMaterial, so every
        /// RefreshMaterialScreen call drops the current raw material choice.
        /// </summary>
        public bool MaterialSelected
        {
            get => materialSelected;
            set
            {
                materialSelected = value;
                SelectedRawMaterial = null;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as Whole, so a new detail begins in whole mode.
        /// </summary>
        private UnitType? _selectedUnitType = UnitType.Whole;
        public UnitType? SelectedUnitType
        {
            get => _selectedUnitType;
            set
            {
                _selectedUnitType = value;
            }
        }

        /// <summary>
        /// The chosen button gets the blue hex colour and the other gets Gray; with no material
        /// type chosen, both are Gray.
        /// </summary>
        public string WoodButtonBackgroundColor => SelectedMaterialType == MaterialType.Wood ? "#2196f3" : "Gray";

        public string CardboardButtonBackgroundColor => SelectedMaterialType == MaterialType.Cardboard ? "#2196f3" : "Gray";

        public bool WoodRawMaterialVisible => SelectedMaterialType == MaterialType.Wood ? true : false;

        public bool CardboardRawMaterialVisible => SelectedMaterialType == MaterialType.Cardboard ? true : false;

        public string WholeButtonBackgroundColor => SelectedUnitType == UnitType.Whole ? "#2196f3" : "Gray";

        public string UnitButtonBackgroundColor => SelectedUnitType == UnitType.Units ? "#2196f3" : "Gray";

        private RawMaterials woodRawMaterials;
        public RawMaterials WoodRawMaterials
        {
            get => woodRawMaterials;
            set
            {
                woodRawMaterials = value;
                OnPropertyChanged();
            }
        }

        private RawMaterials cardboardRawMaterials;
        public RawMaterials CardboardRawMaterials
        {
            get => cardboardRawMaterials;
            set
            {
                cardboardRawMaterials = value;
                OnPropertyChanged();
            }
        }

        private RawMaterials.Material selectedRawMaterial;
        /// <summary>
        /// Each assignment runs SetUnit, which can change SelectedUnitType, before the change
        /// notice is raised.
        /// </summary>
        public RawMaterials.Material SelectedRawMaterial
        {
            get => selectedRawMaterial;
            set
            {
                selectedRawMaterial = value;
                SetUnit(selectedRawMaterial);
                OnPropertyChanged();
            }
        }

        private bool quantityVisible;
        public bool QuantityVisible
        {
            get => quantityVisible;
            set
            {
                quantityVisible = value;
                OnPropertyChanged();
            }
        }

        private bool memoVisible;
        public bool MemoVisible
        {
            get => memoVisible;
            set
            {
                memoVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True in units mode whatever the material type, while the cardboard units fields also
        /// require Cardboard, so cardboard in units mode shows both sets.
        /// </summary>
        public bool WoodUnitsVisible => SelectedUnitType == UnitType.Units ? true : false;

        public bool CardboardUnitsVisible => SelectedUnitType == UnitType.Units && SelectedMaterialType == MaterialType.Cardboard ? true : false;

        public bool costVisible;
        public bool CostVisible
        {
            get => costVisible;
            set
            {
                costVisible = value;
                OnPropertyChanged();
            }
        }

        private BatchHeader batchHeader;
        public BatchHeader BatchHeader
        {
            get => batchHeader;
            set
            {
                batchHeader = value;
                OnPropertyChanged();
            }
        }

        private BatchDetail batchDetail;
        public BatchDetail BatchDetail
        {
            get => batchDetail;
            set
            {
                batchDetail = value;
                OnPropertyChanged();
            }
        }

        public PhysicalInventoryTransactionEdit(BatchHeader batch, BatchDetail batchDetail)
        {
            InitializeComponent();

            // A null detail means a new line for the batch; otherwise the given detail is edited
            // in place.
            if (batchDetail == null)
            {
                BindPage(batch.id);
            }
            else
            {
                BindPage(batchDetail);
            }

            // Assigned after BindPage has started; BindPage does not read BatchHeader, but the tap
            // handlers and the save do.
            BatchHeader = batch;
        }

        /// <summary>
        /// These are async void, so the constructor doesn't wait for them. BatchDetail stays null
        /// until both material lists have loaded, and a Save tap before then does nothing.
        /// </summary>
        async private void BindPage(int batchId)
        {
            await FillRawMaterials();
            // Only batchId is set here; SaveTapped sends a detail whose id is 0 as an add rather
            // than an update.
            BatchDetail = new BatchDetail
            {
                batchId = batchId
            };
        }

        async private void BindPage(BatchDetail batchDetail)
        {
            await FillRawMaterials();
            BatchDetail = batchDetail;

            // The detail's inventoryId is looked up in the wood list first; a match makes the
            // detail wood, otherwise it is treated as cardboard even when the cardboard list has
            // no match and SelectedRawMaterial stays null.
            SelectedRawMaterial = WoodRawMaterials.Containers.FirstOrDefault(x => x.id == BatchDetail.inventoryId);

            if (SelectedRawMaterial != null)
            {
                SelectedMaterialType = MaterialType.Wood;

                // For wood, a positive lengthin alone selects units; for cardboard, both widthin
                // and lengthin must be positive, so a cardboard detail with lengthin 12 and
                // widthin 0 is set to Whole here.
                if (batchDetail.lengthin > 0)
                {
                    SelectedUnitType = UnitType.Units;
                }
                else
                {
                    SelectedUnitType = UnitType.Whole;
                }
            }
            else
            {
                SelectedRawMaterial = CardboardRawMaterials.Containers.FirstOrDefault(x => x.id == BatchDetail.inventoryId);
                SelectedMaterialType = MaterialType.Cardboard;

                if (batchDetail.widthin > 0 && batchDetail.lengthin > 0)
                {
                    SelectedUnitType = UnitType.Units;
                }
                else
                {
                    SelectedUnitType = UnitType.Whole;
                }
            }

            // RefreshMaterialScreen sets MaterialSelected, which clears SelectedRawMaterial, so
            // the match is held here and assigned back afterwards; that reassignment runs SetUnit
            // again, which sets the unit type from the material description.
            RawMaterials.Material temp = SelectedRawMaterial;

            RefreshMaterialScreen();
            SelectedRawMaterial = temp;

            RefreshUnitsScreen();
        }

        /// <summary>
        /// Loads the wood list and then the cardboard list, one after the other; each assignment
        /// raises its own change notice.
        /// </summary>
        async private System.Threading.Tasks.Task FillRawMaterials()
        {
            RawMaterialHelper materialHelper = new RawMaterialHelper();

            WoodRawMaterials = await materialHelper.GetWoodRawMaterials();
            CardboardRawMaterials = await materialHelper.GetCardboardRawMaterials();
        }

        /// <summary>
        /// Because RefreshMaterialScreen clears SelectedRawMaterial, switching material type
        /// discards the raw material picked so far, while the unit type stays as it was.
        /// </summary>
        private void WoodTapped(object sender, EventArgs e)
        {
            this.IsBusy = true;
            SetCostVisible();
            SelectedMaterialType = MaterialType.Wood;
            RefreshMaterialScreen();
            RefreshUnitsScreen();
            this.IsBusy = false;
        }

        private void CardboardTapped(object sender, EventArgs e)
        {
            this.IsBusy = true;
            SetCostVisible();
            SelectedMaterialType = MaterialType.Cardboard;
            RefreshMaterialScreen();
            RefreshUnitsScreen();
            this.IsBusy = false;
        }

        /// <summary>
        /// Cost is shown, and required by ValidateData, only when the batch type description is
        /// exactly "Delivery". It is set only from the material taps, so a detail opened for edit
        /// keeps CostVisible false until a material button is tapped.
        /// </summary>
        private void SetCostVisible()
        {
            CostVisible = BatchHeader.BatchTypeDescription == "Delivery";
        }

        /// <summary>
        /// Shows the quantity and memo fields, marks a material as chosen, and re-announces the
        /// four properties derived from SelectedMaterialType.
        /// </summary>
        private void RefreshMaterialScreen()
        {
            QuantityVisible = true;
            MemoVisible = true;
            MaterialSelected = true;

            OnPropertyChanged(nameof(WoodButtonBackgroundColor));
            OnPropertyChanged(nameof(CardboardButtonBackgroundColor));
            OnPropertyChanged(nameof(WoodRawMaterialVisible));
            OnPropertyChanged(nameof(CardboardRawMaterialVisible));
        }

        private void WholeTapped(object sender, EventArgs e)
        {
            this.IsBusy = true;
            SelectedUnitType = UnitType.Whole;
            RefreshUnitsScreen();
            this.IsBusy = false;
        }

        private void UnitTapped(object sender, EventArgs e)
        {
            this.IsBusy = true;
            SelectedUnitType = UnitType.Units;
            RefreshUnitsScreen();
            this.IsBusy = false;
        }

        /// <summary>
        /// Chooses the unit mode from the material's description by calling the tap handlers
        /// directly with null arguments. A description containing "Partial" switches to units, and
        /// any other description switches to whole. A null material leaves the mode unchanged.
        /// </summary>
        private void SetUnit(RawMaterials.Material material)
        {
            if (material != null)
            {
                if (material.description.Contains("Partial"))
                {
                    UnitTapped(null, null);
                }
                else
                {
                    WholeTapped(null, null);
                }
            }
        }

        /// <summary>
        /// Re-announces the properties derived from SelectedUnitType; CardboardUnitsVisible also
        /// depends on SelectedMaterialType.
        /// </summary>
        private void RefreshUnitsScreen()
        {
            OnPropertyChanged(nameof(WholeButtonBackgroundColor));
            OnPropertyChanged(nameof(UnitButtonBackgroundColor));
            OnPropertyChanged(nameof(WoodUnitsVisible));
            OnPropertyChanged(nameof(CardboardUnitsVisible));
        }

        private async void CancelTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async private void SaveTapped(object sender, EventArgs e)
        {
            if (BatchDetail == null)
            {
                return;
            }

            this.IsBusy = true;

            // ValidateData returns an empty string when nothing is wrong, so any other text is a
            // list of errors shown in one alert.
            string ValidationMessage = ValidateData();

            if (ValidationMessage != "")
            {
                await Application.Current.MainPage.DisplayAlert("Error", ValidationMessage, "Ok");
                this.IsBusy = false;
                return;
            }

            InventoryReceivingHelper receivingHelper = new InventoryReceivingHelper();

            // An id of 0 marks a detail not yet stored. Such a detail is added with the selected
            // material and the header's batchDate as its entry date. A stored detail gets only its
            // inventoryId refreshed before the update call.
            if (BatchDetail.id == 0)
            {
                BatchDetail.inventoryId = SelectedRawMaterial.id;
                BatchDetail.dateEntered = BatchHeader.batchDate;

                StatusResponse status = await receivingHelper.AddDetailRecord(BatchDetail);
                this.IsBusy = false;

                // The page is popped only when the helper returns a status; a null status leaves
                // the user on the page with no message.
                if (status != null)
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                BatchDetail.inventoryId = selectedRawMaterial.id;

                StatusResponse status = await receivingHelper.UpdateDetailRecord(BatchDetail);
                this.IsBusy = false;

                if (status != null)
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }

            this.IsBusy = false;
        }

        /// <summary>
        /// Collects every failing check rather than stopping at the first, with each message ending
        /// in a newline. For example, no raw material plus a zero cost on a delivery batch yields
        /// two lines.
        /// </summary>
        private string ValidateData()
        {
            string error = "";

            if (SelectedRawMaterial == null)
            {
                error += "Raw Material Must Be Selected" + Environment.NewLine;
            }

            if (SelectedUnitType == null)
            {
                error += "Unit Type Must Be Selected" + Environment.NewLine;
            }

            // Cost is checked only while the cost field is visible, and a value of zero counts as
            // missing.
            if (CostVisible && BatchDetail.cost == 0)
            {
                error += "Cost Must Be Specified" + Environment.NewLine;
            }

            return error;
        }

        /// <summary>
        /// Puts the cursor at the start and selects the entry's full text length, or an empty
        /// selection when Text is null. The change is queued on the main thread, so it runs after
        /// this handler returns rather than inside it.
        /// </summary>
        private void SelectText(object sender, EventArgs e)
        {
            Entry entry = (Entry)sender;

            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }
    }
}
