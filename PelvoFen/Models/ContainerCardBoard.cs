/*
 * Holds cardboard detail rows in an ObservableCollection, so additions and removals notify bound
 * lists. Each row carries a label, an optional length, width and quantity, and a BOM type.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using static PelvoFen.Api.Requests.CreateContainerRequest;

namespace PelvoFen.Models
{
    public class ContainerCardboard
    {
        public ObservableCollection<CardboardDetail> CardboardDetails { get; set; } = new ObservableCollection<CardboardDetail>();
        public class CardboardDetail : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public string labelText { get; set; }
            public decimal? lengthInches { get; set; }
            public decimal? widthInches { get; set; }
            public int? quantity { get; set; }
            public InventoryBomType bomType { get; set; }
        }
    }
}
