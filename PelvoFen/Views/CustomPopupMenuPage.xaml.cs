/*
 * Toggles a popup frame from a menu button and keeps isPopupVisible in step with the frame's
 * IsVisible. Background taps and popup dismissal both route to HidePopup. The edit, share and
 * delete handlers each show an alert naming their action.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public class CustomPopupMenuPage : ContentPage
    {
        private Button menuButton;
        private AbsoluteLayout mainLayout;
        private Frame popupFrame;
        /// <summary>
        /// ShowPopup and HidePopup set this flag together with the frame's visibility. That keeps
        /// OnCustomMenuButtonClicked choosing the right branch.
        /// </summary>
        private bool isPopupVisible;

        /// <summary>
        /// Each click flips the popup: it hides the popup when it is visible and shows it
        /// otherwise.
        /// </summary>
        private void OnCustomMenuButtonClicked(object sender, EventArgs e)
        {
            if (isPopupVisible)
            {
                HidePopup();
            }
            else
            {
                ShowPopup();
            }
        }

        private void ShowPopup()
        {
            popupFrame.IsVisible = true;
            isPopupVisible = true;
        }

        private void HidePopup()
        {
            popupFrame.IsVisible = false;
            isPopupVisible = false;
        }

        private async void OnEditClicked(object sender, EventArgs e)
        {
            // edit clicked 
            await DisplayAlert("Action", "Edit clicked", "OK");
        }

        private async void OnShareClicked(object sender, EventArgs e)
        {
            // share clicked
            await DisplayAlert("Action", "Share clicked", "OK");
        }

        private async void OnDeleteClicked(object sender, EventArgs e)
        {
            // delete clicked
            await DisplayAlert("Action", "Delete clicked", "OK");
        }

        /// <summary>
        /// HidePopup is idempotent, so a tap while the popup is already hidden leaves the popup and
        /// the flag unchanged.
        /// </summary>
        private void OnBackgroundTapped(object s, EventArgs e)
        {
            HidePopup();
        }

        private void OnPopupDismissed(object s, EventArgs e)
        {
            HidePopup();
        }
    }
}
