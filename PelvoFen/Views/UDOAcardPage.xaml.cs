using PelvoFen.ViewModels;
using VelveRiaApiHelper.Models.Dto;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    /// <summary>
    /// Records a shipment (quantity and UPS number) against one UDO picked on the UDO list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UDOAcardPage : ContentPage
    {
        public UDOAcardPage(UDODto udo)
        {
            InitializeComponent();
            BindingContext = new UDOAcardViewModel(udo);
        }
    }
}
