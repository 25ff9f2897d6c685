/*
 * A content view for recording a return against an inventory transaction. It binds its XAML to
 * itself and shows or hides the quantity, length and width entries depending on the chosen whole
 * or partial unit. Setting SelectedUnitType calls UnitSelected, which reads InventoryTransaction's
 * description, so the transaction must be bound before a non-whole unit is chosen. When a watched
 * label's text contains "Partial", the whole unit is dropped, the partial unit is selected, and
 * WholePartialsEnabled is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using PelvoFen.Models;
using Newtonsoft.Json;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnTransaction : ContentView
    {
        public Command UnitCommand { get; }

        public WholePartialUnitTypes WholePartials
        {
            get
            {
                return wholePartials;
            }
            set
            {
                wholePartials = value;
                OnPropertyChanged("WholePartials");
            }
        }
        WholePartialUnitTypes wholePartials = new WholePartialUnitTypes();

        public bool WholePartialsEnabled
        {
            get
            {
                return wholePartialsEnabled;
            }
            set
            {
                wholePartialsEnabled = value;
                OnPropertyChanged("WholePartialsEnabled");
            }
        }
        /// <summary>
        /// Starts true and is only cleared by DescriptionSet, which has no path that sets it back.
        /// </summary>
        bool wholePartialsEnabled = true;

        WholePartialUnit selectedUnitType;
        public WholePartialUnit SelectedUnitType
        {
            get
            {
                return selectedUnitType;
            }
            set
            {
                selectedUnitType = value;
                // UnitSelected runs before the change notice, so the visibility flags are already
                // updated when bindings react. It reads unit.id, so the value must not be null.
                UnitSelected(selectedUnitType);
                OnPropertyChanged("SelectedUnitType");
            }
        }

        /// <summary>
        /// Two-way binding, so changes made here flow back to the bound source. The default is
        /// null.
        /// </summary>
        public static readonly BindableProperty InventoryTransactionProperty =
       BindableProperty.Create("InventoryTransaction", typeof(Transaction), typeof(ReturnTransaction), null, BindingMode.TwoWay);
 
        public Transaction InventoryTransaction
        {
            get { return (Transaction)GetValue(InventoryTransactionProperty); }
            set {
                SetValue(InventoryTransactionProperty, value);
            }
        }

        public bool QuantityVisible { get { return quantityVisible; } set { quantityVisible = value; OnPropertyChanged("QuantityVisible"); } }
        bool quantityVisible;
        public bool lengthVisible;
        public bool LengthVisible { get { return lengthVisible; } set { lengthVisible = value; OnPropertyChanged("LengthVisible"); } }
        public bool widthVisible;
        public bool WidthVisible { get { return widthVisible; } set { widthVisible = value; OnPropertyChanged("WidthVisible"); } }

        public ReturnTransaction()
        {
            InitializeComponent();
            UnitCommand = new Command(UnitTapped);
            OnPropertyChanged("UnitCommand");
            // Pointing the binding context at the control itself lets the XAML bind directly to
            // these properties.
            BindingContext = this;
        }

        void SelectText(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            // The selection is queued on the main thread so it applies after the focus handling.
            // When the text is null, the selection length is 0.
            Dispatcher.BeginInvokeOnMainThread(() => {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }

        void UnitSelected(WholePartialUnit unit)
        {
            // The whole unit (id 0) turns quantity on and hides the length and width entries.
            if (unit.id == 0)//full only
            {
                QuantityVisible = true;
                LengthVisible = false;
                WidthVisible = false;
            }
            else
            {
                // The "Wall" match is case-sensitive. Walls show width as well as length, while
                // other items show only length. A null transaction or description throws here.
                if (InventoryTransaction.InventoryDescription.Contains("Wall"))//walls
                {
                    QuantityVisible = true;
                    LengthVisible = true;
                    WidthVisible = true;
                }
                else
                {
                    QuantityVisible = true;
                    LengthVisible = true;
                    WidthVisible = false;
                }
            }
        }

        async void UnitTapped(object parameter)
        {
            var names = new List<string>();
            foreach (var unit in WholePartials.WholePartialUnits)
            {
                names.Add(unit.description);
            }

            // Shows every unit description with a Cancel button and no destructive button.
            var action = await Application.Current.MainPage.DisplayActionSheet("Select", "Cancel", null, names.ToArray());
        }

        private void SelectPartialUnit(object sender, EventArgs e)
        {
            // Picks the unit by position rather than by id, so the list must hold at least two
            // units.
            SelectedUnitType = WholePartials.WholePartialUnits[1];
        }

        void DescriptionSet(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var label = (Label)sender;
            if(label.Text != null && label.Text.Contains("Partial"))
            {
                // For example, a list with ids 0 and 1 is reduced to id 1. Assigning that unit
                // then runs UnitSelected's non-whole branch.
                WholePartials.WholePartialUnits.Remove(WholePartials.WholePartialUnits.FirstOrDefault(x => x.id == 0));
                SelectedUnitType = WholePartials.WholePartialUnits.FirstOrDefault(x => x.id == 1);

                // Locks the unit choice so the removed whole option cannot be chosen again.
                WholePartialsEnabled = false;
            }
        }
    }
}
