/*
 * Creates the page and loads its XAML-defined layout on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class ContainersList : ContentPage
    {
        public ContainersList ()
        {
            // Named XAML elements stay unset until this call runs.
            InitializeComponent ();
        }
    }
}
