/*
 * Shows an ACardControl in a modal page. The constructor builds the control with true, binds it to
 * the given work center id, exposes it through ACardInfo and adds it to ControlContainer. When the
 * control raises OnFormClosed, the page closes itself.
 */
using System;
using PelvoFen.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ACardModal : ContentPage
    {
        public ACardControl ACardInfo { get; set; }

        public ACardModal(int workCenterId)
        {
            InitializeComponent();
            ACardControl control = new ACardControl(true);
            control.BindForm(workCenterId);
            this.ACardInfo = control;
            control.OnFormClosed += OnFormClosed;
            ControlContainer.Children.Add(control);
        }

        /// <summary>
        /// Pops this page off the modal stack, returning to the page that opened it.
        /// </summary>
        private async void OnFormClosed(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
