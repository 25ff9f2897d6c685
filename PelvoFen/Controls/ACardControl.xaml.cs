/*
 * Provides a Xamarin.Forms view where a user enters or captures a receiver number, PO number and
 * part number, looks up matching ACard billing records and creates a time-study record from the
 * chosen one. The search command validates the three bound fields and queries
 * ACardHelper.SearchACard. A single match goes straight to ProcessSelectedACard, several matches
 * open a drawer whose selection handler continues the same path, and no match falls back to a
 * photo capture or a placeholder card. ProcessSelectedACard dispatches a create request, uploads
 * any pending photo to S3 and raises OnFormClosed with an edit request built from the response and
 * the entry fields. The scanner command photographs a card, runs OCR on the uploaded image and
 * fills the entries from a validated match, or opens a three-barcode scanner instead.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using static PelvoFen.Views.BarcodeScanner;
using Newtonsoft.Json;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ACardControl : ContentView
    {
        /// <summary>
        /// Photo taken when a search found no card; ProcessSelectedACard uploads it to S3, deletes
        /// the local file and sets this back to null so a later save does not send it again.
        /// </summary>
        private FileResult dummyAcardPhoto;
        private bool delayScan = true;
        private bool isWoodShopRepack;
        private string storedCode = "";
        private string aCardField;
        private string poNumberField;
        private string partNumberField;
        private bool uploadingPhoto;
        private float uploadProgress;

        /// <summary>
        /// Raised at the end of ProcessSelectedACard with FormState.Saved and the edit request
        /// built from the create response.
        /// </summary>
        public event FormClosed OnFormClosed;
        public enum FormState
        {
            Saved,
            Cancel
        }
        public string LastEntryFocused;
        public Label LastLabelTapped;
        private GetAcardBillingRequest _acardBillingRequest;
        private List<AcardBillingResponse> _acards;
        private bool isMultipleACards;
        private bool isRunning;
        private bool isSearchEnabled = true;

        /// <summary>
        /// Static, so every instance of the control shares these helper objects.
        /// </summary>
        private static ACardHelper ACardHelper = new ACardHelper();
        private static AWSHelper AWSHelper = new AWSHelper();
        private static AppHelper AppHelper = new AppHelper();
        private List<Apps> Apps;
        private ZXingScannerView scannerView;
        /// <summary>
        /// Decides what BarcodesRead fills: a known field name fills just that entry with the first
        /// barcode, while null or any other value fills all three entries from the barcode list.
        /// </summary>
        private string SelectedScanField;
        /// <summary>
        /// Starts true, so a card's media is copied into the create request unless ImportMedia is
        /// turned off.
        /// </summary>
        private bool importMedia = true;

        public Command QuantitySelected { get; }
        public Command SearchACard { get; }
        public Command ScannerCommand { get; set; }
        /// <summary>
        /// The commands are created before BindingContext is set to the control itself, so the XAML
        /// bindings find existing command objects; the get-only command properties can only be
        /// assigned here.
        /// </summary>
        public ACardControl(bool showOfflineFiles)
        {
            QuantitySelected = new Command(OnQuantitySelected);
            SearchACard = new Command(ProcessSearch);
            ScannerCommand = new Command(ScannerTapped);
            InitializeComponent();
            BindingContext = this;
        }

        public GetAcardBillingRequest AcardBillingRequest
        {
            get => _acardBillingRequest;
            set
            {
                _acardBillingRequest = value;
                OnPropertyChanged(nameof(AcardBillingRequest));
            }
        }
        public List<AcardBillingResponse> Acards
        {
            get => _acards;
            set
            {
                _acards = value;
                OnPropertyChanged(nameof(Acards));
            }
        }
        public bool IsMultipleACards
        {
            get => isMultipleACards;
            set
            {
                isMultipleACards = value;
                OnPropertyChanged(nameof(IsMultipleACards));
            }
        }
        public AcardBillingResponse SelectedACard { get; set; }

        /// <summary>
        /// Moves keyboard focus to the part entry.
        /// </summary>
        public void BindForm(int workcenterId)
        {
            Part.Focus();
        }

        /// <summary>
        /// Bound to the search command, so it is async void. SearchClicked returns false on a
        /// validation error, a missing camera or when the multiple-card drawer opens; in the drawer
        /// case MultipleACardSelected continues the flow later.
        /// </summary>
        private async void ProcessSearch(object parameter)
        {
            if (!await SearchClicked())
            {
                return;
            }

            if (IsMultipleACards)
            {
                return;
            }
            await ProcessSelectedACard(SelectedACard);
        }

        /// <summary>
        /// Builds the create request from the given card and the app's device data, sends it, then
        /// hands the result to OnFormClosed subscribers. The container lookup and the work-center
        /// override apply only in the wood shop.
        /// </summary>
        private async Task ProcessSelectedACard(AcardBillingResponse acard)
        {
            var containerId = 0;

            if (App.IsWoodShop)
            {
                var containerHelper = new ContainersHelper();
                var containers = await containerHelper.GetContainersByPartNumber(acard.IntlPart);
                // The container id is set only when the part maps to exactly one container; with
                // zero or two or more containers it stays 0.
                if (containers.Count == 1)
                {
                    containerId = containers[0].id;
                }
            }

            var workcenterId = App.DeviceInfoData.WorkCenter.Id;
            // Wood-shop devices record the time study against the fixed wood-shop work center
            // instead of the device's own.
            if (App.IsWoodShop)
            {
                workcenterId = App.WoodShopWorkCenterId;
            }
            if (acard != null)
            {
                CreateTimeStudyRequest request = new CreateTimeStudyRequest()
                {
                    LineID = acard.LineID,
                    AcardHeaderId = acard.AcardHeaderId,
                    NumberOfWorkers = 1,
                    Quantity = acard.Qty,
                    Packages = acard.Packages,
                    CreatedBy = App.DeviceInfoData.User.username,
                    StatusId = 1,
                    WorkcenterId = workcenterId,
                    AcardNumber = acard.AcardNumber,
                    IntlPart = acard.IntlPart,
                    PONumber = acard.PO_Num,
                    ContainerId = containerId
                };

                // Media is copied only when the card has at least one attachment and ImportMedia
                // is true; otherwise request.Media keeps the request type's default.
                if (acard.Media != null && acard.Media.Count() > 0 && this.ImportMedia)
                {
                    request.Media = acard.Media;
                }


                var response = await ApiClient.Dispatch<GetTimeStudyResponse>(request);
                // The alert does not return from the method, so the photo upload and the event
                // below still run after it.
                if (response.IsError || response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    await Application.Current.MainPage.DisplayAlert("An Error Occurred - Process Search", "An error occurred writing to database: " + response.Message, "Ok");
                }

                if (dummyAcardPhoto != null)
                {
                    var apps = await AppHelper.GetApps();
                    var app = apps.FirstOrDefault(x => x.app.appName == "TimeAppACards");
                    // The S3 key joins the work-center name and the server time, then drops spaces
                    // and turns slashes into hyphens; a work center named "Line A" contributes
                    // "LineA".
                    var s3FileName = ("TORRONIXAcard" + "." + App.DeviceInfoData.WorkCenter.Workcenter + "." + App.TORRONIXServerTime.CurrentDateTime.ToString() + ".jpeg").Replace(" ", "").Replace("/", "-");
                    await AWSHelper.UploadS3Object(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey, app.appBucket, dummyAcardPhoto.FullPath, s3FileName);
                    // The local file is removed only after the awaited upload returns.
                    File.Delete(dummyAcardPhoto.FullPath);
                    dummyAcardPhoto = null;
                }

                // Id, date, media, quantity and packages come from the saved record, while the
                // number, PO and part come from the entry fields, so edited entry text wins over
                // the card's own values.
                var timeStudy = new EditTimestudyRequest()
                {
                    Id = response.Content.TimeStudy.Id,
                    ACardHeaderId = response.Content.TimeStudy.ACardHeaderId,
                    Date = response.Content.TimeStudy.Date,
                    Media = response.Content.TimeStudy.Media,
                    NumberOfWorkers = 1,
                    AcardNumber = ACardField,
                    PONum = PONumberField,
                    IntlPart = PartNumberField,
                    Quantity = response.Content.TimeStudy.Quantity,
                    Packages = response.Content.TimeStudy.Packages
                };

                var eventArgs = new FormClosedEventArgs()
                {
                    FormState = FormState.Saved,
                    TimeStudy = timeStudy,
                    WorkStationId = App.DeviceInfoData.WorkCenter.Id
                };

                // Checked for null so that raising the event with no subscribers does not throw.
                if (OnFormClosed != null)
                {
                    OnFormClosed(this, eventArgs);
                }
            }
        }

        void EnterDefaultData(object sender, EventArgs e)
        {
        }
        void EnterDefaultData1(object sender, EventArgs e)
        {
        }
        void EnterDefaultData2(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Highlights the tapped card: every card in Acards is reset to Transparent, then the
        /// selected one turns Green and becomes SelectedACard. The parameter must be an
        /// AcardBillingResponse or the cast throws.
        /// </summary>
        void OnQuantitySelected(object parameters)
        {
            var selectedACard = (AcardBillingResponse)parameters;
            foreach (var acard in Acards)
            {
                acard.BackgroundColor = "Transparent";
            }
            selectedACard.BackgroundColor = "Green";
            SelectedACard = selectedACard;
        }

        /// <summary>
        /// Returns true when SelectedACard is ready to process (one match, or the placeholder added
        /// after a photo) or when the no-photo placeholder has already been processed here.
        /// IsRunning is set true on entry and cleared on the validation-error and list paths.
        /// </summary>
        public async Task<bool> SearchClicked()
        {
            IsRunning = true;
            // An empty message means all three fields have text.
            var errorMsg = ValidateFields();
            if (!string.IsNullOrEmpty(errorMsg))
            {
                IsRunning = false;
                await Application.Current.MainPage.DisplayAlert("Error - Search ACard", errorMsg, "Ok");
                return false;
            }

            var response = await ACardHelper.SearchACard(ACardField, PONumberField, PartNumberField);

            // No match: the user is asked for a photo, and the outcome decides between a
            // placeholder added to the list and an immediate save.
            if (response == null || response.Acards.Count == 0)
            {
                // Placeholder card with header id 0, built from the typed fields and an empty
                // media list.
                var acard = new AcardBillingResponse()
                {
                    AcardHeaderId = 0,
                    IntlPart = PartNumberField,
                    PO_Num = PONumberField,
                    AcardNumber = ACardField,
                    Media = new List<CreateTimeStudyMediaRequest>()
                };

                if (!MediaPicker.IsCaptureSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "You need to fix the problem of camera availability", "Ok");
                    return false;
                }

                FileResult photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
                {
                    Title = "Take Photo"
                });


                // With a photo, the placeholder becomes the list's single entry, so it is picked
                // as SelectedACard below and the photo is uploaded when it is processed.
                if (photo != null)
                {
                    dummyAcardPhoto = photo;
                    response.Acards.Add(acard);
                }
                else
                {
                    // When the capture is cancelled, a placeholder with quantity 1, one package
                    // and the server time is saved at once without a photo.
                    var acardNonPhoto = new AcardBillingResponse()
                    {
                        LineID = 0,
                        AcardHeaderId = 0,
                        IntlPart = PartNumberField,
                        PO_Num = PONumberField,
                        AcardNumber = ACardField,
                        Packages = 1,
                        Qty = 1,
                        Acard_Date = App.TORRONIXServerTime.CurrentDateTime
                    };

                    await ProcessSelectedACard(acardNonPhoto);
                    return true;
                }
            }

            IsRunning = false;
            Acards = response.Acards;
            // One card is selected directly. Two or more open the drawer and return false, so the
            // caller stops and MultipleACardSelected continues once a card is picked.
            if (Acards.Count == 1)
            {
                SelectedACard = Acards[0];
            }
            else if (Acards.Count > 1)
            {
                // The drawer's selection event is routed to MultipleACardSelected, which processes
                // the chosen card.
                MultipleACardDrawer.OnACardSelected += MultipleACardSelected;
                await MultipleACardDrawer.OpenDrawerUI(new System.Collections.ObjectModel.ObservableCollection<AcardBillingResponse>(Acards));
                return false;
            }

            return true;
        }

        private async void MultipleACardSelected(object sender, MultipleACardDrawer.ACardSelectedEventArgs e)
        {
            // A null card from the drawer is ignored, so nothing is saved.
            if (e.ACard != null)
            {
                this.SelectedACard = e.ACard;
                await ProcessSelectedACard(SelectedACard);
            }
        }

        /// <summary>
        /// Collects one message per empty field. With only the receiver number filled it returns
        /// "Please enter a part. Please enter a PO Number. ", and it returns an empty string when
        /// all three are set.
        /// </summary>
        private string ValidateFields()
        {
            var errorMsg = "";
            if (string.IsNullOrEmpty(ACardField))
            {
                errorMsg = errorMsg + "Please enter a receiver number. ";
            }
            if (string.IsNullOrEmpty(PartNumberField))
            {
                errorMsg = errorMsg + "Please enter a part. ";
            }
            if (string.IsNullOrEmpty(PONumberField))
            {
                errorMsg = errorMsg + "Please enter a PO Number. ";
            }
            return errorMsg;
        }

        private void EntryFocused(object sender, FocusEventArgs e)
        {
            LastEntryFocused = "sender";
        }

        public bool IsRunning
        {
            get => isRunning;
            set
            {
                isRunning = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        public bool IsSearchEnabled
        {
            get => isSearchEnabled;
            set
            {
                isSearchEnabled = value;
                OnPropertyChanged(nameof(IsSearchEnabled));
            }
        }

        public bool ImportMedia
        {
            get => importMedia;
            set
            {
                importMedia = value;
                OnPropertyChanged(nameof(ImportMedia));
            }
        }

        /// <summary>
        /// Read-only pass-through to App.IsWoodShop; it raises no change notification.
        /// </summary>
        public bool IsWoodShop
        {
            get => App.IsWoodShop;
        }

        public bool IsWoodShopRepack
        {
            get => isWoodShopRepack;
            set
            {
                isWoodShopRepack = value;
                OnPropertyChanged(nameof(IsWoodShopRepack));
            }
        }

        public string ACardField
        {
            get => aCardField;
            set
            {
                aCardField = value;
                OnPropertyChanged(nameof(ACardField));
            }
        }

        public string PONumberField
        {
            get => poNumberField;
            set
            {
                poNumberField = value;
                OnPropertyChanged(nameof(PONumberField));
            }
        }

        public string PartNumberField
        {
            get => partNumberField;
            set
            {
                partNumberField = value;
                OnPropertyChanged(nameof(PartNumberField));
            }
        }

        public bool UploadingPhoto
        {
            get => uploadingPhoto;
            set
            {
                uploadingPhoto = value;
                OnPropertyChanged(nameof(UploadingPhoto));
            }
        }

        public float UploadProgress
        {
            get => uploadProgress;
            set
            {
                uploadProgress = value;
                OnPropertyChanged(nameof(UploadProgress));
            }
        }

        /// <summary>
        /// Bound to the scanner command. It stops early when the device cannot capture photos and
        /// does nothing further when the command parameter is null.
        /// </summary>
        private async void ScannerTapped(Object parm)
        {
            if (!MediaPicker.IsCaptureSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "You need to fix the problem of camera availability", "Ok");
                return;
            }

            if (parm != null)
            {
                //PHASE 1: Call the OCR API
                //Get S3 Credentials
                var apps = await AppHelper.GetApps();
                // The app entry named "TimeAppACards" supplies the region, access keys and bucket
                // used for both the upload and the OCR call.
                var app = apps.FirstOrDefault(x => x.app.appName == "TimeAppACards");

                var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = "Take Photo" });
                // A cancelled capture returns before the busy flags are changed.
                if (photo == null)
                {
                    return;
                }

                // The spinner is shown and search is disabled while upload, OCR and validation
                // run; both are restored after the branch below.
                IsRunning = true;
                IsSearchEnabled = false;

                // Same key scheme as the photo upload in ProcessSelectedACard: spaces are removed
                // and slashes become hyphens.
                var s3FileName = ("TORRONIXAcard" + "." + App.DeviceInfoData.WorkCenter.Workcenter + "." + App.TORRONIXServerTime.CurrentDateTime.ToString() + ".jpeg").Replace(" ", "").Replace("/", "-");
                var task = AWSHelper.UploadS3Object(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey, app.appBucket, photo.FullPath, s3FileName);

                // The upload is awaited before OCR starts because the OCR call reads the object
                // from the bucket by this key.
                await task;

                var taskOCR = AWSHelper.OCRPhoto(app.awsRegionEndpoint, app.awsAccessKey, app.awsSecretKey, app.appBucket, s3FileName);

                await taskOCR;

                // The task has already completed, so reading Result here does not block.
                var BarCode = taskOCR.Result;

                //PHASE 2: Call ACard API and get ACard number, Part number and PO number
                var taskCardInfo = ACardHelper.ValidateACardArray(BarCode);

                await taskCardInfo;

                var validatedAcard = taskCardInfo.Result;

                // Fields are filled only on exactly one match. No match or several matches show an
                // alert, then open the barcode scanner for a manual scan.
                if (validatedAcard != null && validatedAcard.acards.Count == 1)
                {
                    //Get Values and Set to Entry Boxes
                    SetEntryField(this.ReceiverNo, validatedAcard.acards[0].acardNumber);
                    SetEntryField(this.PO, validatedAcard.acards[0].pO_Num);
                    SetEntryField(this.Part, validatedAcard.acards[0].intlPart);

                }
                else
                {
                    //Show that a Card was not able to be found, so user should scan manually
                    await Application.Current.MainPage.DisplayAlert("Alert", "Acard not found", "Ok");

                    // The manual scan reads the card's three barcodes (part, PO, receiver) into
                    // the fields.
                    var barcodeScanner = new Views.BarcodeScanner(3);
                    // The scanner reports its barcodes through BarcodesRead, which fills the
                    // entries.
                    barcodeScanner.OnBarcodesRead += BarcodesRead;
                    await Application.Current.MainPage.Navigation.PushModalAsync(barcodeScanner);

                }

                // PushModalAsync completes once the scanner page is shown, so the flags are
                // restored while the user may still be scanning.
                IsRunning = false;
                IsSearchEnabled = true;

            }

        }
        /// <summary>
        /// Uses only the first barcode when a single field is targeted. The default case needs at
        /// least three barcodes.
        /// </summary>
        private void BarcodesRead(object sender, BarcodesReadEventArgs args)
        {
            switch (SelectedScanField)
            {
                case "Part":
                    SetEntryField(this.Part, args.Barcodes[0]);
                    break;
                case "PO":
                    SetEntryField(this.PO, args.Barcodes[0]);
                    break;
                case "ReceiverNo":
                    SetEntryField(this.ReceiverNo, args.Barcodes[0]);
                    break;
                default:
                    PopulateAllFields(args.Barcodes);
                    break;
            }
        }

        /// <summary>
        /// Expects the barcodes in order part, PO, receiver; a list with fewer than three items
        /// throws. The scanned text is shown first, then replaced with the system's values only
        /// when the search returns exactly one card.
        /// </summary>
        private async void PopulateAllFields(List<string> barCodes)
        {
            //Get Values and Set to Entry Boxes
            SetEntryField(this.Part, barCodes[0]);
            SetEntryField(this.PO, barCodes[1]);
            SetEntryField(this.ReceiverNo, barCodes[2]);

            //Use Values to verify ReceiverNo with Acard System
            var resp = await ACardHelper.SearchACard(barCodes[2], barCodes[1], barCodes[0]);

            if (resp != null && resp.Acards.Count == 1)
            {
                SetEntryField(this.Part, resp.Acards[0].IntlPart);
                SetEntryField(this.PO, resp.Acards[0].PO_Num);
                SetEntryField(this.ReceiverNo, resp.Acards[0].AcardNumber);
            }


        }

        /// <summary>
        /// Queues the text change on the UI thread so callers can use it after awaits that may
        /// resume elsewhere; the entry updates after this method returns, not during it.
        /// </summary>
        private void SetEntryField(Entry field, string value)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                field.Text = value;
            });
        }

        /// <summary>
        /// Payload of OnFormClosed: the form outcome, the edit request for the saved time study and
        /// the device's own work-center id, even when a wood-shop override was used for saving.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public EditTimestudyRequest TimeStudy { get; set; }
            public int WorkStationId { get; set; }
        }

        /// <summary>
        /// Signature of OnFormClosed handlers.
        /// </summary>
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
    }
}
