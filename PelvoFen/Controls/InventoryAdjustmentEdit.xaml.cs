/*
 * Edits one inventory adjustment transaction: the user picks a raw material type, which loads the
 * matching material list, then picks a material, a transaction type and a quantity, and can enter
 * a length, plus a width for cardboard. One constructor starts a new transaction in the Added
 * state, and the other takes an existing transaction, copies its type fields and reloads materials
 * so the saved material is selected again, in the Updated state. Saving validates the inputs,
 * writes the selections back to Transaction, computes AdjustmentQuantityInches and raises
 * OnFormClosed with the state and transaction. Property setters raise OnPropertyChanged so the
 * XAML bindings refresh.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Platform;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryAdjustmentEdit : ContentView
    {
        /// <summary>
        /// Raised by CancelTapped and SaveTapped, and only when a handler is attached.
        /// </summary>
        public event FormClosed OnFormClosed;

        /// <summary>
        /// Bound in XAML. A parameter that converts to 0 selects whole pieces, and any other
        /// integer selects entered dimensions.
        /// </summary>
        public Command UnitTypeCommand { get; set; }

        private List<string> rawMaterialTypes;
        public List<string> RawMaterialTypes
        {
            get { return rawMaterialTypes;  }
            set
            {
                rawMaterialTypes = value;
                OnPropertyChanged("RawMaterialTypes");  
            }
        }

        private string rawMaterialType;
        public string RawMaterialType
        {
            get { return rawMaterialType; }
            set
            {
                rawMaterialType = value;
                OnPropertyChanged("RawMaterialType");
            }
        }

        private RawMaterials rawMaterials;
        public RawMaterials RawMaterials
        {
            get { return rawMaterials; }
            set
            {
                rawMaterials = value;
                OnPropertyChanged("RawMaterials");
            }
        }

        private RawMaterials.Material rawMaterial;
        public RawMaterials.Material RawMaterial
        {
            get { return rawMaterial; }
            set
            {
                rawMaterial = value;
                OnPropertyChanged("RawMaterial");
            }
        }

        private List<string> transactionTypes;
        public List<string> TransactionTypes
        {
            get { return transactionTypes;  }
            set
            {
                transactionTypes = value;
                OnPropertyChanged("TransactionTypes");
            }
        }

        private string transactionType;
        public string TransactionType
        {
            get { return transactionType; }
            set
            {
                transactionType = value;
                OnPropertyChanged("TransactionType");
            }
        }

        private InventoryAdjustmentTransaction transaction;
        public InventoryAdjustmentTransaction Transaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                OnPropertyChanged("Transaction");
            }
        }

        private PelvoFen.Api.Responses.GetAcardBillingResponse ACardRecord;

        private FormState formState;
        /// <summary>
        /// Whole takes the dimensions from the selected material, while Unit takes the length and
        /// width the user enters.
        /// </summary>
        private enum UnitType
        {
            Whole,
            Unit
        }
        private UnitType unitType;
        /// <summary>
        /// Also decides whether CheckForErrors requires a length.
        /// </summary>
        public bool LengthVisible
        {
            get { return unitType == UnitType.Unit; }
        }
        /// <summary>
        /// Width applies only to cardboard in Unit mode. GetRawMaterials raises change notices for
        /// this property when the material type is reloaded.
        /// </summary>
        public bool WidthVisible
        {
            get { return unitType == UnitType.Unit && RawMaterialType == "Cardboard";  }
        }
        private int? lengthFeet;
        public int? LengthFeet
        {
            get { return lengthFeet; }
            set
            {
                lengthFeet = value;
                OnPropertyChanged("LengthFeet");
            }
        }
        private int? lengthInches;
        public int? LengthInches
        {
            get { return lengthInches; }
            set
            {
                lengthInches = value;
                OnPropertyChanged("LengthInches");
            }
        }
        private int? widthFeet;
        public int? WidthFeet
        {
            get { return widthFeet; }
            set
            {
                widthFeet = value;
                OnPropertyChanged("WidthFeet");
            }
        }
        private int? widthInches;
        public int? WidthInches
        {
            get { return widthInches; }
            set
            {
                widthInches = value;
                OnPropertyChanged("WidthInches");
            }
        }

        /// <summary>
        /// Set only by the int constructor, so it stays 0 for an existing transaction. BindPage
        /// preselects "Remove" when it is 5.
        /// </summary>
        int _transactionTypeId;
        bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading= value;
                OnPropertyChanged("IsLoading");
            }
        }

        public InventoryAdjustmentEdit(int transactionTypeId)
        {
            InitializeComponent();

            // Must be assigned before BindPage, which reads it.
            _transactionTypeId = transactionTypeId;
            BindPage();

            // Starts with an empty ACard and a zero quantity, which CheckForErrors rejects until
            // the user enters a quantity.
            Transaction = new InventoryAdjustmentTransaction();
            Transaction.ACard = new Api.Responses.AcardBillingResponse();
            Transaction.AdjustmentQuantity = (decimal)0.0;
            OnPropertyChanged("Transaction");

            UnitTypeCommand = new Command(UnitTypeTapped);
            OnPropertyChanged("UnitTypeCommand");

            formState = FormState.Added;    
        }

        public InventoryAdjustmentEdit(InventoryAdjustmentTransaction transacion)
        {
            InitializeComponent();

            BindPage();

            Transaction = transacion;
            // InitializeTransaction is async void, so the constructor continues at its first
            // await, and RawMaterial is set later, once the materials have loaded.
            InitializeTransaction();

            UnitTypeCommand = new Command(UnitTypeTapped);
            OnPropertyChanged("UnitTypeCommand");

            formState = FormState.Updated;
        }

        private void BindPage()
        {
            // The field is assigned and then passed back through the property, so the setter
            // raises the change notice for the bound picker.
            rawMaterialTypes = new List<string> { "Wood", "Cardboard" };
            RawMaterialTypes = rawMaterialTypes;

            transactionTypes = new List<string> { "Return", "Remove" };
            TransactionTypes = transactionTypes;
            if (_transactionTypeId == 5)
            {
                TransactionType = transactionTypes[1];
            }
            OnPropertyChanged("Transaction");
        }

        /// <summary>
        /// Loads the list for the stored material type and picks the entry whose id equals
        /// Transaction.InventoryId. If no entry matches, RawMaterial becomes null.
        /// </summary>
        private async void InitializeTransaction()
        {
            TransactionType = Transaction.TransactionType;
            RawMaterialType = Transaction.RawMaterialType;
            await GetRawMaterials();

            RawMaterial = RawMaterials.Containers.FirstOrDefault(x => x.id == Transaction.InventoryId);
        }

        /// <summary>
        /// Picker handler that reloads the material list each time a type is chosen.
        /// </summary>
        private async void RawMaterialTypeSelected(object sender, EventArgs e)
        {
            await GetRawMaterials();
        }

        /// <summary>
        /// Each load resets the mode to Whole and hides the dimension entries. A type other than
        /// Wood or Cardboard leaves RawMaterials unchanged. IsLoading covers the fetch.
        /// </summary>
        private async Task GetRawMaterials()
        {
            IsLoading = true;
            var helper = new RawMaterialHelper();

            unitType = UnitType.Whole;
            this.OnPropertyChanged("LengthVisible");
            this.OnPropertyChanged("WidthVisible");
            switch (RawMaterialType)
            {
                case "Wood":
                    RawMaterials = await helper.GetWoodRawMaterials();
                    break;
                case "Cardboard":
                    RawMaterials = await helper.GetCardboardRawMaterials();
                    break;
            }
            IsLoading = false;
        }

        /// <summary>
        /// A cancel sends no transaction, so handlers should expect Transaction to be null.
        /// </summary>
        private async void CancelTapped(object sender, EventArgs e)
        {
            if (OnFormClosed != null)
                OnFormClosed(this, new FormClosedEventArgs { FormState = FormState.Cancel });
        }

        private async void SaveTapped(object sender, EventArgs e)
        {
            IsLoading = true;
            // Validation runs before anything is written to Transaction, so a rejected save leaves
            // it as it was.
            var errorMessage = await CheckForErrors();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                await Application.Current.MainPage.DisplayAlert("Error", errorMessage, "Ok");
                IsLoading = false;
                return;
            }

            // CheckForErrors has already required RawMaterial, so it is not null here.
            Transaction.RawMaterialDescription = RawMaterial.description;
            Transaction.InventoryId = RawMaterial.id;
            Transaction.TransactionType = TransactionType;
            Transaction.RawMaterialType = RawMaterialType;
            // Whole pieces are multiplied by the catalogue dimensions. For example, 2 pieces of
            // wood with length 96 give 192, and 3 cardboard sheets of 48 by 40 give 3 × 48 × 40 =
            // 5760.
            if (unitType == UnitType.Whole)
            {
                if (RawMaterialType == "Wood")
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * (decimal)RawMaterial.length;
                else
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * (decimal)RawMaterial.length * (decimal)RawMaterial.width;
            }
            else
            {
                if (RawMaterialType == "Wood")
                {
                    // Feet and inches combine into inches, and an empty entry counts as 0. For
                    // example, 2 ft 6 in gives 30, so a quantity of 4 gives 120.
                    var length = ((LengthFeet ?? 0) * 12) + (LengthInches ?? 0);
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * length;
                }
                else
                {
                    // Area in square inches. For example, 1 ft by 2 ft 3 in gives 12 × 27 = 324,
                    // which is then multiplied by the quantity.
                    var length = ((LengthFeet ?? 0) * 12) + (LengthInches ?? 0);
                    var width = ((WidthFeet ?? 0) * 12) + (WidthInches ?? 0);
                    Transaction.AdjustmentQuantityInches = Transaction.AdjustmentQuantity * length * width;
                }
            }

            // formState is Added or Updated, depending on which constructor built the form.
            if (OnFormClosed != null)
                OnFormClosed(this, new FormClosedEventArgs { FormState = formState, Transaction = Transaction });

            IsLoading = false;
        }

        /// <summary>
        /// Gathers every failed check, one message per line. An empty string means the input is
        /// valid.
        /// </summary>
        private async Task<string> CheckForErrors()
        {
            string error = "";
            var acardHelper = new ACardHelper();

            if (RawMaterialType == null)
                error += "Raw Material Type must be specified." + Environment.NewLine;
            if (RawMaterial == null)
                error += "Raw Material must be specified." + Environment.NewLine;
            if (TransactionType == null)
                error += "Transaction Type must be specified." + Environment.NewLine;
            if (Transaction.AdjustmentQuantity == 0)
                error += "Quantity must be specified." + Environment.NewLine;
            if (LengthVisible)
            {
                // Fails only when feet and inches add up to 0, for example when both are left
                // empty.
                if ((LengthFeet ?? 0) + (LengthInches ?? 0) == 0)
                    error += "L-Ft and L-In must be specified." + Environment.NewLine;
            }
            if (WidthVisible)
            {
                if ((WidthFeet ?? 0) + (WidthInches ?? 0) == 0)
                    error += "W-Ft and W-In must be specified." + Environment.NewLine;
            }

            return error;
        }

        /// <summary>
        /// Focus handler that selects an entry's whole text, so typing replaces it. The selection
        /// is queued on the main thread, and IsLoading is set back to false before that queued work
        /// runs.
        /// </summary>
        private void SelectText(object sender, FocusEventArgs e)
        {
            IsLoading = true;
            Entry entry = (Entry)sender;
            Dispatcher.BeginInvokeOnMainThread(() => {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
            IsLoading = false;
        }

        private void UnitTypeTapped(object parameter)
        {
            // For example, a parameter of "0" gives Whole and "1" gives Unit. A parameter that
            // cannot be converted to an integer throws.
            unitType = Convert.ToInt32(parameter) == 0 ? UnitType.Whole : UnitType.Unit;
            OnPropertyChanged("LengthVisible");
            OnPropertyChanged("WidthVisible");
        }

        /// <summary>
        /// Reported through FormClosedEventArgs so handlers can tell an add, an update and a cancel
        /// apart.
        /// </summary>
        public enum FormState
        {
            Added,
            Updated,
            Cancel
        }

        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        /// <summary>
        /// Transaction is set only on save, not on cancel.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public InventoryAdjustmentTransaction Transaction { get; set; }
        }
    }
}
