/*
 * Holds editable wood rows for a container build in an ObservableCollection. Each WoodDetail
 * raises PropertyChanged from the setters of Material, LengthInches, WidthInches and Quantity, so
 * edits reach bound entry fields. labelText and bomType are plain auto-properties and notify
 * nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static PelvoFen.Api.Requests.CreateContainerRequest;

namespace PelvoFen.Models
{
    public class ContainerWood
    {
        public ObservableCollection<WoodDetail> WoodDetails { get; set; } = new ObservableCollection<WoodDetail>();
        public class WoodDetail : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The backing fields are nullable, so an unfilled entry reads as null rather than
            /// zero.
            /// </summary>
            RawMaterials.Material material;
            decimal? lengthInches;
            decimal? widthInches;
            /// <summary>
            /// Quantity is a double while the inch values are decimals, so any code that combines
            /// them needs an explicit conversion.
            /// </summary>
            double? quantity;
            public string labelText { get; set; }
            public RawMaterials.Material Material 
            {
                get => material;
                set 
                {
                    material = value;
                    OnPropertyChanged("Material");
                }
            }
            public decimal? LengthInches 
            {
                get => lengthInches;
                set 
                {                    
                    lengthInches = value;
                    OnPropertyChanged("LengthInches");
                }
            }
            public decimal? WidthInches
            {
                get => widthInches;
                set 
                {
                    widthInches = value;
                    OnPropertyChanged("WidthInches");
                }
            }
            public double? Quantity
            {
                get => quantity;
                set 
                {
                    quantity = value;
                    OnPropertyChanged("Quantity");
                }
            }
            public InventoryBomType bomType { get; set; }
            /// <summary>
            /// Shared by the four notifying setters. The null-conditional call skips raising the
            /// event when nothing has subscribed.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
