/*
 * Shows the time studies of the device's current work center for a chosen date. Users can search
 * them, switch work center, and open, complete or start studies. Loading goes through
 * PopulateTimestudies, which fetches from TimeStudyHelper, keeps the full result in
 * unfilteredTimeStudies, and hands the shown set both to the TimeStudies property and to the
 * TimeStudyList child, where ApplyACardFilter narrows it. Taps on the child list either raise
 * OnTimeStudyPicked in picker mode or lead through an action sheet to one of two editors chosen by
 * TimeStudyEditScreen. Lists are fetched for App.DeviceInfoData.WorkCenter, which several handlers
 * read and overwrite.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Api.Responses;
using PelvoFen.Models.Enums;
using PelvoFen.Views;
using static PelvoFen.Helpers.OffLineStorageHelper;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyListControl : ContentView
    {
        /// <summary>
        /// Full list from the last fetch; filtering always starts from this, so clearing a search
        /// can restore it without another server call.
        /// </summary>
        ObservableCollection<TimeStudy> unfilteredTimeStudies = new ObservableCollection<TimeStudy>();
        /// <summary>
        /// Set actually shown: either the same instance as unfilteredTimeStudies or a filtered copy
        /// built by ApplyACardFilter.
        /// </summary>
        ObservableCollection<TimeStudy> timeStudies = new ObservableCollection<TimeStudy>();
        string currentWorkCenter;
        OfflineFiles OfflineFilesControl;
        /// <summary>
        /// Study the last action sheet or shortcut was opened for, read again once the user picks
        /// an option.
        /// </summary>
        TimeStudy SelectedTimestudy;
        bool timeStudyListVisible;
        string timeStudyFilterText = "";
        string receivingNumberText = "";
        string searchText = "";
        List<WorkCenter> workCenters;
        WorkCenter workCenter;
        bool loading;
        DateTime selectedDate;
        /// <summary>
        /// Set and cleared through LockEditForLoading; while true, EditTimestudy and EditTimeStudy
        /// return at once, so repeated taps do not push a second editor for a study still loading.
        /// </summary>
        bool IsLoadingTimeStudy;
        bool timeStudyMode;

        /// <summary>
        /// Helpers are static, so every instance of this control shares the same helper objects.
        /// </summary>
        static GeneralHelper GeneralHelper = new GeneralHelper();
        static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        static OffLineStorageHelper OfflineStorageHelper = new OffLineStorageHelper();
        static DeviceInfoHelper DeviceInfoHelper = new DeviceInfoHelper();
        static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        static AlertHelper AlertHelper = new AlertHelper();

        #region Bindable Properties

        /// <summary>
        /// When true, tapping a study raises OnTimeStudyPicked instead of offering edit options,
        /// and BindPage hides the toolbar; the toolbar visibility is read only once, at the end of
        /// BindPage.
        /// </summary>
        public static readonly BindableProperty PickerModeProperty
            = BindableProperty.Create("PickerMode",
                typeof(bool),
                typeof(TimeStudyListControl),
                null,
                BindingMode.TwoWay);
        public bool PickerMode
        {
            get => (bool)GetValue(PickerModeProperty);
            set => SetValue(PickerModeProperty, value);
        }

        public static readonly BindableProperty ServerTimeProperty =
                    BindableProperty.Create("ServerTime",
                                            typeof(DateTime),
                                            typeof(TimeStudyListControl),
                                            null,
                                            BindingMode.TwoWay);
        public DateTime ServerTime
        {
            get => (DateTime)GetValue(ServerTimeProperty);
            set => SetValue(ServerTimeProperty, value);
        }

        /// <summary>
        /// Decides which editor opens: UseOld pushes EditTimeStudy with a study fetched by id, any
        /// other value pushes EditTimeStudyNew.
        /// </summary>
        public static readonly BindableProperty TimeStudyEditScreenProperty =
                    BindableProperty.Create("TimeStudyEditScreen",
                                            typeof(TimeStudyEditScreen),
                                            typeof(TimeStudyListControl),
                                            null,
                                            BindingMode.TwoWay);
        public TimeStudyEditScreen TimeStudyEditScreen
        {
            get => (TimeStudyEditScreen)GetValue(TimeStudyEditScreenProperty);
            set => SetValue(TimeStudyEditScreenProperty, value);
        }

        #endregion

        /// <summary>
        /// Raised only from TimeStudyTapped while PickerMode is true, carrying the tapped study.
        /// </summary>
        public event TimeStudyPicked OnTimeStudyPicked;
        public delegate void TimeStudyPicked(object sender, TimeStudyPickedEventArgs e);
        public class TimeStudyPickedEventArgs : EventArgs
        {
            public TimeStudy TimeStudy { get; set; }
        }

        public Command CancelPopUpCommand { get; }
        public Command RestorePreviousTimeStudiesCommand { get; }

        public TimeStudyListControl()
        {
            CancelPopUpCommand = new Command(CancelPopUpTapped);
            RestorePreviousTimeStudiesCommand = new Command(RestorePreviousTimeStudiesTapped);

            // Must run before SelectedDate is assigned, because that setter reloads the list and
            // writes to the TimeStudyList child, which exists only after InitializeComponent.
            InitializeComponent();

            // Assigning through the property starts a first load for this date before BindPage
            // loads again.
            SelectedDate = App.TORRONIXServerTime.CurrentDateTime;
           
            TimeStudyList.OnTimeStudySelected += TimeStudyTapped;

            // XAML bindings resolve against the control's own properties, not against an external
            // view model.
            BindingContext = this;

            // Not awaited: the constructor returns while work centers, studies, offline files and
            // the version check are still loading, and Loading stays true until BindPage finishes.
            BindPage();
        }

        private async void BindPage()
        {            
            Loading = true;

            // Sets WorkCenter to the device's current one, so the WorkCenter setter's
            // WorkCenterSelected finds the two equal and does not reload or persist anything.
            GetWorkCenters();
            CurrentWorkCenter = App.DeviceInfoData.WorkCenter.Workcenter;
            await PopulateTimestudies(App.DeviceInfoData.WorkCenter.Id, SelectedDate);

            // Studies whose save failed were kept in offline files; the panel shows only when
            // there are some, and continuing one opens it in the editor.
            OfflineFilesControl = new OfflineFiles();
            OfflineFilesControl.OnFormClosed += HandleOfflineFiles;
            OfflineFilesView.Content = OfflineFilesControl;
            await OfflineFilesControl.GetOfflineFiles();

            // The list and filter are reset only after the offline panel has loaded.
            TimeStudyListVisible = true;
            TimeStudyFilterText = "";            

            await NewVersionControl.BindPage();
            ToolBar.IsVisible = !PickerMode;

            Loading = false;
        }

        public string CurrentWorkCenter
        {
            get => currentWorkCenter;
            set
            {
                currentWorkCenter = value;
                OnPropertyChanged(nameof(CurrentWorkCenter));
            }
        }

        /// <summary>
        /// Runs only when a non-null work center that differs (by !=) from the device's is chosen.
        /// It makes that the device's work center, reloads that center's list for the selected
        /// date, saves the device info, and then clears the filter text.
        /// </summary>
        async Task WorkCenterSelected()
        {
            if (App.DeviceInfoData.WorkCenter != WorkCenter && WorkCenter != null)
            {
                App.DeviceInfoData.WorkCenter = WorkCenter;
                CurrentWorkCenter = App.DeviceInfoData.WorkCenter.Workcenter;
                await PopulateTimestudies(App.DeviceInfoData.WorkCenter.Id, SelectedDate);
                await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);
                TimeStudyFilterText = "";
            }
        }

        /// <summary>
        /// Reloads with the current work center and date; the result flag from PopulateTimestudies
        /// is ignored.
        /// </summary>
        async void RefreshList(object sender, EventArgs e)
        {
            await PopulateTimestudies(App.DeviceInfoData.WorkCenter.Id, SelectedDate);
        }

        public ObservableCollection<TimeStudy> TimeStudies
        {
            get => timeStudies;
            set
            {
                timeStudies = value;
                OnPropertyChanged(nameof(TimeStudies));
            }
        }

        public bool TimeStudyListVisible
        {
            get => timeStudyListVisible;
            set
            {
                timeStudyListVisible = value;
                OnPropertyChanged(nameof(TimeStudyListVisible));
            }
        }

        public List<WorkCenter> WorkCenters
        {
            get => workCenters;
            set
            {
                workCenters = value;
                OnPropertyChanged(nameof(WorkCenters));
            }
        }

        /// <summary>
        /// Setting this starts WorkCenterSelected without awaiting it, so the change notice below
        /// goes out before the reload and save have finished.
        /// </summary>
        public WorkCenter WorkCenter
        {
            get => workCenter;
            set
            {
                workCenter = value;
                WorkCenterSelected();
                OnPropertyChanged(nameof(WorkCenter));
            }
        }        

        public string TimeStudyFilterText
        {
            get => timeStudyFilterText;
            set
            {
                timeStudyFilterText = value;
                OnPropertyChanged(nameof(TimeStudyFilterText));
            }
        }

        public string ReceivingNumberText
        {
            get => receivingNumberText;
            set
            {
                receivingNumberText = value;
                OnPropertyChanged(nameof(ReceivingNumberText));
            }
        }

        public bool Loading
        {
            get => loading;
            set
            {
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }      
        
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// Every new date triggers a reload for the device's current work center; the call is not
        /// awaited, so the setter returns before the list is refreshed.
        /// </summary>
        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));

                PopulateTimestudies(App.DeviceInfoData.WorkCenter.Id, SelectedDate);
            }
        }

        public bool TimeStudyMode
        {
            get => timeStudyMode;
            set
            {
                timeStudyMode = value;
                OnPropertyChanged(nameof(TimeStudyMode));
            }
        }

        /// <summary>
        /// These texts are looked up on every read, using the key passed to LocalizationText.
        /// </summary>
        public string IndirectToolbarText => LocalizationHelper.LocalizationText("TimeStudyToolbarIndirect");

        public string RefreshToolbarText => LocalizationHelper.LocalizationText("TimeStudyToolbarRefresh");

        public string AddToolbarText => LocalizationHelper.LocalizationText("TimeStudyToolbarAdd");

        public string SearchPlaceholderText => LocalizationHelper.LocalizationText("TimeStudySearch");

        public string TimeStudiesTabText => LocalizationHelper.LocalizationText("TimeStudiesTab");

        public string WorkCenterTabText => LocalizationHelper.LocalizationText("TimeStudyWorkCenterTab");

        public string OfflineTimeStudiesTabText => LocalizationHelper.LocalizationText("TimeStudiesOfflineTimeStudiesTab");

        public string DateLabel => LocalizationHelper.LocalizationText("TimeStudyGridDate");

        public string SearchLabel => LocalizationHelper.LocalizationText("TimeStudySearch");

        /// <summary>
        /// Returns false only when an exception escapes the fetch or the filter; the exception is
        /// swallowed and Loading cleared. With no device work center it changes nothing and still
        /// returns true.
        /// </summary>
        async Task<bool> PopulateTimestudies(int workCenterId, DateTime date)
        {
            Loading = true;

            try
            {
                if (App.DeviceInfoData.WorkCenter != null)
                {
                    var getTimestudyListResponse = await TimeStudyHelper.GetTimestudyList(workCenterId, date);

                    // Woodshop sort: the second ordering replaces the first as the main key, but
                    // because LINQ ordering is stable, studies with equal Date keep their
                    // WoodshopId order. For example, dates D2, D1, D2 with ids 5, 3, 1 become
                    // D2/1, D2/5, D1/3.
                    if (App.IsWoodShop && getTimestudyListResponse.TimeStudies != null)
                    {
                        getTimestudyListResponse.TimeStudies = getTimestudyListResponse.TimeStudies.OrderBy(x => x.WoodshopId)
                                                                                                   .OrderByDescending(x => x.Date)
                                                                                                   .ToList();
                    }

                    // A null list from the server gives an empty collection, so the filter and the
                    // child list never see null.
                    if (getTimestudyListResponse.TimeStudies == null)
                    {
                        unfilteredTimeStudies = new ObservableCollection<TimeStudy>();
                    }
                    else
                    {
                        unfilteredTimeStudies = new ObservableCollection<TimeStudy>(getTimestudyListResponse.TimeStudies);
                    }

                    TimeStudies = unfilteredTimeStudies;

                    TimeStudyList.TimeStudies = TimeStudies;
                    // Re-applies the text held in SearchText, so a reload keeps the current search
                    // instead of showing everything.
                    ApplyACardFilter(SearchText);
                }

                Loading = false;

                return true;
            }
            catch (Exception)
            {
                Loading = false;
                return false;
            }
        }

        bool GetWorkCenters()
        {
            // Copies App.WorkCenters into a new list, so the picker source is not the same list
            // object as the app-wide one.
            WorkCenters = new List<WorkCenter>(App.WorkCenters);
            WorkCenter = App.DeviceInfoData.WorkCenter;
                        
            return true;
        }

        /// <summary>
        /// Opens the A card page for the device's current work center, but only if
        /// GeneralHelper.CanStartTimeStudy allows a study to start. The study created there comes
        /// back through TimeStudyReturned.
        /// </summary>
        async void AddNew(object sender, EventArgs e)
        {
            bool canStart = await GeneralHelper.CanStartTimeStudy();

            if (!canStart)
            {
                return;
            }
            
            var aCards = new ACards(App.DeviceInfoData.WorkCenter.Id);
            aCards.OnFormClosed += TimeStudyReturned;

            await Navigation.PushAsync(aCards);
        }

        /// <summary>
        /// Opens the study just created on the A card page in whichever editor TimeStudyEditScreen
        /// selects. The old editor receives a copy freshly fetched by id; the new one loads the
        /// study itself from the id.
        /// </summary>
        async void TimeStudyReturned(object sender, ACards.FormClosedEventArgs e)
        {
            if (TimeStudyEditScreen == TimeStudyEditScreen.UseOld)
            {
                var timeStudy = await TimeStudyHelper.GetTimeStudyById(e.TimeStudy.Id);
                var editPage = new EditTimeStudy(timeStudy);

                await Application.Current.MainPage.Navigation.PushAsync(editPage);
            }
            else
            {
                var editTimeStudyNew = new EditTimeStudyNew();
                await editTimeStudyNew.AddTimeStudy(e.TimeStudy.Id, true);

                await Application.Current.MainPage.Navigation.PushAsync(editTimeStudyNew);
            }
        }

        /// <summary>
        /// Opens the editor for an existing study while holding the loading lock. If the old editor
        /// is selected and the fetch returns null, no page is pushed, but the lock is still
        /// released.
        /// </summary>
        async Task EditTimestudy(TimeStudy timeStudy)
        {
            if (IsLoadingTimeStudy)
            {
                return;
            }

            await LockEditForLoading(true);

            if (TimeStudyEditScreen == TimeStudyEditScreen.UseOld)
            {
                var getTimeStudyResponse = await TimeStudyHelper.GetTimeStudyById(timeStudy.Id);

                if (getTimeStudyResponse != null)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new EditTimeStudy(getTimeStudyResponse));
                }
            }
            else
            {
                var editTimeStudyNew = new EditTimeStudyNew();
                await editTimeStudyNew.AddTimeStudy(timeStudy.Id, true);

                await Application.Current.MainPage.Navigation.PushAsync(editTimeStudyNew);
            }

            await LockEditForLoading(false);
        }

        /// <summary>
        /// Offers an action sheet for a tapped study. The complete option appears only when Status
        /// is not "Complete", so finished studies can only be edited. Cancel or dismissing the
        /// sheet matches neither case and does nothing.
        /// </summary>
        async Task EditTimeStudy(TimeStudy timeStudy)
        {
            if (IsLoadingTimeStudy)
            {
                return;
            }

            SelectedTimestudy = timeStudy;

            string yes = LocalizationHelper.LocalizationText("TimeStudyYes");
            string result = LocalizationHelper.LocalizationText("TimeStudyEditOptions");
            string cancel = LocalizationHelper.LocalizationText("TimeStudyCancel");
            string yesPrompt = LocalizationHelper.LocalizationText("TimeStudyEdit");
            string completePrompt = LocalizationHelper.LocalizationText("TimeStudyComplete");

            string action;

            if (SelectedTimestudy.Status != "Complete")
            {
                action = await AlertHelper.DisplayActionSheet(result, cancel,
                    yesPrompt, completePrompt);
            }
            else
            {
                action = await AlertHelper.DisplayActionSheet(result, cancel,
                    yesPrompt);
            }

            switch (action)
            {
                // Cases compare against the localized option texts, because the action sheet
                // returns the text of the chosen button.
                case var _ when action == yesPrompt:
                    await EditTimestudy(SelectedTimestudy);
                    break;

                case var _ when action == completePrompt:
                    var success = await CompleteTimeStudy(timeStudy.Id);

                    if (success)
                    {
                        // Marks the row green in place, without a reload, once the server accepts
                        // completion.
                        SelectedTimestudy.BackgroundColor = "Green";
                    }

                    return;
            }
        }

        /// <summary>
        /// Both flags are set on the main thread, so the Loading binding updates the UI safely and
        /// the guard flag changes at the same point.
        /// </summary>
        async Task LockEditForLoading(bool loading)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                this.Loading = loading;
                IsLoadingTimeStudy = loading;
            });
        }

        /// <summary>
        /// Fetches the study again by id, clears its Details, and saves it in Complete mode.
        /// Success is decided by whether the returned text contains "Success"; any other text is
        /// shown to the user as the error message. A study not found returns false without an
        /// alert.
        /// </summary>
        async Task<bool> CompleteTimeStudy(int timeStudyId)
        {
            var timestudy = await TimeStudyHelper.GetTimeStudyById(timeStudyId);

            if (timestudy == null)
            {
                return false;
            }

            timestudy.Details.Clear();
            var saveTimestudy = await TimeStudyHelper.UpdateTimestudy(timestudy, (int)TimeStudySave.Complete);

            if (!saveTimestudy.Contains("Success"))
            {
                await Application.Current.MainPage.DisplayAlert("Error", saveTimestudy, "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A WorkCenterId of 0 marks a regular study, which gets the edit or complete sheet. Ids
        /// matching one of the App wood work centers offer editing under that center. Any other
        /// nonzero id does nothing.
        /// </summary>
        async void TimeStudyTapped(object sender, TimeStudyList.TimeStudySelectedEventArgs e)
        {
            if (PickerMode)
            {
                if (OnTimeStudyPicked != null)
                {
                    OnTimeStudyPicked(this, new TimeStudyPickedEventArgs
                    {
                        TimeStudy = e.TimeStudy
                    });
                }
            }
            else
            {
                if (e.WorkCenterId == 0)
                {
                    // Regular time study                    
                    await EditTimeStudy(e.TimeStudy);
                }
                else if (e.WorkCenterId == App.WoodCutting)
                {
                    // Shortcuts to Wood A card					
                    await EnterACardFromACardButton("Wood Cutting", App.WoodCutting, e.TimeStudy);
                }
                else if (e.WorkCenterId == App.WoodCardCutting)
                {
                    // Shortcuts to Wood A card
                    await EnterACardFromACardButton("Wood Cardboard Cutting", App.WoodCardCutting, e.TimeStudy);
                }
                else if (e.WorkCenterId == App.WoodAssembly)
                {
                    await EnterACardFromACardButton("Wood Assembly", App.WoodAssembly, e.TimeStudy);
                }
                else if (e.WorkCenterId == App.WoodPacking)
                {
                    await EnterACardFromACardButton("Wood Packing", App.WoodPacking, e.TimeStudy);
                }
            }
        }

        /// <summary>
        /// Hides the tapped Frame itself; the cast assumes the handler is attached only to Frame
        /// elements.
        /// </summary>
        void TimestudyOptionsTapped(object sender, EventArgs e)
        {
            Loading = true;
            ((Frame)sender).IsVisible = false;
            Loading = false;
        }

        /// <summary>
        /// Only the Selected state opens the study, and always in the old editor, whatever
        /// TimeStudyEditScreen says.
        /// </summary>
        async void HandleOfflineFiles(object sender, OfflineFiles.FormClosedEventArgs e)
        {
            var formState = e.FormState;

            if (formState == OfflineFiles.FormState.Selected)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new EditTimeStudy(e.TimeStudy));
            }
        }
        
        /// <summary>
        /// Opens the indirect options popup, gated by the same CanStartTimeStudy check as AddNew;
        /// the chosen option arrives in IndirectOptionTapped.
        /// </summary>
        async void IndirectTapped(object sender, EventArgs e)
        {
            bool canStart = await GeneralHelper.CanStartTimeStudy();

            if (!canStart)
            {
                return;
            }

            TimeStudyPopUp.IsOpen = true;
        }                

        void FilterACards(object sender, TextChangedEventArgs e)
        {
            string searchValue = e.NewTextValue;

            ApplyACardFilter(searchValue);
        }

        /// <summary>
        /// Case-insensitive because both the search and the fields are upper-cased. A study matches
        /// if IntlPart, AcardNumber, WoodshopId or ContainerPartNo contains the text. For example,
        /// "ab12" becomes "AB12" and matches an A card number "X-AB123". A null or empty search
        /// restores the unfiltered instance itself.
        /// </summary>
        void ApplyACardFilter(string search) 
        {
            Loading = true;
            search = search?.ToUpper();

            if (string.IsNullOrEmpty(search))
            {
                TimeStudies = unfilteredTimeStudies;
                TimeStudyList.TimeStudies = TimeStudies;
            }
            else
            {
                TimeStudies = new ObservableCollection<TimeStudy>(
                    unfilteredTimeStudies.Where(x => x.IntlPart.ToUpper().Contains(search) ||
                                                     x.AcardNumber.ToUpper().Contains(search) ||
                                                     x.WoodshopId.ToString().ToUpper().Contains(search) ||
                                                     x.ContainerPartNo.ToUpper().Contains(search)));

                TimeStudyList.TimeStudies = TimeStudies;
            }

            Loading = false;
        }

        void OpenFilterOptions(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears both filter texts and shows the full list again, updating the child list as well
        /// as the bound property.
        /// </summary>
        void CloseFilterOptions(object sender, EventArgs e)
        {
            Loading = true;

            TimeStudies = unfilteredTimeStudies;
            TimeStudyList.TimeStudies = TimeStudies;
            TimeStudyFilterText = "";
            ReceivingNumberText = "";

            Loading = false;
        }

        async void WoodCutTapped(object sender, EventArgs e)
        {
            var parameter = (TappedEventArgs)e;
            await EnterACardFromACardButton("Wood Cutting", App.WoodCutting, (TimeStudy)parameter.Parameter);
        }

        async void WoodCardCutTapped(object sender, EventArgs e)
        {
            var parameter = (TappedEventArgs)e;
            await EnterACardFromACardButton("Cardboard Cutting", App.WoodCardCutting, (TimeStudy)parameter.Parameter);
        }

        async void WoodAssemblyTapped(object sender, EventArgs e)
        {
            var parameter = (TappedEventArgs)e;
            await EnterACardFromACardButton("Wood Assembly", App.WoodAssembly, (TimeStudy)parameter.Parameter);
        }

        async void WoodPackTapped(object sender, EventArgs e)
        {
            var parameter = (TappedEventArgs)e;
            await EnterACardFromACardButton("Wood Packing", App.WoodPacking, (TimeStudy)parameter.Parameter);
        }

        /// <summary>
        /// Asks whether to edit the study as the given work center. On yes, the device's work
        /// center is switched in memory to the App work center with that id, and the study opens.
        /// This switch is not saved and does not reload the list, unlike WorkCenterSelected. "No"
        /// and cancel do nothing.
        /// </summary>
        async Task EnterACardFromACardButton(string workCenter, int workCenterId, TimeStudy timeStudy)
        {
            string edit = LocalizationHelper.LocalizationText("TimeStudyEditAs");
            string cancel = LocalizationHelper.LocalizationText("TimeStudyCancel");
            string yesPrompt = LocalizationHelper.LocalizationText("TimeStudyYes");
            string no = LocalizationHelper.LocalizationText("TimeStudyNo");

            var action = await Application.Current.MainPage.DisplayActionSheet(edit + " " + workCenter + "?", cancel, null, yesPrompt, no);

            switch (action)
            {
                case var _ when action == yesPrompt:

                    App.DeviceInfoData.WorkCenter = App.WorkCenters.FirstOrDefault(x => x.Id == workCenterId);
                    SelectedTimestudy = timeStudy;

                    await EditTimestudy(SelectedTimestudy);

                    break;
            }
        }

        /// <summary>
        /// Reverts the entry to its previous text whenever the new text does not parse as an int.
        /// Typing "12a" after "12" puts back "12". "3000000000" is rejected because it exceeds the
        /// int range, while "-5" is accepted. Empty text is always allowed.
        /// </summary>
        private void LimitToNumeric(object sender, TextChangedEventArgs e)
        {    
            if (string.IsNullOrEmpty(e.NewTextValue))                
                return;

            var isValid = int.TryParse(e.NewTextValue, out int number);
            
            if (!isValid)
            {
                ((Entry)sender).Text = e.OldTextValue;
            }            
        }

        /// <summary>
        /// Resets only the bound TimeStudies and the filter text; TimeStudyList.TimeStudies is not
        /// reassigned here.
        /// </summary>
        void RemoveFilterTapped(object sender, EventArgs e)
        {
            Loading = true;

            TimeStudyFilterText = "";
            TimeStudies = unfilteredTimeStudies;

            Loading = false;
        }

        /// <summary>
        /// Looks up today's "INDIRECT" studies by server date and continues only when exactly one
        /// exists. That study is opened in an edit control with the chosen option, the current user
        /// as its only employee, and a quantity of one. The popup closes whether or not an editor
        /// opened.
        /// </summary>
        async void IndirectOptionTapped(object sender, IndirectOptions.IndirectOptionEventArgs e)
        {
            var indirectTimeStudies = await TimeStudyHelper.GetTimeStudyPartDate("INDIRECT", App.TORRONIXServerTime.CurrentDateTime.Date);

            if (indirectTimeStudies.Count == 1)
            {
                var employees = new ObservableCollection<Employee>();
                employees.Add(App.DeviceInfoData.User);
                indirectTimeStudies[0].PONum = "INDIRECT";
                var editControl = new TimeStudyEditControl(indirectTimeStudies[0], e.IndirectOption.Id, true, false);
                await editControl.BindPage(indirectTimeStudies[0], true);
                editControl.TimeStudyEmployees.AddTimeStudyEmployees(employees);
                editControl.TimeStudy.Quantity = Decimal.One;
                var editPage = new EditTimeStudy(editControl);

                await Application.Current.MainPage.Navigation.PushAsync(editPage);
            }

            TimeStudyPopUp.IsOpen = false;
        }        

        void CancelPopUpTapped(object parameters)
        {
            TimeStudyPopUp.IsOpen = false;
        }

        /// <summary>
        /// Reopens the studies whose ids are stored in LastTimeStudies. Each id is added in stored
        /// order to a single EditTimeStudyNew page, which is pushed once all have loaded. A null or
        /// empty list does nothing.
        /// </summary>
        async void RestorePreviousTimeStudiesTapped(object obj)
        {
            if (App.DeviceInfoData.LastTimeStudies == null)
            {
                return;
            }

            if (App.DeviceInfoData.LastTimeStudies.Count == 0)
            {
                return;
            }

            var parent = new EditTimeStudyNew();

            foreach (var timeStudyId in App.DeviceInfoData.LastTimeStudies)
            {
                await parent.AddTimeStudy(timeStudyId, true);
            }

            await Application.Current.MainPage.Navigation.PushAsync(parent);
        }
    }
}
