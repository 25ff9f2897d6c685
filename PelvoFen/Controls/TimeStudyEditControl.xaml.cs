/*
 * Edits one time study and saves it. The constructor wires the commands and then starts BindPage.
 * BindPage reads the media base URL setting before LoadTimeStudy builds the TimeStudyEmployees
 * child view, fetches the container, splits the media into photos and videos, colours the usage
 * button for wood-cut work centres and fills the scoreboard. Save, Complete and Cancel stop the
 * timers as needed. Saving gathers every employee's detail records into TimeStudy.Details, stores
 * the selected employees in device info and sends the request. Completing or cancelling then
 * raises OnFormClosed. Container and woodshop usage pages are pushed on top and report back
 * through their own events. TimeStudy and TimeStudyEmployees are the shared state every handler
 * reads, so LoadTimeStudy must have run before any command is used.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using PelvoFen.Models;
using PelvoFen.Interfaces;
using PelvoFen.Classes;
using PelvoFen.Api.Requests;
using PelvoFen.Views;
using PelvoFen.Helpers;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;
using System.Drawing;
using PelvoFen.ViewModels;
using static PelvoFen.Views.WoodshopUsage;
using Color = Xamarin.Forms.Color;
using PelvoFen.Controls.Local;
using static PelvoFen.Views.ContainersList;
using static PelvoFen.Classes.TimeStudyTypesAndStates;

namespace PelvoFen.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyEditControl : ContentView
    {
        /// <summary>
        /// Each command is created once in the constructor and routed to the matching Tapped
        /// handler further down this class.
        /// </summary>
        public Command CompleteTimeStudyCommand { get; }
        public Command SaveTimeStudyCommand { get; }
        public Command CancelTimeStudyCommand { get; }
        public Command InventoryTransactionsCommand { get; }
        public Command EditContainerCommand { get; set; }
        public Command ViewContainerCommand { get; set; }
        public Command RefreshContainerCommand { get; set; }
        public Command NoContainerCommand { get; set; }
        public Command PhotosVideosCommand { get; set; }
        public Command ShowScoreboardCommand { get; set; }
        public Command FavoritedCommand { get; set; }

        /// <summary>
        /// Static helpers are created once for the type and shared by every instance of this
        /// control.
        /// </summary>
        private static readonly LocalizationHelper LocalizationHelper = new LocalizationHelper();
        private static readonly InventoryReceivingHelper InventoryHelper = new InventoryReceivingHelper();
        private static readonly OffLineStorageHelper OfflineStorageHelper = new OffLineStorageHelper();
        private static readonly DeviceInfoHelper DeviceInfoHelper = new DeviceInfoHelper();
        private static readonly ContainersHelper ContainerHelper = new ContainersHelper();
        private static readonly TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        private static readonly AWSHelper AWSHelper = new AWSHelper();
        private static readonly AppHelper AppHelper = new AppHelper();
        private static readonly SettingsHelper SettingsHelper = new SettingsHelper();


        /// <summary>
        /// Re-raised by StartStopTimeStudies whenever the child TimeStudyEmployees view reports a
        /// start or stop, with the child's arguments wrapped inside.
        /// </summary>
        public delegate void StartStopTapped(object sender, StartStopTappedEventArgs e);
        public event StartStopTapped OnStartStopTapped;

        /// <summary>
        /// Raised only through CloseForm, carrying the final FormState and the TimeStudy request as
        /// it stands at that moment.
        /// </summary>
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        public event FormClosed OnFormClosed;

        /// <summary>
        /// Raised once at the end of LoadTimeStudy, after the child view exists and its selected
        /// employees can be read.
        /// </summary>
        public delegate void ExistingEmployees(object sender, ExistingEmployeesEventArgs e);
        public event ExistingEmployees OnExistingEmployees;

        /// <summary>
        /// Raised by ShowScoreboardTapped when a listener is attached; the arguments carry no data.
        /// </summary>
        public delegate void ShowScoreboard(object sender, ShowScoreboardEventArgs e);
        public event ShowScoreboard OnShowScorebard;

        /// <summary>
        /// The request every handler reads and mutates; saves send this field, and SaveContainer
        /// writes container values into it directly.
        /// </summary>
        private EditTimestudyRequest timeStudy;
        public EditTimestudyRequest TimeStudy
        {
            get { return timeStudy; }
            set
            {
                timeStudy = value;
                OnPropertyChanged("TimeStudy");
            }
        }

        /// <summary>
        /// Replaced by GetContainer, RefreshContainerTapped and NoContainerTapped; setting it
        /// raises a change notification so bound views update.
        /// </summary>
        private Container container;
        public Container Container
        {
            get { return container; }
            set
            {
                container = value;
                OnPropertyChanged("Container");
            }
        }

        /// <summary>
        /// Copied from the request in the constructor. It keys the inventory transaction lookups
        /// and is passed to both WoodshopUsage pages.
        /// </summary>
        private int ACardHeaderId { get; }

        /// <summary>
        /// Reported to OnFormClosed listeners. Complete, Save-and-exit and Cancel each close with
        /// their own value.
        /// </summary>
        public enum FormState
        {
            Completed,
            Saved,
            Cancel
        }

        public class StartStopTappedEventArgs : EventArgs
        {
            public TimeStudyEmployees.StartStopTappedEventArgs StartStopEventArgs { get; set; }
        }

        public class ExistingEmployeesEventArgs : EventArgs
        {
            public List<TimeStudyDetail> TimeStudyDetails { get; set; }
            public List<Employee> SavedEmployees { get; set; }
        }

        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public EditTimestudyRequest TimeStudy { get; set; }
        }

        public class ShowScoreboardEventArgs : EventArgs
        {
        }

        /// <summary>
        /// Picks the file extension in UploadPhotoVideoFile: .mp4 for video and .jpeg for photo.
        /// </summary>
        private enum UploadFileType
        {
            video,
            photo
        }

        /// <summary>
        /// Filled in LoadTimeStudy with the media whose URL contains ".jpg" or ".jpeg". PhotoTapped
        /// removes an item after a successful delete.
        /// </summary>
        private ObservableCollection<TimeStudyMedia> photos;
        public ObservableCollection<TimeStudyMedia> Photos
        {
            get { return photos; }
            set
            {
                photos = value;
                OnPropertyChanged("Photos");
            }
        }

        /// <summary>
        /// Filled in LoadTimeStudy with the media whose URL contains ".mp4", so an item matching
        /// neither pattern appears in neither list.
        /// </summary>
        private ObservableCollection<TimeStudyMedia> videos;
        public ObservableCollection<TimeStudyMedia> Videos
        {
            get { return videos; }
            set
            {
                videos = value;
                OnPropertyChanged("Videos");
            }
        }

        private bool uploadingPhoto;
        public bool UploadingPhoto
        {
            get { return uploadingPhoto; }
            set
            {
                uploadingPhoto = value;
                OnPropertyChanged("UploadingPhoto");
            }
        }

        private bool uploadingVideo;
        public bool UploadingVideo
        {
            get { return uploadingVideo; }
            set
            {
                uploadingVideo = value;
                OnPropertyChanged("UploadingVideo");
            }
        }

        private float uploadProgress;
        public float UploadProgress
        {
            get { return uploadProgress; }
            set
            {
                uploadProgress = value;
                OnPropertyChanged("UploadProgress");
            }
        }

        /// <summary>
        /// PhotosVideosTapped flips this flag together with the plus and minus flags. Starting from
        /// false, true, false, the panel is hidden and the plus sign is shown until the first tap.
        /// </summary>
        private bool photosVideosVisible;
        public bool PhotosVideosVisible
        {
            get { return photosVideosVisible; }
            set
            {
                photosVideosVisible = value;
                OnPropertyChanged("PhotosVideosVisible");
            }
        }


        private bool photosVideosPlusVisible = true;
        public bool PhotosVideosPlusVisible
        {
            get { return photosVideosPlusVisible; }
            set
            {
                photosVideosPlusVisible = value;
                OnPropertyChanged("PhotosVideosPlusVisible");
            }
        }

            
        private bool photosVideosMinusVisible;
        public bool PhotosVideosMinusVisible
        {
            get { return photosVideosMinusVisible; }
            set
            {
                photosVideosMinusVisible = value;
                OnPropertyChanged("PhotosVideosMinusVisible");
            }
        }

        /// <summary>
        /// Held as colour names or hex strings, presumably for binding. The selected and unselected
        /// values below are fixed.
        /// </summary>
        private string buttonBackgroundColor = "Gray";
        public string ButtonBackgroundColor
        {
            get { return buttonBackgroundColor; }
            set
            {
                buttonBackgroundColor = value;
                OnPropertyChanged("ButtonBackgroundColor");
            }
        }

        public string ButtonSelectedBackgroundColor
        {
            get { return "#2196f3"; }
        }
        public string ButtonUnSelectedBackgroundColor
        {
            get { return "Gray"; }
        }

        /// <summary>
        /// Read on every access from the current device's work centre grouping and never notified;
        /// it is only compared, with no caching.
        /// </summary>
        public bool IsWoodShop
        {
            get { return App.DeviceInfoData.WorkCenter.Grouping == "Woodshop"; }
        }

        private bool isWoodCutCard;
        public bool IsWoodCutCard
        {
            get { return isWoodCutCard; }
            set
            {
                isWoodCutCard = value;
                OnPropertyChanged("IsWoodCutCard");
            }
        }

        /// <summary>
        /// Stays false until LoadTimeStudy has created the child view; afterwards it reflects the
        /// child's state at the moment it is read.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return (TimeStudyEmployees != null) && (TimeStudyEmployees.TimeStudyState == TimeStudyTypesAndStates.TimeStudyState.Running);
            }
        }

        /// <summary>
        /// Set in GetScoreboardDetails from the first scoreboard entry. An empty scoreboard leaves
        /// the previous value in place.
        /// </summary>
        private float averageSecondsPerPkg;
        public float AverageSecondsPerPkg
        {
            get { return averageSecondsPerPkg; }
            set
            {
                averageSecondsPerPkg = value;
                OnPropertyChanged("AverageSecondsPerPkg");
            }
        }

        /// <summary>
        /// Filled by BindPage from the app setting and used as the prefix of every uploaded media
        /// URL.
        /// </summary>
        private string ACardMediaBaseURL;
        /// <summary>
        /// The setter also notifies CompleteButtonBackgroundColor, because that getter derives its
        /// colour from this flag.
        /// </summary>
        private bool completeTimeStudyEnabled;
        public bool CompleteTimeStudyEnabled
        {
            get { return completeTimeStudyEnabled; }
            set
            {
                completeTimeStudyEnabled = value;
                OnPropertyChanged("CompleteTimeStudyEnabled");
                OnPropertyChanged("CompleteButtonBackgroundColor");
            }
        }

        /// <summary>
        /// As with Complete, the setter notifies SaveButtonBackgroundColor, whose value depends on
        /// this flag.
        /// </summary>
        private bool saveTimeStudyEnabled;
        public bool SaveTimeStudyEnabled
        {
            get { return saveTimeStudyEnabled; }
            set
            {
                saveTimeStudyEnabled = value;
                OnPropertyChanged("SaveTimeStudyEnabled");
                OnPropertyChanged("SaveButtonBackgroundColor");
            }
        }

        /// <summary>
        /// Starts as "Red" and is set to "Green" by CompleteSaveButtonState once any timer reports
        /// it has stopped.
        /// </summary>
        private string timeRecorded = "Red";
        public string TimeRecorded
        {
            get { return timeRecorded; }
            set
            {
                timeRecorded = value;
                OnPropertyChanged("TimeRecorded");
            }
        }

        /// <summary>
        /// Set by LoadTimeStudy and SaveContainer. WoodShopUsageTapped refuses to open the usage
        /// page while this is false.
        /// </summary>
        private bool containerRecorded;
        public bool ContainerRecorded
        {
            get { return containerRecorded; }
            set
            {
                containerRecorded = value;
                OnPropertyChanged("ContainerRecorded");
            }
        }

        /// <summary>
        /// Green means inventory usage has been reported or a skip-container record was saved; Red
        /// means neither has happened.
        /// </summary>
        private string usageButtonColor;
        public string UsageButtonColor
        {
            get { return usageButtonColor; }
            set
            {
                usageButtonColor = value;
                OnPropertyChanged("UsageButtonColor");
            }
        }

        /// <summary>
        /// Toggled by NoContainerTapped. The setter also notifies NoSkipContainer, which is derived
        /// from it; EnableContainer is notified separately at the end of that handler.
        /// </summary>
        private bool skipContainer;
        public bool SkipContainer
        {
            get { return skipContainer; }
            set {
                skipContainer = value;
                OnPropertyChanged("SkipContainer");
                OnPropertyChanged("NoSkipContainer");
            }
        }
        public bool NoSkipContainer { get { return !SkipContainer; } }

        /// <summary>
        /// Gray while the container is skipped, otherwise Transparent. The value is recomputed on
        /// each read.
        /// </summary>
        public string EnableContainer
        {
            get
            {
                if (SkipContainer == true)
                {
                    return "Gray";
                }
                else
                {
                    return "Transparent";
                }
            }
        }

        #region Observables

        /// <summary>
        /// Created in LoadTimeStudy only when it is still null, so a repeated load reuses the same
        /// child view together with its running timers.
        /// </summary>
        public TimeStudyEmployees TimeStudyEmployees { get; set; }

        private string lastUpdated;
        public string LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                lastUpdated = value;
                OnPropertyChanged("LastUpdated");
            }
        }

        private string offlineStatus = "Online";
        public string OfflineStatus
        {
            get { return offlineStatus; }
            set
            {
                offlineStatus = value;
                OnPropertyChanged("OfflineStatus");
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Set to true as the last step of LoadTimeStudy, before the existing-employees event is
        /// raised.
        /// </summary>
        private bool TimeStudyLoaded { get; set; }

        #endregion

        #region Save Buttons Behavior

        /// <summary>
        /// Uses App.BlueColor while saving is enabled and Gray otherwise. The colour is kept in
        /// step by the SaveTimeStudyEnabled setter.
        /// </summary>
        public string SaveButtonBackgroundColor
        {
            get
            {
                if (SaveTimeStudyEnabled)
                {
                    return App.BlueColor;
                }
                else
                {
                    return "Gray";
                }
            }
        }

        public string CompleteButtonBackgroundColor
        {
            get
            {
                if (CompleteTimeStudyEnabled)
                {
                    return App.BlueColor;
                }
                else
                {
                    return "Gray";
                }
            }
        }

        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private bool displayInMaster = true;
        public bool DisplayInMaster
        {
            get { return displayInMaster; }
            set
            {
                displayInMaster = value;
                OnPropertyChanged("DisplayInMaster");
            }
        }

        /// <summary>
        /// The initial values are swapped once by the ShowHideStatsTapped call at the end of
        /// LoadTimeStudy. After loading, Show is therefore false and Hide is true.
        /// </summary>
        private bool showScoreboardVisible = true;
        public bool ShowScoreboardVisible
        {
            get { return showScoreboardVisible; }
            set
            {
                showScoreboardVisible = value;
                OnPropertyChanged("ShowScoreboardVisible");
            }
        }

        private bool hideScoreboardVisible = false;
        public bool HideScoreboardVisible
        {
            get { return hideScoreboardVisible; }
            set
            {
                hideScoreboardVisible = value;
                OnPropertyChanged("HideScoreboardVisible");
            }
        }

        /// <summary>
        /// Recreated on every GetScoreboardDetails call, so entries from an earlier study never
        /// carry over.
        /// </summary>
        private ScoreboardCalcs ScoreboardCalcs { get; set; }

        private string topScoresLabel;
        public string TopScoresLabel
        {
            get { return topScoresLabel; }
            set
            {
                topScoresLabel = value;
                OnPropertyChanged("TopScoresLabel");
            }
        }

        #endregion

        /// <summary>
        /// Passed to the TimeStudyEmployees child when it is created.
        /// </summary>
        private int CategoryId = 0;

        /// <summary>
        /// InitializeComponent must run before binding, because LoadTimeStudy uses
        /// TimeStudyEmployeesStack and ScoreboardList from the layout. BindPage is started without
        /// being awaited, so the constructor returns before the setting and the study have loaded.
        /// When autoBindPage is false, the caller has to call BindPage before any command touches
        /// TimeStudy or TimeStudyEmployees.
        /// </summary>
        public TimeStudyEditControl(EditTimestudyRequest timeStudy, int categoryId, bool loadPreviousTimes = true, bool autoBindPage = true)
        {
            CompleteTimeStudyCommand = new Command(CompleteTimeStudyTapped);
            SaveTimeStudyCommand = new Command(SaveTimeStudyTapped);
            CancelTimeStudyCommand = new Command(CancelTapped);
            InventoryTransactionsCommand = new Command(WoodShopUsageTapped);
            RefreshContainerCommand = new Command(RefreshContainerTapped);
            ViewContainerCommand = new Command(ViewContainerTapped);
            EditContainerCommand = new Command(EditContainerTapped);
            NoContainerCommand = new Command(NoContainerTapped);
            PhotosVideosCommand = new Command(PhotosVideosTapped);
            ShowScoreboardCommand = new Command(ShowScoreboardTapped);
            FavoritedCommand = new Command(FavoritedTapped);

            ACardHeaderId = timeStudy.ACardHeaderId;
            CategoryId = categoryId;

            InitializeComponent();

            // A card numbered "INDIRECT" is forced to one package before binding. This keeps the
            // container handlers' zero-package guard from blocking it.
            if (timeStudy.AcardNumber == "INDIRECT")
            {
                timeStudy.Packages = 1;
            }

            if (autoBindPage)
            {
                BindPage(timeStudy, loadPreviousTimes);
            }

            // On the woodshop work centre, saving is enabled right away, without waiting for a
            // timer to stop or employees to be added.
            if(App.DeviceInfoData.WorkCenter.Id == App.WoodShopWorkCenterId)
            {
                SaveTimeStudyEnabled = true;
            }

        }

        /// <summary>
        /// Reads the media base URL first, so that uploads made after loading get a full URL. The
        /// time study is loaded only after that.
        /// </summary>
        public async Task BindPage(EditTimestudyRequest timeStudy, bool loadPreviousTimes)
        {
            var ACardMediaBaseURLSetting = await SettingsHelper.GetAppSetting("ACardMediaBaseURL");
            ACardMediaBaseURL = ACardMediaBaseURLSetting.Value;

            await LoadTimeStudy(timeStudy, loadPreviousTimes);
        }

        /// <summary>
        /// Called when the usage page pushed by WoodShopUsageTapped closes. Saved turns the usage
        /// button green. TimeStudy is notified in every case so that bindings read its current
        /// values again.
        /// </summary>
        private void WoodshopUsageFormUnload(object sender, WoodshopUsage.FormClosedEventArgs args)
        {
            WoodshopUsage.FormState formState = args.FormState;

            if (formState == WoodshopUsage.FormState.Saved)
            {
                UsageButtonColor = "Green";
            }

            OnPropertyChanged("TimeStudy");
        }

        /// <summary>
        /// Clamps a negative quantity to 1, so -3 becomes 1 while 0 is kept. The load then builds
        /// or reuses the employee view and makes it the only child of the stack before the
        /// remaining data is loaded.
        /// </summary>
        private async Task LoadTimeStudy(EditTimestudyRequest timeStudy, bool loadPreviousTimes)
        {
            if (timeStudy.Quantity < 0)
            {
                timeStudy.Quantity = 1;
            }

            if (TimeStudyEmployees == null)
            {
                TimeStudyEmployees = new TimeStudyEmployees(timeStudy, CategoryId, loadPreviousTimes);
                TimeStudyEmployees.OnStartStopTapped += StartStopTimeStudies;
            }

            if (TimeStudyEmployeesStack.Children.Count > 0)
            {
                TimeStudyEmployeesStack.Children.Clear();
            }

            TimeStudyEmployeesStack.Children.Add(TimeStudyEmployees);
            TimeStudyEmployees.OnTimerStartedStopped += CompleteSaveButtonState;
            TimeStudyEmployees.OnEmployeesAdded += EmployeesAdded;
            TimeStudy = timeStudy;
            // A wood-cut card is any study opened at either of the two wood cutting work centre
            // ids defined on App.
            IsWoodCutCard = App.DeviceInfoData.WorkCenter.Id == App.WoodCutting || App.DeviceInfoData.WorkCenter.Id == App.WoodCardCutting;
            await GetContainer(timeStudy.ContainerId);
            // The extension match uses string.Contains, which is case-sensitive. A URL ending in
            // ".JPG" therefore lands in neither list.
            Photos = new ObservableCollection<TimeStudyMedia>((timeStudy.Media.Where(x => x.Url.Contains(".jpg") || x.Url.Contains(".jpeg")).ToList()));
            Videos = new ObservableCollection<TimeStudyMedia>((timeStudy.Media.Where(x => x.Url.Contains(".mp4")).ToList()));
            ContainerRecorded = (TimeStudy.ContainerId == 0) ? false : true;

            // For wood-cut cards, the usage colour comes from the inventory transactions: Green
            // with at least one transaction, Red when the list is empty or the lookup returns
            // null.
            if (IsWoodCutCard)
            {
                var transactions = await InventoryHelper.GetInventoryTransactionsByACardHeaderId(ACardHeaderId, App.DeviceInfoData.WorkCenter.Id);

                if (transactions != null)
                {
                    if (transactions.Transactions.Count > 0)
                    {
                        UsageButtonColor = "Green";
                    }
                    else
                    {
                        UsageButtonColor = "Red";
                    }
                }
                else
                {
                    UsageButtonColor = "Red";
                }
            }

            // The scoreboard must be calculated first, and then the call below swaps the show and
            // hide flags from their initial values.
            await GetScoreboardDetails(TimeStudy);
            ShowHideStatsTapped(null, null);
            TimeStudyLoaded = true;
            // Workers recorded on the details but not on the study now (an INDIRECT card loads
            // none from its details) are offered to be added again. The listener trims the list
            // it is given, so it gets a copy.
            OnExistingEmployees?.Invoke(this, new ExistingEmployeesEventArgs { TimeStudyDetails = timeStudy.Details.ToList(), SavedEmployees = TimeStudyEmployees.SelectedEmployees().ToList() });
        }

        /// <summary>
        /// A null id leaves Container unchanged. Any other value, including 0, is looked up through
        /// a new ContainersHelper.
        /// </summary>
        private async Task GetContainer(int? containerId)
        {
            if (containerId != null)
            {
                var containersHelper = new ContainersHelper();
                Container = await containersHelper.GetContainer((int)containerId);
            }
        }

        /// <summary>
        /// Captures a photo, uploads it, registers the returned URL against the study and then
        /// deletes the local capture file. An empty URL means the upload failed and was already
        /// reported, so the method returns and the file is kept. Any exception is shown in an alert
        /// that carries its message.
        /// </summary>
        public async void AddPhotoPressed(object sender, EventArgs e)
        {
            try
            {
                if (!MediaPicker.IsCaptureSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "You need to fix the problem of camera availability", "Ok");
                }

                var photo = await MediaPicker.CapturePhotoAsync(
                    new MediaPickerOptions
                    {
                        Title = "Take Photo"
                    }
                );

                // A null result means the capture produced no file, for example when it was
                // dismissed, so nothing is uploaded.
                if (photo != null)
                {
                    var photoURL = await UploadPhotoVideoFile(photo, UploadFileType.photo);
                    if (string.IsNullOrEmpty(photoURL)) return;
                    await TimeStudyHelper.MaintainACardStaticFile(TimeStudy.Id, photoURL, false);

                    System.IO.File.Delete(photo.FullPath);
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("An Error Occurred - AddPhotoPressed", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Same flow as AddPhotoPressed, using video capture. The action is logged first, before
        /// any camera check.
        /// </summary>
        public async void AddVideoPressed(object sender, EventArgs e)
        {
            try
            {
                await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Add Video", CurrentTimeStudy());

                if (!MediaPicker.IsCaptureSupported)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "You need to fix the problem of camera availability", "Ok");
                }

                var video = await MediaPicker.CaptureVideoAsync(
                    new MediaPickerOptions
                    {
                        Title = "Take Video"
                    }
                );

                if (video != null)
                {
                    var videoURL = await UploadPhotoVideoFile(video, UploadFileType.video);
                    if (string.IsNullOrEmpty(videoURL)) return;
                    await TimeStudyHelper.MaintainACardStaticFile(TimeStudy.Id, videoURL, false);

                    System.IO.File.Delete(video.FullPath);
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("An Error Occurred - Add Video Pressed", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Looks up the "TimeAppACards" entry to get the region, keys and bucket, builds the object
        /// name and uploads the local file. It returns the base URL plus the object name, or an
        /// empty string after showing an error alert when the upload reports failure.
        /// </summary>
        private async Task<string> UploadPhotoVideoFile(FileResult fileResult, UploadFileType fileType)
        {
            var apps = await AppHelper.GetApps();
            var apiApp = apps.FirstOrDefault(x => x.app.appName == "TimeAppACards");

            var s3FileName = "";

            switch (fileType)
            {
                case UploadFileType.video: 
                    // The name combines the work centre and the server time. Spaces are removed
                    // and slashes become dashes, so a time text like "1/2 3" turns into "1-23".
                    s3FileName = $"TORRONIXAcard.{App.DeviceInfoData.WorkCenter.Workcenter}.{App.TORRONIXServerTime.CurrentDateTime.ToString()}.mp4".Replace(" ", "").Replace("/", "-");
                    break;
                case UploadFileType.photo: 
                    s3FileName = $"TORRONIXAcard.{App.DeviceInfoData.WorkCenter.Workcenter}.{App.TORRONIXServerTime.CurrentDateTime.ToString()}.jpeg".Replace(" ", "").Replace("/", "-");
                    break;
            }

            var uploaded = await AWSHelper.UploadS3Object(apiApp.awsRegionEndpoint, apiApp.awsAccessKey, apiApp.awsSecretKey, apiApp.appBucket, fileResult.FullPath, s3FileName);

            if (uploaded == false)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error Uploading Photo/Video", "Ok");
                return "";
            }
            else
            {
                return $"{ACardMediaBaseURL}{s3FileName}";
            }    
        }

        /// <summary>
        /// The tap parameter is the TimeStudyMedia item. View loads the URL into a MediaView and
        /// pushes it modally. Delete removes the item from Photos only when DeletePhoto returns a
        /// non-null result. Cancel or dismissing the sheet does nothing.
        /// </summary>
        private async void PhotoTapped(object sender, EventArgs e)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Add Photo", CurrentTimeStudy());

            var args = e as TappedEventArgs;
            var photo = args.Parameter as TimeStudyMedia;
                
            var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
            var viewPhotoPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailViewPhoto");
            var deletePhotoPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailDeletePhoto");
            var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailPhotoActions");

            var action = await Application.Current.MainPage.DisplayActionSheet(promptHeader, cancelPrompt, null, new string[] { viewPhotoPrompt, deletePhotoPrompt});

            if (action == viewPhotoPrompt)
            {
                MediaView mv = new MediaView();
                await mv.DisplayMedia(photo.Url);
                await Application.Current.MainPage.Navigation.PushModalAsync(mv);
            }
            else if (action == deletePhotoPrompt)
            {
                var success = await TimeStudyHelper.DeletePhoto(photo.Url);

                if (success != null)
                {
                    Photos.Remove(photo);
                }
            }
        }

        /// <summary>
        /// Mirrors PhotoTapped for videos. Deletion goes through the same DeletePhoto helper, and
        /// the item leaves Videos only on a non-null result.
        /// </summary>
        private async void VideoTapped(object sender, EventArgs e)
        {
            var args = e as TappedEventArgs;
            var video = args.Parameter as TimeStudyMedia;

            var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailVideoActions");
            var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
            var viewVideoPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailViewVideo");
            var deleteVideoPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailDeleteVideo");

            var action = await Application.Current.MainPage.DisplayActionSheet(promptHeader, cancelPrompt, null, new string[] { viewVideoPrompt, deleteVideoPrompt });

            if (action == viewVideoPrompt)
            {
                MediaView mv = new MediaView();
                await mv.DisplayMedia(video.Url);
                await Application.Current.MainPage.Navigation.PushModalAsync(mv);
            }
            else if (action == deleteVideoPrompt)
            {
                var success = await TimeStudyHelper.DeletePhoto(video.Url);

                if (success != null)
                {
                    Videos.Remove(video);
                }
            }
        }

        /// <summary>
        /// Only a stop enables Complete and Save and marks the time as recorded. A start leaves all
        /// three as they are, so once set they stay set.
        /// </summary>
        private void CompleteSaveButtonState(object sender, TimeStudyEmployees.TimerStartedStoppedEventArgs e)
        {
            if (e.TimerRunning == false)
            {
                TimeRecorded = "Green";
                CompleteTimeStudyEnabled = true;
                SaveTimeStudyEnabled = true;
            }
        }

        /// <summary>
        /// In the woodshop grouping with a container expected, adding employees enables Save only
        /// when a container id is already set. Every other case enables Save at once.
        /// </summary>
        private void EmployeesAdded(object sender, TimeStudyEmployees.EmployeesAddedEventArgs e)
        {
            if (IsWoodShop && !SkipContainer)
            {
                if (TimeStudy.ContainerId != 0)
                {
                    SaveTimeStudyEnabled = true;
                }
            }
            else
            {
                SaveTimeStudyEnabled = true;
            }
        }

        /// <summary>
        /// Logs the action and then asks for confirmation in CancelTimeStudy.
        /// </summary>
        private async void CancelTapped(object parameters)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Cancel Timestudy", CurrentTimeStudy());
            await CancelTimeStudy();
        }

        /// <summary>
        /// IsBusy covers the confirmation prompt. Yes stops every employee timer and closes with
        /// Cancel, provided a listener is attached; the offline copy is kept. No, Cancel or
        /// dismissing leaves the study running.
        /// </summary>
        private async Task CancelTimeStudy()
        {
            IsBusy = true;

            var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailAreYouSure");
            var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
            var yesPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailYes");
            var noPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailNo");

            var action = await Application.Current.MainPage.DisplayActionSheet(promptHeader, cancelPrompt, null, new string[] { yesPrompt, noPrompt });

            if (action == yesPrompt)
            {
                TimeStudyEmployees.StopAllEmployeeTimers();

                if (OnFormClosed != null)
                {
                    CloseForm(FormState.Cancel, TimeStudy, false);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// After Yes, the study is saved with the Complete flag, a success message and stopped
        /// timers. The form closes as Completed only if that save returned true; otherwise
        /// SaveTimeStudy has already shown the error.
        /// </summary>
        private async void CompleteTimeStudyTapped(object parameters)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Complete Timestudy", CurrentTimeStudy());

            var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailCompleteTimeStudyPrompt");
            var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
            var yesPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailYes");
            var noPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailNo");

            var action = await Application.Current.MainPage.DisplayActionSheet(promptHeader, cancelPrompt, null, new string[] { yesPrompt, noPrompt });

            if (action == yesPrompt)
            {
                if (!await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Complete, true, true)) return;

                CloseForm(FormState.Completed, TimeStudy, false);
            }
        }

        /// <summary>
        /// Replaces Details with every record collected by GatherTimeRecords. It then stores the
        /// selected employees in device info and persists that.
        /// </summary>
        private async Task GatherTimeStudyDetailRecords()
        {
            TimeStudy.Details = await GatherTimeRecords(true);
            App.DeviceInfoData.TimeStudyEmployees = TimeStudyEmployees.SelectedEmployees();
            await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
        }

        /// <summary>
        /// ButtonState disables SaveButton and sets IsBusy first. Timers are stopped when asked,
        /// device info is updated, the details are gathered and the TimeStudy field is sent. A
        /// result without "Success" (case-sensitive) is shown as an error, re-enables the button
        /// and returns false. Otherwise the optional success alert is shown, the button is
        /// re-enabled and the method returns true.
        /// </summary>
        public async Task<bool> SaveTimeStudy(EditTimestudyRequest timeStudy, int completeFlag, bool displaySuccessMessage, bool stopTimers)
        {
            await ButtonState(SaveButton, false);

            if (stopTimers == true)
            {
                TimeStudyEmployees.StopAllEmployeeTimers();
            }

            App.DeviceInfoData.TimeStudyEmployees = TimeStudyEmployees.SelectedEmployees();

            await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
            await GatherTimeStudyDetailRecords();

            var result = await TimeStudyHelper.UpdateTimestudy(TimeStudy, completeFlag);

            if(result.Contains("Success") == false)
            {
                await Application.Current.MainPage.DisplayAlert("Error - SaveTimeStudy", result, "Ok");
                await ButtonState(SaveButton, true);
                return false;
            }

            if (displaySuccessMessage == true)
            {
                var successPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailSuccess");
                var timeStudySaved = LocalizationHelper.LocalizationText("TimeStudyDetailTimeStudySavedSuccess");
                var okPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailOk");

                await Application.Current.MainPage.DisplayAlert(successPrompt, timeStudySaved, okPrompt);
            }

            await ButtonState(SaveButton, true);
            return true;
        }

        /// <summary>
        /// Saves with a message and stopped timers and stops if that fails. For wood-cut cards it
        /// lists the reported transactions; answering No opens the post-usage page and ends here,
        /// while Yes or Cancel falls through. Finally it asks whether to exit, closing as Saved
        /// only on the exit answer.
        /// </summary>
        private async void SaveTimeStudyTapped(object parameters)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Save Timestudy", CurrentTimeStudy());

            var saveSuccess = await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Save, true, true);

            if (!saveSuccess) return;

            if (IsWoodCutCard)
            {
                var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailInventoryPrompt");
                // The built text is what the sheet displays. For example, two transactions of 4
                // Oak and 2 Pine give the lines "4 - Oak" and "2 - Pine" followed by "Is this
                // correct?".
                string inventoryPrompt = "You reported the following transactions" + System.Environment.NewLine;

                var transactions = await InventoryHelper.GetInventoryTransactionsByACardHeaderId(ACardHeaderId, App.DeviceInfoData.WorkCenter.Id);

                // When the lookup returns null, no lines are added and only the opening sentence
                // and the question appear.
                if (transactions != null)
                foreach (var transaction in transactions.Transactions)
                {

                    inventoryPrompt += $"{transaction.TransactionQty} - {transaction.InventoryDescription}{Environment.NewLine}";

                }

                

                inventoryPrompt += "Is this correct?";

                var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
                var yesPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailYes");
                var noPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailNo");

                var action = await Application.Current.MainPage.DisplayActionSheet(inventoryPrompt, cancelPrompt, null, new string[] { yesPrompt, noPrompt });

                if (action == noPrompt)
                {
                    PostUsageFormLoad();
                    return;
                }
            }

            {
                var promptHeader = LocalizationHelper.LocalizationText("TimeStudyDetailExitTimeStudy");
                var cancelPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailCancel");
                var exitTimeStudyPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailExitConfirmation");
                var stayHerePrompt = LocalizationHelper.LocalizationText("TimeStudyDetailStayHerePrompt");

                var action = await Application.Current.MainPage.DisplayActionSheet(promptHeader, cancelPrompt, null, new string[] { exitTimeStudyPrompt, stayHerePrompt });

                if (action == exitTimeStudyPrompt)
                {
                    CloseForm(FormState.Saved, TimeStudy, false);
                }
            }
                

            

        }

        /// <summary>
        /// Marshalled to the main thread because it changes a view. IsBusy is always the inverse of
        /// the button's enabled state.
        /// </summary>
        private async Task ButtonState(LocalButton button, bool state)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsBusy = !state;
                button.IsEnabled = state;
            });
        }

        /// <summary>
        /// Fetches the header record by id through a fresh helper instance; nothing in this method
        /// stores the result.
        /// </summary>
        private async Task<EditTimestudyRequest> GetTimeStudy(int timeStudyId)
        {
            // refresh timestudy header record
            var timeStudyHelper = new TimeStudyHelper();
            return await timeStudyHelper.GetTimeStudyById(timeStudyId);
        }

        /// <summary>
        /// The push is not awaited. The closing event reaches PostUsageFormUnload, which only reads
        /// the reported state.
        /// </summary>
        private void PostUsageFormLoad()
        {
            WoodshopUsage postUsage = new WoodshopUsage(TimeStudy, ACardHeaderId);
            postUsage.OnFormClosed += PostUsageFormUnload;
            Navigation.PushAsync(postUsage);
        }

        private void PostUsageFormUnload(object sender, WoodshopUsage.FormClosedEventArgs args)
        {
            WoodshopUsage.FormState formState = args.FormState;
        }

        /// <summary>
        /// The event always carries the TimeStudy field. When deleteOfflineFile is true, the
        /// offline copy of that field is deleted before listeners are notified.
        /// </summary>
        private void CloseForm(FormState formState, EditTimestudyRequest timeStudy, bool deleteOfflineFile)
        {
            if (deleteOfflineFile == true)
            {
                OfflineStorageHelper.DeleteFile(TimeStudy);
            }

            OnFormClosed?.Invoke(this, new FormClosedEventArgs()
            {
                FormState = formState,
                TimeStudy = TimeStudy
            });
        }

        /// <summary>
        /// Shown by the container handlers when quantity or packages is zero, since both values are
        /// passed on to the container pages.
        /// </summary>
        private async Task EnterQuantityPackagesFirstAlert()
        {
            var alertPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailAlert");
            var quantityPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailQuantityPrompt");
            var okPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailOk");

            await Application.Current.MainPage.DisplayAlert(alertPrompt, quantityPrompt, okPrompt);
        }

        /// <summary>
        /// Requires a non-zero quantity and package count. It logs the action and, when a container
        /// id is set, fetches that container and pushes ContainerEdit with the container quantity
        /// and the package count. A zero id pushes nothing. IsBusy is cleared once the push
        /// returns.
        /// </summary>
        private async void ViewContainerTapped(object parameters)
        {

            if (TimeStudy.Quantity == 0 || TimeStudy.Packages == 0)
            {
                await EnterQuantityPackagesFirstAlert();
                return;
            }

            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "View Container", CurrentTimeStudy());

            IsBusy = true;
            if (TimeStudy.ContainerId != 0)
            {

                var containersHelper = new ContainersHelper();

                var container = await containersHelper.GetContainer(TimeStudy.ContainerId.GetValueOrDefault());

                ContainerEdit containerEdit = new ContainerEdit(container, TimeStudy.ContainerQty, (int)TimeStudy.Packages, true);
                await Application.Current.MainPage.Navigation.PushAsync(containerEdit, true);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Applies the same quantity and package guard, then pushes ContainersList through Shell
        /// navigation. The chosen container comes back through ContainerCompleted. IsBusy is
        /// cleared right after the push, not when the user finishes.
        /// </summary>
        private async void EditContainerTapped(object parameters)
        {
            if (TimeStudy.Quantity == 0 || TimeStudy.Packages == 0)
            {
                await EnterQuantityPackagesFirstAlert();
                return;
            }

            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Edit Container", CurrentTimeStudy());
            
            IsBusy = true;

            ContainersList containersList = new ContainersList((int)TimeStudy.Quantity, (int)TimeStudy.Packages, TimeStudy);
            containersList.OnTimeStudyContainersComplete += ContainerCompleted;
            await Shell.Current.Navigation.PushAsync(containersList);

            IsBusy = false;
        }

        /// <summary>
        /// Only the Save state is handled: the chosen container is written into the study, which is
        /// then saved with no message and without stopping timers. Any other state is ignored.
        /// </summary>
        private async void ContainerCompleted(object sender, TimeStudyContainersCompleteEventArgs e)
        {
            if (e.FormState == ContainersList.CompletedFormState.Save)
            {
                await SaveContainer(e.BuildContainer.id, e.BuildContainerQuantity, e.BuildContainer.partNo, e.BuildContainer.RecipeId);
                await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Save, false, false);
            }
        }

        /// <summary>
        /// Writes the four container fields, reloads Container from the new id and notifies
        /// TimeStudy because its fields were changed in place. A zero id marks no container as
        /// recorded.
        /// </summary>
        private async Task SaveContainer(int containerId, int buildQuantity, string containerPartNo, int recipeId)
        {
            TimeStudy.ContainerId = containerId;
            TimeStudy.ContainerQty = buildQuantity;
            TimeStudy.ContainerPartNo = containerPartNo;
            TimeStudy.RecipeId = recipeId;

            await GetContainer(TimeStudy.ContainerId);
            OnPropertyChanged("TimeStudy");
            ContainerRecorded = containerId != 0;
        }

        /// <summary>
        /// On focus, selects the whole entry so typing replaces it. The selection is queued on the
        /// main thread so it is applied after the focus event returns. Null text selects nothing.
        /// </summary>
        private void SelectText(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;

            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }

        /// <summary>
        /// Collects detail records from the current employee buttons first and then from the
        /// removed ones. Time recorded by workers who were taken off the study is therefore still
        /// sent with the save.
        /// </summary>
        private async Task<List<TimeStudyDetail>> GatherTimeRecords(bool newOnly)
        {
            var retVal = new List<TimeStudyDetail>();

            newOnly = false;

            foreach (TimeStudyEmployeeButton tsEmp in TimeStudyEmployees.TimeStudyEmployeeList)
            {
                foreach (TimeStudyDetail tsDetail in tsEmp.EmployeeTimeDetails.TimeStudyDetails)
                {
                    retVal.Add(tsDetail);
                }
            }

            foreach (TimeStudyEmployeeButton tsEmp in TimeStudyEmployees.RemovedTimeStudyEmployeeList)
            {
                foreach (TimeStudyDetail tsDetail in tsEmp.EmployeeTimeDetails.TimeStudyDetails)
                {
                    retVal.Add(tsDetail);
                }
            }

            if (newOnly)
            {
                return retVal.Where(x => x.Id == 0).ToList();
            }
            else
            {
                return retVal;
            }
        }

        /// <summary>
        /// Uses a far-future and a far-past sentinel so the first detail always replaces both. For
        /// example, 8:00–9:00 and 8:30–10:00 give a start of 8:00 and an end of 10:00. With no
        /// details, the sentinels themselves become the start and end.
        /// </summary>
        private void SetStartStopTime(EditTimestudyRequest timeStudy)
        {
            DateTime earliestStartTime = new DateTime(3000, 2, 17);
            DateTime latestStopTime = new DateTime(1900, 2, 17);

            foreach (TimeStudyDetail detail in timeStudy.Details)
            {
                if (earliestStartTime > detail.StartTime)
                {
                    earliestStartTime = detail.StartTime;
                }

                if (latestStopTime < detail.EndTime)
                {
                    latestStopTime = detail.EndTime;
                }
            }

            timeStudy.StartDateTime = earliestStartTime;
            timeStudy.EndDateTime = latestStopTime;
        }

        /// <summary>
        /// An emptied entry is reset to "0" and selected, so the next keystroke replaces it.
        /// Setting the text raises this event again, but the length is then 1, so the change
        /// happens only once.
        /// </summary>
        private void CheckForBlankText(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry textBox)
            {
                if (textBox.Text.Length == 0)
                {
                    textBox.Text = "0";
                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        textBox.CursorPosition = 0;
                        textBox.SelectionLength = textBox.Text != null ? textBox.Text.Length : 0;
                    });
                }
            }
        }

        /// <summary>
        /// Refuses to continue until a container is recorded. It then logs the action, saves
        /// without a message or stopping timers, pushes WoodshopUsage, and WoodshopUsageFormUnload
        /// handles the return.
        /// </summary>
        private async void WoodShopUsageTapped(object parameters)
        {
            if (ContainerRecorded == false)
            {
                var errorPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailError");
                var containerPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailSpecifyContainer");
                var okPrompt = LocalizationHelper.LocalizationText("TimeStudyDetailOk");

                await Application.Current.MainPage.DisplayAlert(errorPrompt, containerPrompt, okPrompt);
                return;
            }

            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Woodshop Usage", CurrentTimeStudy());

            // save time study first
            await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Save, false, false);

            WoodshopUsage woodshopUsage = new WoodshopUsage(timeStudy, ACardHeaderId);
            woodshopUsage.OnFormClosed += WoodshopUsageFormUnload;
            await Navigation.PushAsync(woodshopUsage);

        }

        /// <summary>
        /// A null container id is looked up as 0 through GetValueOrDefault. The reloaded container
        /// replaces the current one.
        /// </summary>
        private async void RefreshContainerTapped(object parameters)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Refresh Container", CurrentTimeStudy());
            Container = await ContainerHelper.GetContainer(TimeStudy.ContainerId.GetValueOrDefault());
        }

        /// <summary>
        /// Forwards the child's start or stop to this control's own listeners, with the original
        /// arguments wrapped inside.
        /// </summary>
        private void StartStopTimeStudies(object sender, TimeStudyEmployees.StartStopTappedEventArgs args)
        {
            if (OnStartStopTapped != null)
            {
                OnStartStopTapped(this, new StartStopTappedEventArgs() { StartStopEventArgs = args });
            }
        }

        /// <summary>
        /// The flag is toggled before anything else, so the branch follows the new value. Skipping
        /// records a fixed container with quantity 1 and recipe 0, saves and marks usage Green.
        /// Un-skipping clears the container, saves and marks usage Red. Neither save stops the
        /// timers or shows a message.
        /// </summary>
        private async void NoContainerTapped()
        {
            SkipContainer = !SkipContainer;

            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "No Container", CurrentTimeStudy());

            if (SkipContainer)
            {
                Container = await ContainerHelper.GetContainer(3249);

                await SaveContainer(Container.id, 1, Container.partNo, 0);
                await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Save, false, false);
                UsageButtonColor = "Green";
            }
            else
            {
                // Zero id, zero quantity and an empty part number represent "no container".
                // SaveContainer sets ContainerRecorded to false for a zero id.
                await SaveContainer(0, 0, "", 0);
                await SaveTimeStudy(TimeStudy, (int)Models.Enums.TimeStudySave.Save, false, false);
                UsageButtonColor = "Red";
            }

            OnPropertyChanged("EnableContainer");
        }

        /// <summary>
        /// Stops every employee timer and the child's auto-save. StartTimeStudies restarts only the
        /// timers.
        /// </summary>
        public void StopTimeStudies()
        {
            TimeStudyEmployees.StopAllEmployeeTimers();
            TimeStudyEmployees.StopAutoSave();
        }

        public void StartTimeStudies()
        {
            TimeStudyEmployees.StartAllEmployeeTimers();
        }

        /// <summary>
        /// Passes the event and its work centre id unchanged to the employee view.
        /// </summary>
        public void ProcessBLEvent(int BLWorkCenterId, BLEvent blEvent)
        {
            TimeStudyEmployees.ProcessBLEvent(BLWorkCenterId, blEvent);
        }

        /// <summary>
        /// Builds a fresh scoreboard for the study and binds it to ScoreboardList. The label's "*"
        /// is replaced by the entry count, so a template "Top * Scores" with 5 entries reads "Top 5
        /// Scores".
        /// </summary>
        private async Task GetScoreboardDetails(EditTimestudyRequest timeStudy)
        {
            ScoreboardCalcs = new ScoreboardCalcs();
            await ScoreboardCalcs.CalculateScoreboard(timeStudy);

            if (ScoreboardCalcs.ScoreboardList.Count > 0)
            {
                AverageSecondsPerPkg = ScoreboardCalcs.ScoreboardList[0].AverageSecondsPerPkg;
            }

            ScoreboardList.ItemsSource = ScoreboardCalcs.ScoreboardList;
            TopScoresLabel = LocalizationHelper.LocalizationText("TimeStudyTopScores").Replace("*", ScoreboardCalcs.ScoreboardList.Count.ToString());
        }

        /// <summary>
        /// Swaps both flags together, so exactly one of Show and Hide stays visible as long as they
        /// began opposite.
        /// </summary>
        private void ShowHideStatsTapped(object sender, EventArgs e)
        {
            ShowScoreboardVisible = !ShowScoreboardVisible;
            HideScoreboardVisible = !HideScoreboardVisible;
        }

        /// <summary>
        /// Logged under the "Add Photo" label. It then flips the panel and its plus and minus icons
        /// together.
        /// </summary>
        private async void PhotosVideosTapped(object parameters)
        {
            await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Add Photo", CurrentTimeStudy());

            PhotosVideosVisible = !PhotosVideosVisible;
            PhotosVideosPlusVisible = !PhotosVideosPlusVisible;
            PhotosVideosMinusVisible = !PhotosVideosMinusVisible;
        }

        /// <summary>
        /// Nothing is raised or logged when no listener is attached; otherwise the log entry is
        /// written after the listeners have run.
        /// </summary>
        private async void ShowScoreboardTapped(object parameters)
        {
            if (OnShowScorebard != null)
            {
                OnShowScorebard(this, new ShowScoreboardEventArgs());
                await TimeStudyHelper.AddTabletLog(App.DeviceInfoData.User.username, App.DeviceInfoData.WorkCenter.Workcenter, App.TORRONIXServerTime.CurrentDateTime, "Show Scoreboard", CurrentTimeStudy());
            }
        }

        /// <summary>
        /// Builds the label used in every tablet log entry as card, part and PO joined by " - ",
        /// for example "A12 - P9 - PO7".
        /// </summary>
        private string CurrentTimeStudy()
        {
            return TimeStudy.AcardNumber + " - " + TimeStudy.IntlPart + " - " + TimeStudy.PONum;
        }

        private void FavoritedTapped(object obj)
        {
        }

    }
}
