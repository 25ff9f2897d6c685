/*
 * Empty view model that adds nothing to BaseViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.ViewModels
{
    class TimeStudyListViewModel : BaseViewModel
    {
        public TimeStudyListViewModel()
        {
        }
        
    }
}
