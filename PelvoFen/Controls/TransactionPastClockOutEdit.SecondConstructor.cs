/*
 * Gives this XAML-compiled content view a parameterless constructor that builds its layout when
 * created.
 */
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionPastClockOutEdit : ContentView
    {
        public TransactionPastClockOutEdit()
        {
            // Builds the elements declared in XAML; named elements are null until this call.
            InitializeComponent ();
        }
    }
}
