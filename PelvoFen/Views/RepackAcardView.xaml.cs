/*
 * A Xamarin.Forms page that lists A-card lines from a RepackViewModel, filters them with three
 * search bars, and uses checkboxes that keep the selection to a single PO. Picking an editable
 * card from the list asks for confirmation and creates a time study through ApiClient. It then
 * builds an EditTimestudyRequest from the response, pops the modal page and raises OnFormClosed so
 * the subscriber receives that study. BindPage loads the view model asynchronously and sets
 * BindingContext only afterwards, so the list stays unbound until FillPage finishes.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Api.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using PelvoFen.ViewModels;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepackAcardView : ContentPage
    {
        /// <summary>
        /// Result kinds carried by FormClosedEventArgs; within this page only Saved is raised.
        /// </summary>
        public enum FormState
        {
            Saved,
            Cancel
        }
        /// <summary>
        /// Payload for OnFormClosed: the study to edit and a work center id.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public EditTimestudyRequest TimeStudy { get; set; }
            public int WorkCenterId { get; set; }
        }
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        public event FormClosed OnFormClosed;

        /// <summary>
        /// Replaced by a new instance on each BindPage call, so handlers act on whichever instance
        /// the latest load created.
        /// </summary>
        private RepackViewModel viewModel;

        public RepackAcardView()
        {
            InitializeComponent();
            BindPage();
        }


        /// <summary>
        /// async void so the constructor and OnAppearing can start it without awaiting; the page
        /// shows the spinner until FillPage returns.
        /// </summary>
        private async void BindPage()
        {
            Loading.IsVisible = Loading.IsRunning = true;
            viewModel = new RepackViewModel();
            await viewModel.FillPage();
            Loading.IsVisible = Loading.IsRunning = false;
            // Bound only after loading so the bindings see the filled lists at once.
            BindingContext = viewModel;
        }

        /// <summary>
        /// Reloads only when the list still has a selected item, such as when returning to this
        /// page after a card was picked.
        /// </summary>
        protected override void OnAppearing()
        {
            if(lstAcards.SelectedItem != null)
            {
                BindPage();
            }
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Keeps checked cards to one PO and offers to check all unselected cards that share the
        /// clicked card's PO and part.
        /// </summary>
        async void cbCard_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SelectableData<AcardLine> card = (SelectableData<AcardLine>)cb.BindingContext;
            // Both lists are captured before anything changes, so the loops below work on the
            // selection as it was at the click; PO and part are compared after Trim.
            var selectedCards = viewModel.AcardLines.FindAll(c => c.IsSelected == true);
            var otherCardsFromSamePO = viewModel.AcardLines.FindAll(c => c.Item.PO_Num.Trim() == card.Item.PO_Num.Trim() && c.Item.Intl_Part.Trim() == card.Item.Intl_Part.Trim() && c.IsSelected == false);
            // The first selected card stands for the current PO; the prompt appears only when
            // checking a card from a different PO.
            if (selectedCards.Count > 0 && selectedCards[0].Item.PO_Num.Trim() != card.Item.PO_Num.Trim() && cb.IsChecked == true)
            {
                var addcardresult = await DisplayAlert("Change", "Cards for different PO selected. Do you want to clear the existing card selection and add new?","Yes", "No");
                // On No, the earlier selection is kept and this checkbox is unchecked, which
                // raises this handler again with IsChecked false.
                if(!addcardresult)
                {
                    foreach(var sc in selectedCards)
                    {
                        sc.IsSelected = true;
                    }
                    cb.IsChecked = false;
                    return;
                }
                foreach(var sc in selectedCards)
                {
                    sc.IsSelected = false;
                }
            }
            if (cb.IsChecked == true)
            {
                if (otherCardsFromSamePO.Count > 0)
                {
                    var result = await DisplayAlert("Start Multiple", "Multiple Cards for the same PO exists. Do you want to start all cards together?", "Yes", "No");
                    // The clicked card is marked selected whether the answer is Yes or No.
                    card.IsSelected = true;
                    if(result)
                    {
                        decimal combinedQty = card.Item.PO_Qty;
                        // A card whose shipped quantity has reached its own PO quantity can no
                        // longer be toggled.
                        if(card.Item.Qty_Shipped >= card.Item.PO_Qty)
                        {
                            card.IsSelectable = false;
                        }
                        foreach(var otherCard in otherCardsFromSamePO)
                        {
                            otherCard.IsSelected = true;
                            combinedQty += otherCard.Item.PO_Qty;
                            
                            if (otherCard.Item.Qty_Shipped >= otherCard.Item.PO_Qty)
                            {
                                otherCard.IsSelectable = false;
                            }
                        }
                        // Only the clicked card's Qty_Shipped is compared with the combined total.
                        if(combinedQty == card.Item.Qty_Shipped)
                        {
                            card.IsSelectable = false;
                            otherCardsFromSamePO.ForEach(c => c.IsSelectable = false);
                        }
                    }
                }
                
                // Records the current user on the clicked card only, not on the siblings.
                card.SelectedBy = App.DeviceInfoData.User.username;
            }
            else
            {
                card.IsSelected = false;
                if(otherCardsFromSamePO.Count > 0)
                {
                    otherCardsFromSamePO.ForEach(c => c.IsSelected = false);
                }
            }
        }

        private void ProcessFilter()
        {
            Loading.IsVisible = Loading.IsRunning = true;
            // All three texts are sent on every change so the filters combine.
            viewModel.FilterList(acardSearchBar.Text, poSearchBar.Text, partSearchBar.Text);
            Loading.IsVisible = Loading.IsRunning = false;
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ProcessFilter();
        }

        private void ClearFilter_Pressed(object sender, EventArgs e)
        {
            IsBusy = true;            
            // Each assignment raises TextChanged, so the list is refiltered per bar before the
            // final call.
            acardSearchBar.Text = "";
            poSearchBar.Text = "";
            partSearchBar.Text = "";
            ProcessFilter();
            IsBusy = false;
        }

        private async void lstAcards_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            IsBusy = true;
            // Nothing happens without a selected card or when that card disallows editing.
            if (viewModel.SelectedAcard == null || !viewModel.SelectedAcard.AllowEdit)
            {
                IsBusy = false;
                return;
            }
            Loading.IsVisible = Loading.IsRunning = true;
            // The action sheet returns the tapped button's text, so only "Yes" proceeds; Cancel or
            // dismissing goes to the else branch.
            var result = await DisplayActionSheet($"Begin working on Acard {viewModel.SelectedAcard.Acard_Num_Ref}?", "Cancel", null, "Yes");
            if (result == "Yes")
            {
                var selectedCard = viewModel.SelectedAcard;
                // Wood shop devices create the study under a fixed work center instead of the
                // device's own.
                int workCenterId = App.DeviceInfoData.WorkCenter.Id;
                if (App.IsWoodShop)
                {
                    workCenterId = App.WoodShopWorkCenterId;
                }
                // New studies start with one worker and StatusId 1, using the card's shipped
                // quantity.
                var request = new CreateTimeStudyRequest()
                {
                    AcardHeaderId = selectedCard.AcardHeaderId,
                    LineID = selectedCard.LineId,
                    NumberOfWorkers = 1,
                    Quantity = selectedCard.Qty_Shipped,
                    CreatedBy = App.DeviceInfoData.User.username,
                    AcardNumber = selectedCard.Acard_Num_Ref,
                    IntlPart = selectedCard.Intl_Part,
                    PONumber = selectedCard.PO_Num,
                    StatusId = 1,
                    WorkcenterId = workCenterId
                };
                var createResponse = await ApiClient.Dispatch<GetTimeStudyResponse>(request);
                // Id, date, media, quantity and packages come from the created study; the A-card,
                // PO and part come from the card.
                var timeStudyRequest = new EditTimestudyRequest
                {
                    Id = createResponse.Content.TimeStudy.Id,
                    Date = createResponse.Content.TimeStudy.Date,
                    Media = createResponse.Content.TimeStudy.Media,
                    NumberOfWorkers = 1,
                    AcardNumber = selectedCard.Acard_Num_Ref,
                    PONum = selectedCard.PO_Num,
                    IntlPart = selectedCard.Intl_Part,
                    Quantity = createResponse.Content.TimeStudy.Quantity,
                    Packages = createResponse.Content.TimeStudy.Packages
                };

                var wcr = new GetWorkcenterListRequest();
                var workCentersResponse = await ApiClient.Dispatch<GetWorkcenterListResponse>(wcr);
                timeStudyRequest.LineID = selectedCard.LineId;
                // The page pops itself before invoking the event, so the subscriber runs with this
                // modal already closed.
                if (OnFormClosed != null)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    // The reported work center is App.RepackWorkCenterId, not the id used to
                    // create the study.
                    OnFormClosed.Invoke(this, new FormClosedEventArgs() { FormState = FormState.Saved, TimeStudy = timeStudyRequest, WorkCenterId = App.RepackWorkCenterId });
                }
            }
            else
            {
                // Declining clears the card's selection flag and hides the spinner.
                viewModel.SelectedAcard.IsSelected = false;
                Loading.IsVisible = Loading.IsRunning = false;
            }
            IsBusy = false;
           
        }

        /// <summary>
        /// Closes the modal without raising OnFormClosed, so subscribers get no Cancel notice.
        /// </summary>
        private void CancelButton(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void Add_Tapped(object sender, EventArgs e)
        {
            // Pushes the ACards page for the device's work center onto the regular stack and
            // listens for its close to open the editor.
            var nextPage = new ACards(App.DeviceInfoData.WorkCenter.Id);
            nextPage.OnFormClosed += ACardScanClosed;
            Application.Current.MainPage.Navigation.PushAsync(nextPage);
        }

        private async void ACardScanClosed(object sender, ACards.FormClosedEventArgs args)
        {
            // The A-card form hands back only part of the study, so it is fetched again by id.
            var nextPage = new EditTimeStudy(await new Helpers.TimeStudyHelper().GetTimeStudyById(args.TimeStudy.Id));
            // Pushed only after the fetch completes, so the editor opens with the full study.
            await Application.Current.MainPage.Navigation.PushAsync(nextPage);
        }
    }
}
