/*
 * Each setter stores the value and then calls OnPropertyChanged with the property's name, so a
 * bound row redraws when its selection state changes. The event is raised even when the new value
 * equals the old one. Item has no notification, so replacing it does not update bindings.
 */
using PelvoFen.Models;

namespace PelvoFen.Api.ViewModels
{
    /// <summary>
    /// Wraps a list item with whether it is selected, can be selected and who selected it.
    /// </summary>
    public class SelectableData<T> : BaseModel
    {
        private bool isSelected;
        /// <summary>
        /// A new wrapper starts selectable until IsSelectable is set to false.
        /// </summary>
        private bool isSelectable = true;
        private string selectedBy;

        public T Item { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                isSelectable = value;
                OnPropertyChanged(nameof(IsSelectable));
            }
        }

        public string SelectedBy
        {
            get => selectedBy;
            set
            {
                selectedBy = value;
                OnPropertyChanged(nameof(SelectedBy));
            }
        }
    }
}
