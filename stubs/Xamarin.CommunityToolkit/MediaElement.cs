// Stand-in for Xamarin.CommunityToolkit (MediaElement, MediaSource): holds the media to play and how; there is no
// player here, so nothing is played.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// The address of a video or sound to play.
    /// </summary>
    [TypeConverter(typeof(MediaSourceConverter))]
    public class MediaSource
    {
        /// <summary>
        /// Creates a source for the given address or file path.
        /// </summary>
        public MediaSource(string uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// The address or file path.
        /// </summary>
        public string Uri { get; }

        /// <summary>
        /// Makes a source from an address or file path; null stays null.
        /// </summary>
        public static implicit operator MediaSource(string uri)
        {
            return uri == null ? null : new MediaSource(uri);
        }

        /// <summary>
        /// Returns the address.
        /// </summary>
        public override string ToString()
        {
            return Uri;
        }
    }

    /// <summary>
    /// Turns a XAML string into a MediaSource.
    /// </summary>
    public class MediaSourceConverter : TypeConverter
    {
        /// <summary>
        /// Accepts strings.
        /// </summary>
        public override bool CanConvertFrom(Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Returns a MediaSource for the string, or null for an empty one.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : new MediaSource(value);
        }
    }

    /// <summary>
    /// A view that plays a video.
    /// </summary>
    public class MediaElement : View
    {
        /// <summary>
        /// Backs Source.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement));

        /// <summary>
        /// The media to play.
        /// </summary>
        public MediaSource Source
        {
            get { return (MediaSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// How the video fills the view.
        /// </summary>
        public Aspect Aspect { get; set; } = Aspect.AspectFit;

        /// <summary>
        /// Whether playing starts as soon as the media is set.
        /// </summary>
        public bool AutoPlay { get; set; } = true;

        /// <summary>
        /// Whether playing starts over at the end.
        /// </summary>
        public bool IsLooping { get; set; }

        /// <summary>
        /// Whether play/pause controls are shown.
        /// </summary>
        public bool ShowsPlaybackControls { get; set; }
    }
}
