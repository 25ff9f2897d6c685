/*
 * Shows a bottom drawer where the user picks one card billing response from a list and confirms
 * it. OpenDrawerUI loads the list, turns submit off, shows the view, fades in the backdrop and
 * slides the toolbar up to openY. Picking an item turns submit on and stores it; submit closes the
 * drawer and then raises OnACardSelected with that item. A backdrop tap or a long downward pan
 * closes the drawer without raising the event, and backdrop taps are ignored while a pan is
 * running.
 */
using PelvoFen.Api.Responses;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleACardDrawer : ContentView
    {
        public delegate void ACardSelected(object sender, ACardSelectedEventArgs e);
        public event ACardSelected OnACardSelected;
        public class ACardSelectedEventArgs : EventArgs
        {
            public AcardBillingResponse ACard { get; set; }
        }
        /// <summary>
        /// Holds TotalY from the previous pan update, so each Running update moves the toolbar only
        /// by the change since then; it is reset to 0 once the pan completes.
        /// </summary>
        private double lastPanY;
        private ObservableCollection<AcardBillingResponse> aCards;
        public ObservableCollection<AcardBillingResponse> ACards
        {
            get
            {
                return aCards;
            }
            set
            {
                this.aCards = value;
                this.OnPropertyChanged(nameof(ACards));
            }
        }
        /// <summary>
        /// Set only by ACardTapped and not cleared on reopen; OpenDrawerUI turns SubmitEnabled off
        /// instead.
        /// </summary>
        private AcardBillingResponse SelectedACard { get; set; }
        private bool visible;
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                this.visible = value;
                this.OnPropertyChanged(nameof(Visible));
            }
        }
        private bool submitEnabled;
        public bool SubmitEnabled
        {
            get
            {
                return submitEnabled;
            }
            set
            {
                this.submitEnabled = value;
                this.OnPropertyChanged(nameof(SubmitEnabled));
            }
        }
        /// <summary>
        /// Cleared during a running pan so a backdrop tap cannot close the drawer mid-drag.
        /// </summary>
        private bool isBackdropTapEnabled = true;
        // Open y axis parameter.
        public double openY = Device.RuntimePlatform == Device.Android ? 10 : 60;
        private uint duration = 500;
        public MultipleACardDrawer()
        {
            InitializeComponent();
        }
        async void SubmitTapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // The drawer finishes closing before the event fires, so handlers run after the
            // slide-out animation.
            await CloseDrawerUI();
            OnACardSelected?.Invoke(this, new ACardSelectedEventArgs()
            {
                ACard = SelectedACard
            });
        }
        async void CancelTapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            if (isBackdropTapEnabled)
            {
                await CloseDrawerUI();
            }
        }
        async void PanGestureRecognizer_PanUpdated(System.Object sender, Xamarin.Forms.PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Running)
            {
                // Disable backdrop tap action
                isBackdropTapEnabled = false;
                // Pan bottom drawer following user pan event.
                double deltaY = e.TotalY - this.lastPanY;
                this.lastPanY = e.TotalY;
                // Example: with openY 60 and TranslationY 60, a deltaY of -20 gives 40, which is
                // below 60, so the move is skipped and the drawer cannot be dragged above its open
                // position; lastPanY is still updated.
                if (BottomToolbar.TranslationY + deltaY >= this.openY)
                {
                    BottomToolbar.TranslationY += deltaY;
                }
            }
            // On pan action completed
            if (e.StatusType == GestureStatus.Completed)
            {
                // A pan under 300 snaps the drawer back open; anything further closes it.
                // The running total is reset either way.
                if (this.lastPanY < 300)
                {
                    // Passing the current ACards back in also turns SubmitEnabled off, so an
                    // earlier pick must be made again.
                    await OpenDrawerUI(ACards);
                    this.lastPanY = 0;
                }
                else
                {
                    // Move drawer to bottom.
                    await CloseDrawerUI();
                    this.lastPanY = 0;
                }
                // Enable backdrop tap action
                isBackdropTapEnabled = true;
            }
        }
        public async Task OpenDrawerUI(ObservableCollection<AcardBillingResponse> acards)
        {
            SubmitEnabled = false;
            ACards = acards;
            Visible = true;
            // The awaits run the animations one after the other, each lasting duration (500 ms).
            await Backdrop.FadeTo(1, duration);
            await BottomToolbar.TranslateTo(0, openY, duration, Easing.SinIn);
        }
        public async Task CloseDrawerUI()
        {
            await Backdrop.FadeTo(0, duration);
            await BottomToolbar.TranslateTo(0, 600, duration, Easing.SinIn);
            // Hidden only after both animations complete, so the view stays visible while it fades
            // and slides out.
            Visible = false;
        }

        private void ACardTapped(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // Only the first current selection is used; a cleared selection gives null and leaves
            // the stored item and SubmitEnabled as they were.
            AcardBillingResponse response = (AcardBillingResponse)e.CurrentSelection.FirstOrDefault();
            if (response != null)
            {
                SubmitEnabled = true;
                SelectedACard = response;
            }
        }
    }
}
