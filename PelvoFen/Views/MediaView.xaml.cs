/*
 * Shows one media item: DisplayMedia takes a URL, swaps any URL containing "amazonaws" for the
 * link returned by AWSHelper.GetPhotoPresignedURL, picks photo or video by extension, then sets
 * the matching URL and visibility properties. Their change notifications update bound controls,
 * and CloseForm pops the modal.
 */
using PelvoFen.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaView : ContentPage
    {
        bool photoVisible;
        /// <summary>
        /// Raising the change notification after storing the value lets XAML bindings show or hide
        /// the photo element.
        /// </summary>
        public bool PhotoVisible
        {
            get { return photoVisible; }
            set
            {
                photoVisible = value;
                OnPropertyChanged("PhotoVisible");
            }
        }

        bool videoVisible;
        public bool VideoVisible
        {
            get { return videoVisible; }
            set
            {
                videoVisible = value;
                OnPropertyChanged("VideoVisible");
            }
        }

        string photoUrl;
        public string PhotoUrl
        {
            get { return photoUrl; }
            set
            {
                photoUrl = value;
                OnPropertyChanged("PhotoUrl");
            }
        }

        string videoUrl;
        public string VideoUrl
        {
            get { return videoUrl; }
            set
            {
                videoUrl = value;
                OnPropertyChanged("VideoUrl");
            }
        }

        /// <summary>
        /// Static, so one instance of each helper is shared by every MediaView.
        /// </summary>
        static AWSHelper AWSHelper = new AWSHelper();
        static AppHelper AppHelper = new AppHelper();

        public enum MediaType
        {
            Photo,
            Video
        }

        public MediaView()
        {
            InitializeComponent();
        }

        public async Task DisplayMedia(string url)
        {
            if(url.Contains("amazonaws"))
            {
                // The returned link replaces the original before classification, so the extension
                // check runs on the new URL.
                url = await ConvertURL(url);
            }

            var type = GetMediaType(url);
            // Only the chosen type's flag is set to true, and neither flag is reset here.
            switch (type)
            {
                case MediaType.Photo:
                    PhotoUrl = url;
                    PhotoVisible = true;
                    break;
                case MediaType.Video:
                    VideoUrl = url;
                    VideoVisible = true;
                    break;
            }
        }

        async void CloseForm(object sender, EventArgs e)
        {
            // Pops whichever modal page is on top of the main page's navigation stack.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async Task<string> ConvertURL(string url)
        {
            var apps = await AppHelper.GetApps();

            //get secrets from timeapp
            var app = apps.FirstOrDefault(x => x.app.appName == "TimeAppACards");

            var filename = System.IO.Path.GetFileName(new Uri(url).AbsolutePath);

            return await AWSHelper.GetPhotoPresignedURL(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey, app.appBucket, filename);
        }

        MediaType GetMediaType(string url)
        {
            // This is a case-sensitive substring test, so "PIC.JPG" and "a.png" both fall through
            // to Video.
            if(url.Contains(".jpg") || url.Contains(".jpeg"))
            {
                return MediaType.Photo;
            }

            return MediaType.Video;
        }
    }
}
