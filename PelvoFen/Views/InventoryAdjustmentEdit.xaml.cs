/*
 * Edit page for one inventory adjustment: the user picks a raw material type (Wood or Cardboard),
 * a material loaded for that type, a transaction type and a quantity, and can add a length and
 * width in feet and inches. One constructor starts a new transaction and the other edits an
 * existing one, reloading its stored type and material. Saving validates the inputs, copies the
 * choices onto the transaction, computes a quantity in inches, pops the page and raises
 * OnFormClosed; cancelling pops and raises it with Cancel. The unitType field decides both which
 * size fields show and how that quantity is computed.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryAdjustmentEdit : ContentPage
    {
        /// <summary>
        /// Raised after the page has been popped, by both SaveTapped and CancelTapped, so a
        /// subscriber sees the page already closed.
        /// </summary>
        public event FormClosed OnFormClosed;

        /// <summary>
        /// Bound command whose parameter picks the size mode: 0 selects whole pieces, and any other
        /// number selects entered dimensions (see UnitTypeTapped).
        /// </summary>
        public Command UnitTypeCommand { get; set; }

        //ComboBox Properties
        private List<string> rawMaterialTypes;
        public List<string> RawMaterialTypes
        {
            get { return rawMaterialTypes; }
            set
            {
                rawMaterialTypes = value;
                OnPropertyChanged(nameof(RawMaterialTypes));
            }
        }

        private string rawMaterialType;
        public string RawMaterialType
        {
            get { return rawMaterialType; }
            set
            {
                rawMaterialType = value;
                OnPropertyChanged(nameof(RawMaterialType));
            }
        }

        private RawMaterials rawMaterials;
        public RawMaterials RawMaterials
        {
            get { return rawMaterials; }
            set
            {
                rawMaterials = value;
                OnPropertyChanged(nameof(RawMaterials));
            }
        }

        private RawMaterials.Material rawMaterial;
        public RawMaterials.Material RawMaterial
        {
            get { return rawMaterial; }
            set
            {
                rawMaterial = value;
                OnPropertyChanged(nameof(RawMaterial));
            }
        }

        private List<string> transactionTypes;
        public List<string> TransactionTypes
        {
            get { return transactionTypes; }
            set
            {
                transactionTypes = value;
                OnPropertyChanged(nameof(TransactionTypes));
            }
        }

        private string transactionType;
        public string TransactionType
        {
            get { return transactionType; }
            set
            {
                transactionType = value;
                OnPropertyChanged(nameof(TransactionType));
            }
        }

        /// <summary>
        /// Computed and without a setter, so bindings only refresh when GetRawMaterials or
        /// UnitTypeTapped raise PropertyChanged for it by name.
        /// </summary>
        public bool LengthVisible
        {
            get { return unitType == UnitType.Unit; }
        }

        /// <summary>
        /// Width only applies to cardboard, so this needs both the dimensions mode and the
        /// Cardboard type; wood uses a length alone.
        /// </summary>
        public bool WidthVisible
        {
            get { return unitType == UnitType.Unit && RawMaterialType == "Cardboard"; }
        }

        private InventoryAdjustmentTransaction transaction;
        public InventoryAdjustmentTransaction Transaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                OnPropertyChanged(nameof(Transaction));
            }
        }

        private GetAcardBillingResponse ACardRecord;
        /// <summary>
        /// Added for a new transaction and Updated for an edit; it is passed back through
        /// FormClosedEventArgs on save.
        /// </summary>
        private FormState formState;
        /// <summary>
        /// Starts as Whole, which is the enum default, and GetRawMaterials resets it to Whole on
        /// every material load.
        /// </summary>
        private UnitType unitType;

        private int? lengthFeet;
        public int? LengthFeet
        {
            get { return lengthFeet; }
            set
            {
                lengthFeet = value;
                OnPropertyChanged(nameof(LengthFeet));
            }
        }

        private int? lengthInches;
        public int? LengthInches
        {
            get { return lengthInches; }
            set
            {
                lengthInches = value;
                OnPropertyChanged(nameof(LengthInches));
            }
        }
        private int? widthFeet;
        public int? WidthFeet
        {
            get { return widthFeet; }
            set
            {
                widthFeet = value;
                OnPropertyChanged(nameof(WidthFeet));
            }
        }

        private int? widthInches;
        public int? WidthInches
        {
            get { return widthInches; }
            set
            {
                widthInches = value;
                OnPropertyChanged(nameof(WidthInches));
            }
        }

        public enum FormState
        {
            Added,
            Updated,
            Cancel
        }
        private enum UnitType
        {
            Whole,
            Unit
        }

        private int _transactionTypeId;

        /// <summary>
        /// New transaction. _transactionTypeId is stored before BindPage, because BindPage reads it
        /// to preselect the transaction type.
        /// </summary>
        public InventoryAdjustmentEdit(int transactionTypeId)
        {
            InitializeComponent();
            _transactionTypeId = transactionTypeId;
            BindPage();
            Transaction = new InventoryAdjustmentTransaction();
            Transaction.ACard = new AcardBillingResponse();
            Transaction.AdjustmentQuantity = 0;
            // The setter already notified on assignment, but ACard and AdjustmentQuantity are set
            // afterwards, so bindings are told again to reread the nested values.
            OnPropertyChanged(nameof(Transaction));
            UnitTypeCommand = new Command(UnitTypeTapped);
            // Here the command is created after InitializeComponent, so the view is notified
            // explicitly; the edit constructor creates it before the page is built instead.
            OnPropertyChanged(nameof(UnitTypeCommand));
            formState = FormState.Added;
        }

        /// <summary>
        /// Edit of an existing transaction. _transactionTypeId stays 0 here, so BindPage presets
        /// nothing and InitializeTransaction shows the stored transaction type.
        /// </summary>
        public InventoryAdjustmentEdit(InventoryAdjustmentTransaction transacion)
        {
            UnitTypeCommand = new Command(UnitTypeTapped);
            InitializeComponent();
            BindPage();
            Transaction = transacion;
            InitializeTransaction();
            formState = FormState.Updated;
        }

        private void BindPage()
        {
            //ComboBox properties
            rawMaterialTypes = new List<string>()
            {
                "Wood",
                "Cardboard"
            };
            // Reassigning through the property raises PropertyChanged so the pickers pick up the
            // lists just placed in the backing fields.
            RawMaterialTypes = rawMaterialTypes;
            transactionTypes = new List<string>()
            {
                "Return",
                "Remove"
            };
            TransactionTypes = transactionTypes;

            // Any other id leaves TransactionType null, and CheckForErrors then requires the user
            // to pick one.
            if (_transactionTypeId ==5)//REMOVE
            {
                TransactionType = transactionTypes[1];
            }
            OnPropertyChanged(nameof(Transaction));                       
        }

        /// <summary>
        /// async void, so the constructor returns before the materials arrive; RawMaterial is
        /// chosen only after GetRawMaterials completes. If no material matches the stored
        /// InventoryId, FirstOrDefault leaves RawMaterial null.
        /// </summary>
        private async void InitializeTransaction()
        {
            TransactionType = Transaction.TransactionType;
            // The type picker's SelectedIndexChanged is detached while the stored type is shown,
            // so the materials are loaded once, here, and the stored material stays picked.
            RawMaterialTypePicker.SelectedIndexChanged -= RawMaterialTypeSelected;
            RawMaterialType = Transaction.RawMaterialType;
            RawMaterialTypePicker.SelectedIndexChanged += RawMaterialTypeSelected;
            await GetRawMaterials();
            RawMaterial = RawMaterials.Containers.FirstOrDefault(x => x.id == Transaction.InventoryId);
        }

        private async void RawMaterialTypeSelected(object sender, EventArgs e)
        {
            await GetRawMaterials();
        }

        /// <summary>
        /// Each load goes back to whole pieces and hides both size fields, so switching type never
        /// keeps dimensions entered for the other type. A RawMaterialType other than the two cases
        /// leaves RawMaterials as it was.
        /// </summary>
        private async Task GetRawMaterials()
        {
            IsBusy = true;
            var rawMaterialsHelper = new RawMaterialHelper();
            unitType = UnitType.Whole;
            OnPropertyChanged(nameof(LengthVisible));
            OnPropertyChanged(nameof(WidthVisible));
            switch (RawMaterialType)
            {
                case "Wood":
                    RawMaterials = await rawMaterialsHelper.GetWoodRawMaterials();
                    break;
                case "Cardboard":
                    RawMaterials = await rawMaterialsHelper.GetCardboardRawMaterials();
                    break;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Pops first and then reports Cancel; the event carries no Transaction.
        /// </summary>
        private async void CancelTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
            OnFormClosed?.Invoke(this, new FormClosedEventArgs()
            {
                FormState = FormState.Cancel
            });
        }

        /// <summary>
        /// Validation runs before anything is copied, so a failed save leaves the transaction
        /// unchanged and the page open.
        /// </summary>
        private async void SaveTapped(object sender, EventArgs e)
        {
            IsBusy = true;

            var errorMessages = await CheckForErrors();
            if (!string.IsNullOrEmpty(errorMessages))
            {
                await DisplayAlert("Error", errorMessages, "Ok");
                IsBusy = false;
                return;
            }

            Transaction.RawMaterialDescription = RawMaterial.description;
            Transaction.InventoryId = RawMaterial.id;
            Transaction.TransactionType = TransactionType;
            Transaction.RawMaterialType = RawMaterialType;
            // Whole pieces use the material's stored size. Example: wood, quantity 3, length 96
            // gives 288; cardboard, quantity 2, length 40, width 30 gives 2400.
            if (unitType == UnitType.Whole)
            {
                if (RawMaterialType == "Wood")
                {
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * ((decimal)RawMaterial.length);
                }
                else
                {

                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * ((decimal)RawMaterial.length) * ((decimal)RawMaterial.width);
                }
            }
            else
            {
                // Feet and inches are folded into inches, with a blank field counted as 0.
                // Example: 2 ft 6 in gives l = 30, so quantity 4 yields 120; cardboard with width
                // 2 ft 0 in (w = 24) and quantity 2 yields 2 × 30 × 24 = 1440.
                if (RawMaterialType == "Wood")
                {
                    var l = ((LengthFeet ?? 0) * 12) + (LengthInches ?? 0);
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * l;
                }
                else
                {
                    var l = ((LengthFeet ?? 0) * 12) + (LengthInches ?? 0);
                    var w = ((WidthFeet ?? 0) * 12) + (WidthInches ?? 0);
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * l * w;
                }
            }
            // The page is popped before the event is raised, and IsBusy is cleared only after the
            // handlers have run.
            await Navigation.PopAsync();
            OnFormClosed?.Invoke(this, new FormClosedEventArgs()
            {
                FormState = formState,
                Transaction = Transaction
            });
            IsBusy = false;
        }

        /// <summary>
        /// Collects every failing rule instead of stopping at the first, each message ending in a
        /// newline; an empty string means the form is valid.
        /// </summary>
        private async Task<string> CheckForErrors()
        {
            var errorMessage = "";
            var acardHelper = new ACardHelper();

            if (RawMaterialType == null)
            {
                errorMessage += $"Raw Material Type must be specified.{Environment.NewLine}";
            }

            if (RawMaterial == null)
            {
                errorMessage += $"Raw Material must be specified.{Environment.NewLine}";
            }

            if (TransactionType == null)
            {
                errorMessage += $"Transaction Type must be specified.{Environment.NewLine}";
            }

            if (Transaction.AdjustmentQuantity == 0)
            {
                errorMessage += $"Quantity must be specified.{Environment.NewLine}";
            }
            // Size checks apply only while the fields are visible, so whole-piece saves skip them.
            // The feet and inches are summed: 0 ft 6 in passes, but both blank or both 0 fail.
            if (LengthVisible)
            {
                if (((LengthFeet ?? 0) + (LengthInches ?? 0)) == 0)
                {
                    errorMessage += $"L-Ft and L-In must be specified.{Environment.NewLine}";
                }
            }
            if (WidthVisible)
            {
                if (((WidthFeet ?? 0) + (WidthInches ?? 0)) == 0)
                {
                    errorMessage += $"W-Ft and W-In must be specified.{Environment.NewLine}";
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Focus handler for entries that selects the whole text. The selection is queued onto the
        /// main thread rather than set inside the focus handler; a null Text selects nothing.
        /// </summary>
        private void SelectText(object sender, FocusEventArgs e)
        {
            IsBusy = true;
            var _entry = (Entry)sender;
            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                _entry.CursorPosition = 0;
                _entry.SelectionLength = _entry.Text != null ? _entry.Text.Length : 0;
            });
            IsBusy = false;
        }

        private void UnitTypeTapped(object parameter)
        {
            // Convert.ToInt32 accepts a number or a numeric string from the binding, and a null
            // parameter converts to 0, which selects whole pieces.
            unitType = (Convert.ToInt32(parameter) == 0) ? UnitType.Whole : UnitType.Unit;
            OnPropertyChanged(nameof(LengthVisible));
            OnPropertyChanged(nameof(WidthVisible));
        }

        /// <summary>
        /// Transaction is set only on save; for Cancel it stays null.
        /// </summary>
        public class FormClosedEventArgs : System.EventArgs
        {
            public FormState FormState { get; set; }
            public InventoryAdjustmentTransaction Transaction { get; set; }
        }

        public delegate void FormClosed(object sender, FormClosedEventArgs e);
    }
}
