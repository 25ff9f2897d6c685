/*
 * Declares, inside the partial ContainersList page, a delegate for time-study-containers-complete
 * handlers and a Save/Cancel state enum.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class ContainersList : ContentPage
    {
        public delegate void TimeStudyContainersComplete(object sender, TimeStudyContainersCompleteEventArgs e);
        public enum CompletedFormState
        {
            Save,
            Cancel
        }
    }
}
