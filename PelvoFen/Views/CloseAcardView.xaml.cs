/*
 * Loads the data for one selected acard line into a CloseAcardViewModel and binds the page to it.
 * It also lets the user stop the timer on a bound time record and returns to the root page on
 * close.
 */
using PelvoFen.Api.ViewModels;
using PelvoFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using VelveRiaApiHelper.Models.Dto;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CloseAcardView : ContentPage
    {
        private AcardLine _selectedAcard;
        private CloseAcardViewModel viewModel;
        public CloseAcardView(AcardLine selectedAcard)
        {
            _selectedAcard = selectedAcard;
            InitializeComponent();
            // BindPage is async void and is not awaited, so the constructor returns before the
            // data has loaded.
            BindPage();            
        }

        private async void BindPage()
        {
            
            viewModel = new CloseAcardViewModel();
            await viewModel.BindData(_selectedAcard.EmployeeTimeId);
            // This is set only after BindData finishes, so the bindings first see already loaded
            // data.
            BindingContext = viewModel;
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        private async void StopTimerButton_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;
            var button = (Button)sender;
            // The clicked button inherits the time record from its list item; the cast throws if
            // the context is another type.
            var dto = (SpecialAcardTimeRecordsDto)button.BindingContext;
            await viewModel.StopTimerClicked(dto);
            IsBusy = false;
        }

        private void SaveAcardButton_Clicked(object sender, EventArgs e)
        {

        }

    }
}
