/*
 * Edits one Container.Bom wood line in place. The pickers and entries write straight into the
 * object set as Wood, and ShowWood copies that object's values back into the views.
 * BomTypePicker's items are fixed in the constructor, filtered by material. MaterialPicker's items
 * come from Woods, which may be set before or after Wood, so both setters call ShowWood. Quantity
 * edits also refresh TotalLabel, and removing the line is left to the host through OnDeleteItem.
 */
using System;
using System.Globalization;
using System.Linq;
using PelvoFen.Api.Responses;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    /// <summary>
    /// One wood line of a container's bill of materials: its type, wood, pieces per container and
    /// size, with the pieces the whole build needs. Read-only when viewing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WoodControl : ContentView
    {
        public class DeleteItemEventArgs : EventArgs
        {
        }

        public delegate void DeleteItem(object sender, DeleteItemEventArgs e);

        /// <summary>
        /// The args carry nothing, so the host identifies the line to remove by the sender.
        /// </summary>
        public event DeleteItem OnDeleteItem;

        private Container.Bom wood;
        private RawMaterials woods;

        public int BuildQuantity { get; }
        public bool IsEditable { get; }

        /// <summary>
        /// The wood materials to pick from.
        /// </summary>
        public RawMaterials Woods
        {
            get => woods;
            set
            {
                woods = value;
                // Setting Woods to null clears the picker's items.
                MaterialPicker.ItemsSource = woods?.Containers;
                ShowWood();
            }
        }

        /// <summary>
        /// The line being edited; edits are written to it as they are made.
        /// </summary>
        public Container.Bom Wood
        {
            get => wood;
            set
            {
                wood = value;
                ShowWood();
            }
        }

        public WoodControl(int buildQuantity, int packageQuantity, bool isReadOnly) : this(buildQuantity, isReadOnly, "Wood")
        {
        }

        /// <summary>
        /// A line whose types are those of the given BOM material.
        /// </summary>
        protected WoodControl(int buildQuantity, bool isReadOnly, string bomMaterial)
        {
            BuildQuantity = buildQuantity;
            IsEditable = !isReadOnly;
            // InitializeComponent creates the named views, so it must run before BomTypePicker is
            // touched.
            InitializeComponent();
            // The items are kept as a List because ShowWood casts ItemsSource back to that type;
            // any other collection type here would make that cast throw.
            BomTypePicker.ItemsSource = new GetInventoryBOMTypeResponse().BOMTypes.Where(x => x.Material == bomMaterial).ToList();
        }

        private void ShowWood()
        {
            // With no line set there is nothing to show, and the views keep whatever they held.
            if (wood == null)
                return;
            BomTypePicker.SelectedItem = ((System.Collections.Generic.List<GetInventoryBOMTypeResponse.BOMType>)BomTypePicker.ItemsSource).FirstOrDefault(x => x.Id == wood.bomTypeId);
            // While Woods is unset, the material stays unselected until the Woods setter calls
            // ShowWood again.
            MaterialPicker.SelectedItem = woods?.Containers.FirstOrDefault(x => x.id == wood.rawMaterialId);
            // Formatting with the invariant culture matches the parsing in the change handlers, so
            // 2.5 round-trips with a dot on any device locale.
            QuantityEntry.Text = wood.quantity.ToString(CultureInfo.InvariantCulture);
            LengthEntry.Text = wood.inchesUsedLength.ToString(CultureInfo.InvariantCulture);
            WidthEntry.Text = wood.inchesUsedWidth.ToString(CultureInfo.InvariantCulture);
            ShowTotal();
        }

        private void ShowTotal()
        {
            // Example: quantity 2.5 with BuildQuantity 4 shows 10. Quantity 0.333 with
            // BuildQuantity 3 gives 0.999, which the 0.## format rounds to two places and shows as
            // 1.
            TotalLabel.Text = $"{wood.quantity * BuildQuantity:0.##}";
        }

        private void BomTypeSelected(object sender, EventArgs e)
        {
            if (wood != null && BomTypePicker.SelectedItem is GetInventoryBOMTypeResponse.BOMType type)
                wood.bomTypeId = type.Id;
        }

        private void MaterialSelected(object sender, EventArgs e)
        {
            if (wood != null && MaterialPicker.SelectedItem is RawMaterials.Material material)
                wood.rawMaterialId = material.id;
        }

        private void QuantityChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse, such as an empty entry or a lone "-", leaves the quantity
            // and total unchanged rather than zeroing them. NumberStyles.Number also accepts
            // thousands separators, so "1,000" reads as 1000.
            if (wood != null && decimal.TryParse(e.NewTextValue, NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity))
            {
                wood.quantity = quantity;
                ShowTotal();
            }
        }

        private void LengthChanged(object sender, TextChangedEventArgs e)
        {
            // Length and width do not affect the total, so only the line itself is updated.
            if (wood != null && double.TryParse(e.NewTextValue, NumberStyles.Number, CultureInfo.InvariantCulture, out var length))
                wood.inchesUsedLength = length;
        }

        private void WidthChanged(object sender, TextChangedEventArgs e)
        {
            if (wood != null && double.TryParse(e.NewTextValue, NumberStyles.Number, CultureInfo.InvariantCulture, out var width))
                wood.inchesUsedWidth = width;
        }

        private void DeleteClicked(object sender, EventArgs e)
        {
            OnDeleteItem?.Invoke(this, new DeleteItemEventArgs());
        }
    }
}
