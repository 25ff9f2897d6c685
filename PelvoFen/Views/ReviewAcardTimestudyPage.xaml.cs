/*
 * Searches for timestudies by A-card, PO number or part number, and can fill the A-card entry by
 * reading a photo taken with the camera. The scanner command captures a photo, uploads it to S3
 * and runs OCR on it. It then validates the recognised text as A-cards and puts a single match
 * into the ReceiverNo entry. The search command checks that at least one field is filled, calls
 * the A-card helper and publishes the results as Timestudies. Choosing a timestudy replaces
 * SelectedDetails with its details, newest first. Each bindable property raises a change
 * notification under its own name.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewAcardTimestudyPage : ContentPage
    {
        public string LastEntryFocused;
        /// <summary>
        /// These helpers are static, so every instance of the page shares the same three helper
        /// objects.
        /// </summary>
        private static ACardHelper ACardHelper = new ACardHelper();
        private static AWSHelper AWSHelper = new AWSHelper();
        private static AppHelper AppHelper = new AppHelper();
        public ReviewAcardTimestudyPage()
        {
            // The two command properties raise no change notification, so they are assigned here,
            // before the XAML is loaded.
            ScannerCommand = new Command(ScannerTapped);
            SearchAcard = new Command(ProcessSearch);
            InitializeComponent();
        }
        public Command ScannerCommand { get; set; }
        public Command SearchAcard { get; set; }
        private bool isRunning;
        /// <summary>
        /// Busy flag set by both the scanner and the search; SearchClicked clears it on each of its
        /// return paths.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        private bool isSearchEnabled = true;
        /// <summary>
        /// Starts true and is turned off only while a captured photo is being uploaded and read.
        /// </summary>
        public bool IsSearchEnabled
        {
            get { return isSearchEnabled; }
            set
            {
                isSearchEnabled = value;
                OnPropertyChanged("IsSearchEnabled");
            }
        }

        private string partNumberField;
        private string aCardField;
        private string poNumberField;
        public string PartNumberField
        {
            get { return partNumberField; }
            set
            {
                partNumberField = value;
                OnPropertyChanged("PartNumberField");
            }
        }
        public string ACardField
        {
            get { return aCardField; }
            set
            {
                aCardField = value;
                OnPropertyChanged("ACardField");
            }
        }
        public string PONumberField
        {
            get { return poNumberField; }
            set
            {
                poNumberField = value;
                OnPropertyChanged("PONumberField");
            }
        }

        private List<TimestudyForReview> _timestudies;

        public List<TimestudyForReview> Timestudies
        {
            get => _timestudies;
            set
            {
                _timestudies = value;
                OnPropertyChanged("Timestudies");
            }
        }

        private TimestudyForReview selectedTimestudy;

        /// <summary>
        /// Also rebuilds SelectedDetails as a copy of the details ordered by StartTime, newest
        /// first; details starting at 08:00 and 09:30 show as 09:30, then 08:00. A null selection
        /// or null details gives an empty list.
        /// </summary>
        public TimestudyForReview SelectedTimestudy
        {
            get { return selectedTimestudy; }
            set { selectedTimestudy = value;
                OnPropertyChanged("SelectedTimestudy");
                if (selectedTimestudy?.Details != null)
                {
                    SelectedDetails = selectedTimestudy.Details.OrderByDescending(d => d.StartTime).ToList();
                }
                else
                {
                    SelectedDetails = new List<TimestudyForReviewDetail>();
                }
            }
        }



        /// <summary>
        /// Starts as an empty list, so bindings see no details before any selection.
        /// </summary>
        private List<TimestudyForReviewDetail> selectedDetails = new List<TimestudyForReviewDetail>();

        public List<TimestudyForReviewDetail> SelectedDetails
        {
            get { return selectedDetails; }
            set
            {
                selectedDetails = value;
                OnPropertyChanged("SelectedDetails");
            }
        }

        private async void ScannerTapped(Object parm)
        {
            if (!MediaPicker.IsCaptureSupported)
            {
                await DisplayAlert("Error", "You need to fix the problem of camera availability", "OK");
                return;
            }
            else if (parm != null)
            {
                var apps = await AppHelper.GetApps();
                // The region, keys and bucket of the entry named "TimeAppACards" are used for both
                // the upload and the OCR call.
                var app = apps.FirstOrDefault(x => x.app.appName == "TimeAppACards");
                var pickedFile = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
                {
                    Title = "Take Photo"
                });
                // A cancelled capture returns before the busy flags change.
                if (pickedFile == null)
                {
                    return;
                }

                IsRunning = true;
                IsSearchEnabled = false;
                // The object key joins the work center and the server time. Spaces are then
                // removed and slashes turned into dashes, so "x y/z" becomes "xy-z".
                var s3FileName = "TORRONIXAcard." + App.DeviceInfoData.WorkCenter.Workcenter + "." + App.TORRONIXServerTime.CurrentDateTime + ".jpeg";
                s3FileName = s3FileName.Replace(" ", "").Replace("/", "-");
                await AWSHelper.UploadS3Object(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey,
                    app.appBucket, pickedFile.FullPath, s3FileName);


                // OCR reads the object under the same key used for the upload, so both calls must
                // get the identical name.
                var retTextList = await AWSHelper.OCRPhoto(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey,
                   app.appBucket, s3FileName);
                var validatedACards = await ACardHelper.ValidateACardArray(retTextList);
                // The field is filled only when exactly one A-card validates; no match or several
                // matches both show "Acard not found".
                if (validatedACards != null && validatedACards.acards.Count == 1)
                {
                    SetEntryField(ReceiverNo, validatedACards.acards[0].acardNumber);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Acard not found", "Ok");
                }
                IsRunning = false;
                IsSearchEnabled = true;
            }
        }

        /// <summary>
        /// Adapts SearchClicked to the command signature; its result is not used here.
        /// </summary>
        private async void ProcessSearch(object param)
        {
            var searchResult = await SearchClicked();
        }

        /// <summary>
        /// Returns true only when results were loaded into Timestudies. Each failure clears
        /// IsRunning before it shows its alert.
        /// </summary>
        public async Task<bool> SearchClicked()
        {
            IsRunning = true;
            var errorMessage = ValidateFields();
            if (!string.IsNullOrEmpty(errorMessage))
            {
                IsRunning = false;
                await Application.Current.MainPage.DisplayAlert("Error - Search ACard", errorMessage, "Ok");
                return false;
            }

            // Null fields are sent as empty strings.
            var response = await ACardHelper.SearchACardForTimestudies(ACardField ?? "", PONumberField ?? "", PartNumberField ?? "");
            // A null response and an empty list are handled alike, and the previous Timestudies
            // stay in place.
            if (response == null || response.Timestudies.Count == 0)
            {
                IsRunning = false;
                await Application.Current.MainPage.DisplayAlert("Error - Search ACard", "No timestudy found for the provided search criteria", "Ok");
                return false;
            }

            Timestudies = response.Timestudies;

            IsRunning = false;
            return true;
        }

        /// <summary>
        /// Returns an empty string when any of the three fields has text; with only PONumberField
        /// set to "123", the search proceeds.
        /// </summary>
        private string ValidateFields()
        {
            var errorMessage = "";
            if (string.IsNullOrEmpty(ACardField) && string.IsNullOrEmpty(PartNumberField) && string.IsNullOrEmpty(PONumberField))
            {
                errorMessage = "Please enter at least one search field";
            }

            return errorMessage;
        }

        private void EnterDefaultData(object sender, EventArgs e)
        {
        }

        private void EntryFocused(object sender, FocusEventArgs e)
        {
            LastEntryFocused = "sender";
        }
        /// <summary>
        /// Queues the assignment on the main thread, because the call can come after awaits in
        /// ScannerTapped.
        /// </summary>
        private void SetEntryField(Entry field, string value)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                field.Text = value;
            });
        }
    }
}
