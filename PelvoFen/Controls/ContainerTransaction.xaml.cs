/*
 * A Xamarin.Forms view that lets the user pick a whole or partial unit for a bound
 * bill-of-materials item and then raise an add-item event for it. The constructor creates the unit
 * and add-item commands and makes the control itself the binding source for its XAML content.
 * UnitTapped shows an action sheet of unit descriptions, stores the choice on the item's
 * inventory, and sets which quantity, length and width fields are visible from the transaction
 * type and the item description. AddItemTapped requires a unit to be chosen first, then raises
 * OnAddItem with a quantity that depends on the chosen unit's id.
 */
using System.Linq;
using PelvoFen;
using PelvoFen.Models;
using static PelvoFen.Models.Container;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ContainerTransaction :ContentView {
		public Command UnitCommand { get; }
		public Command AddItemCommand { get; }
		public Command DeleteItemCommand { get; }
		/// <summary>
		/// Two-way and with no change callback, so replacing the item does not reset any unit
		/// chosen earlier.
		/// </summary>
		public static readonly BindableProperty ContainerBOMProperty =
			BindableProperty.Create ("ContainerBOM", typeof (Bom), typeof (ContainerTransaction), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

		/// <summary>
		/// Two-way; the value decides which visibility rules UnitTapped applies.
		/// </summary>
		public static readonly BindableProperty TransactionTypeProperty =
			BindableProperty.Create ("WoodShopMaterialTransactionType", typeof (WoodShopMaterialTransactionType), typeof (ContainerTransaction), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

		public WholePartialUnitTypes WholePartials { get; set; } = new WholePartialUnitTypes ();

		private WholePartialUnit unit;

		/// <summary>
		/// Not a bindable property, so the setter raises the change notification itself.
		/// </summary>
		public WholePartialUnit Unit { get => unit; set { unit = value; OnPropertyChanged ("Unit"); } }

		public Bom ContainerBOM {
			get => (Bom)GetValue (ContainerBOMProperty);
			set => SetValue (ContainerBOMProperty, value);
		}

		public WoodShopMaterialTransactionType TransactionType {
			get => (WoodShopMaterialTransactionType)GetValue (TransactionTypeProperty);
			set => SetValue (TransactionTypeProperty, value);
		}

		public ContainerTransaction () {
			InitializeComponent ();
			UnitCommand = new Command (UnitTapped);
			OnPropertyChanged ("UnitCommand");
			AddItemCommand = new Command (AddItemTapped);
			OnPropertyChanged ("AddItemCommand");
			// Binding the inner Content instead of this leaves the control's own BindingContext
			// inherited from its parent, so the page can still bind ContainerBOM and
			// TransactionType.
			Content.BindingContext = this;
		}

		private void SelectText (object sender, FocusEventArgs e) {
			Entry e1 = (Entry)sender;

			// Selection is queued on the main thread so it is applied after the focus event has
			// finished, rather than inside the handler.
			this.Dispatcher.BeginInvokeOnMainThread (() =>
			{
				e1.CursorPosition = 0;
				// Null text gives a selection length of 0.
				e1.SelectionLength = e1.Text?.Length ?? 0;
			});
		}

		public event AddItem OnAddItem;

		public class AddItemEventArgs :System.EventArgs {
			public Bom Item { get; set; }
			public int Quantity { get; set; }
		}

		public delegate void AddItem (object sender, AddItemEventArgs e);

		private async void UnitTapped (object parameter) {
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> ();

			foreach (WholePartialUnit u in WholePartials.WholePartialUnits) {
				names.Add (u.description);
			}

			var action = await Application.Current.MainPage.DisplayActionSheet ("Select", "Cancel", null, names.ToArray ());
			string answer = action;
			// The answer is compared with the cancel label passed to the action sheet just above.
			if (answer != "Cancel") {
				// FirstOrDefault stores null when no description matches, and picks the first unit
				// when descriptions repeat.
				ContainerBOM.inventoryItem.inventory.WholePartialUnit = WholePartials.WholePartialUnits.FirstOrDefault (x => x.description == answer);
				// For returns, Partial shows quantity and length, and adds width only for
				// descriptions containing "Wall". Any other unit shows only quantity, whatever the
				// description.
				if (TransactionType == WoodShopMaterialTransactionType.Returned) {
					if (answer == "Partial") {
						if (ContainerBOM.inventoryItem.inventory.description.Contains ("Wall")) {
							ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = true;
							ContainerBOM.inventoryItem.inventory.LengthVisible = true;
							ContainerBOM.inventoryItem.inventory.WidthVisible = true;
						} else {
							ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = true;
							ContainerBOM.inventoryItem.inventory.LengthVisible = true;
							ContainerBOM.inventoryItem.inventory.WidthVisible = false;
						}
					} else {
						if (ContainerBOM.inventoryItem.inventory.description.Contains ("Wall")) {
							ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = true;
							ContainerBOM.inventoryItem.inventory.LengthVisible = false;
							ContainerBOM.inventoryItem.inventory.WidthVisible = false;
						} else {
							ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = true;
							ContainerBOM.inventoryItem.inventory.LengthVisible = false;
							ContainerBOM.inventoryItem.inventory.WidthVisible = false;
						}
					}
				} else {
					// For other transaction types, Partial hides all three fields and any other
					// unit shows only quantity.
					if (answer == "Partial") {
						ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = false;
						ContainerBOM.inventoryItem.inventory.LengthVisible = false;
						ContainerBOM.inventoryItem.inventory.WidthVisible = false;
					} else {
						ContainerBOM.inventoryItem.inventory.QuantityFieldVisible = true;
						ContainerBOM.inventoryItem.inventory.LengthVisible = false;
						ContainerBOM.inventoryItem.inventory.WidthVisible = false;
					}
				}
			}
		}

		private async void AddItemTapped (object parameter) {
			// Null means no unit has been stored yet, or the last answer matched no description.
			if (ContainerBOM.inventoryItem.inventory.WholePartialUnit == null) {
				await Application.Current.MainPage.DisplayAlert ("Error", "Specify unit first", "Ok");
			} else {
				if (OnAddItem != null) {
					// If the unit id is 0, the event carries the item's pre-usage quantity, so a
					// value of 12 is sent as 12; any other id sends 1. With no subscribers,
					// nothing is raised.
					if (ContainerBOM.inventoryItem.inventory.WholePartialUnit.id == 0) {
						OnAddItem (this, new AddItemEventArgs () { Item = ContainerBOM, Quantity = ContainerBOM.inventoryItem.inventory.PreUsageInventoryQuantity });
					} else {
						OnAddItem (this, new AddItemEventArgs () { Item = ContainerBOM, Quantity = 1 }); 
					}
				}
			}
		}
	}
}
