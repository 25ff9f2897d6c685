/*
 * Constructs the page and builds its layout from XAML.
 */
using PelvoFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class WoodshopUsage : ContentPage
    {
        public WoodshopUsage()
        {
            // Named XAML elements stay null until this call.
            InitializeComponent();
        }
    }
}
