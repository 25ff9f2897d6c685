using PelvoFen.Classes;
using PelvoFen.Controls.Local;
using PelvoFen.Helpers;
using PelvoFen.Models.Enums;
using PelvoFen.Views;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace PelvoFen.Controls
{
    /// <summary>
    /// Represents a control for managing photos and videos in the time study.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyPhotosVideosControl : ContentView
    {
        private bool photosVideosVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeStudyPhotosVideosControl"/> class.
        /// </summary>
        public TimeStudyPhotosVideosControl()
        {
            // Commands are created before InitializeComponent so the XAML bindings to them find
            // non-null values when the view is built.
            PhotosVideosCommand = new Command(PhotosVideosTapped);
            AddPhotoCommand = new Command(AddPhotoTapped);
            AddVideoCommand = new Command(AddVideoTapped);
            MediaCommand = new Command(MediaTapped);

            InitializeComponent();
        }

        /// <summary>
        /// Gets the command for showing/hiding the photos and videos.
        /// </summary>
        public Command PhotosVideosCommand { get; }

        /// <summary>
        /// Gets the command for adding a photo.
        /// </summary>
        public Command AddPhotoCommand { get; }

        /// <summary>
        /// Gets the command for adding a video.
        /// </summary>
        public Command AddVideoCommand { get; }

        /// <summary>
        /// Gets the command for displaying media.
        /// </summary>
        public Command MediaCommand { get; }

        /// <summary>
        /// Bindable property for the time study active.
        /// </summary>
        public static readonly BindableProperty TimeStudyProperty =
            BindableProperty.Create(
                nameof(TimeStudy),
                typeof(TimeStudyActive),
                typeof(TimeStudyPhotosVideosControl),
                default(TimeStudyActive),
                BindingMode.OneWay,
                null,
                TimeStudyPropertyChanged);

        /// <summary>
        /// Event handler when the time study property changes.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void TimeStudyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TimeStudyPhotosVideosControl)bindable;
            var timeStudy = (TimeStudyActive)newValue;
        }

        #region Localization

        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();

        #endregion

        /// <summary>
        /// Gets or sets the time study active.
        /// </summary>
        public TimeStudyActive TimeStudy
        {
            get => (TimeStudyActive)GetValue(TimeStudyProperty);
            set => SetValue(TimeStudyProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether the photos and videos are visible.
        /// </summary>
        public bool PhotosVideosVisible
        {
            get => photosVideosVisible;
            private set
            {
                photosVideosVisible = value;
                // The backing field has no bindable property, so this notification is what makes
                // the XAML IsVisible bindings update.
                OnPropertyChanged(nameof(PhotosVideosVisible));
            }
        }

        /// <summary>
        /// Event handler for the photos and videos tap event.
        /// </summary>
        /// <param name="obj">The event sender object.</param>
        private void PhotosVideosTapped(object obj)
        {
            // Toggles the media strip and the add photo and add video links together, since all
            // three bind to this value.
            PhotosVideosVisible = !PhotosVideosVisible;
        }

        /// <summary>
        /// Async void because Command takes a synchronous delegate; an exception from CaptureMedia
        /// is not caught here.
        /// </summary>
        private async void AddPhotoTapped(object obj)
        {
            await CaptureMedia(Models.Enums.MediaType.Photo);
        }

        private async void AddVideoTapped(object obj)
        {
            await CaptureMedia(Models.Enums.MediaType.Video);
        }


        private async Task CaptureMedia(MediaType mediaType)
        {
            if (MediaPicker.IsCaptureSupported)
            {
                // Only Photo and Video are handled; any other MediaType throws before the picker
                // opens.
                var result = mediaType switch
                {
                    MediaType.Photo => await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
                    {
                        Title = LocalizationHelper.LocalizationText("AddPhotoLabel")
                    }),
                    MediaType.Video => await MediaPicker.CaptureVideoAsync(new MediaPickerOptions
                    {
                        Title = LocalizationHelper.LocalizationText("AddVideoLabel")
                    }),
                    _ => throw new ArgumentOutOfRangeException(nameof(mediaType))
                };
                // A null result means the user cancelled the capture, so nothing is uploaded.
                if (result != null)
                {
                    // TimeStudy must be set before capture; a null TimeStudy throws here, after
                    // the user has already taken the photo or video.
                    var mediaUrl = await TimeStudy.UploadMedia(result, TimeStudy.TimeStudy.Id, mediaType);
                    // The captured file is removed only after the upload completes, so it must not
                    // be read again once UploadMedia returns; if the upload throws, the file is
                    // left in place.
                    File.Delete(result.FullPath);
                }
            }
            else
            {
                // Shown when the device cannot capture media at all, instead of opening the
                // picker.
                var alert = new LocalizedDisplayAlert("TimeStudyDetailError", "CameraAvailability", "TimeStudyDetailOk");
                await alert.DisplayAlert();
            }
        }

        private async void MediaTapped(object obj)
        {
            var media = (Models.TimeStudyMedia)obj;

            var mv = new MediaView();

            // The media is loaded into the view before it is pushed, so the page opens with its
            // content already set.
            await mv.DisplayMedia(media.Url);

            await Application.Current.MainPage.Navigation.PushModalAsync(mv);
        }
    }
}
