/*
 * Fills the page with a media player that starts the given URL at once and shows playback
 * controls.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace PelvoFen.Views
{
    /// <summary>
    /// Plays one video.
    /// </summary>
    public class VideoPage : ContentPage
    {
        public VideoPage(string url)
        {
            Content = new MediaElement { Source = url, AutoPlay = true, ShowsPlaybackControls = true };
        }
    }
}
