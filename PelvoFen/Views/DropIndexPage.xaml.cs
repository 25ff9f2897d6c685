/*
 * Shows the drops list, reloads it each time the page appears and narrows it by the part typed in
 * the search bar.
 */
using PelvoFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    /// <summary>
    /// The drops, filtered by part.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropIndexPage : ContentPage
    {
        private readonly DropIndexViewModel viewModel = new DropIndexViewModel();

        public DropIndexPage()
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
            // Reads the bar's current text, so each change refilters the whole list against that
            // text.
            viewModel.FilterList(PartSearchBar.Text);
        }
    }
}
