using PelvoFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    /// <summary>
    /// The UDOs still to ship, filtered by part, PO and A-card.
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
            viewModel.FilterList(PartSearchBar.Text, PoSearchBar.Text, AcardSearchBar.Text);
        }
    }
}
