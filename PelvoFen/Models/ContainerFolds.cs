/*
 * Keeps fold entries in an ObservableCollection, so adding or removing folds updates bound lists.
 * Each fold has an optional height and width in inches and a BOM type.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using static PelvoFen.Api.Requests.CreateContainerRequest;

namespace PelvoFen.Models
{
    public class ContainerFolds
    {
        public ObservableCollection<Fold> Folds { get; set; } = new ObservableCollection<Fold>();
        public class Fold : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            public decimal? heightInches { get; set; }
            public decimal? widthInches { get; set; }
            public InventoryBomType bomType { get; set; }
        }
    }
}
