/*
 * Lists the UDOs to ship and reloads them whenever the page appears. It narrows them by three
 * search terms and opens a shipment page for the UDO picked.
 */
using PelvoFen.ViewModels;
using VelveRiaApiHelper.Models.Dto;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    /// <summary>
    /// The UDOs still to ship, filtered by part, PO and A-card; picking one opens its shipment page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UDOIndexPage : ContentPage
    {
        private readonly UDOIndexViewModel viewModel = new UDOIndexViewModel();

        public UDOIndexPage()
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await viewModel.FillPage();
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // One handler reads all three bars, so the filter always gets every term together.
            // Each term is lower-cased, and a bar whose text is null passes null.
            viewModel.FilterList(PartSearchBar.Text?.ToLower(), PoSearchBar.Text?.ToLower(), AcardSearchBar.Text?.ToLower());
        }

        private async void UDOSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The pattern check skips a null selection.
            if (e.SelectedItem is UDODto udo)
            {
                await Navigation.PushAsync(new UDOAcardPage(udo));
            }
        }
    }
}
