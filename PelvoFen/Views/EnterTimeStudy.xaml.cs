/*
 * Code-behind for a page that records one time study: a stopwatch, a work-center picker, photo and
 * video lists, and two submit paths. The constructor builds the view model, fills the picker and
 * binds the incoming request. Start, Stop and Clear drive a one-second timer whose ticks advance
 * the mins and secs fields, and Stop copies that count into the editable time entries.
 * Button_Clicked and SaveButton_Clicked run the same field checks, then pass the matching save
 * code and the picked work center's Id to the view model, returning to the root page on success.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using PelvoFen.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterTimeStudy : ContentPage
    {
        /// <summary>
        /// mins and secs are the stopwatch count advanced by Timer_Elapsed; milliseconds is
        /// assigned only in Clear, where it is reset to zero, and is shown as the label's third
        /// field.
        /// </summary>
        int mins, secs, milliseconds;
        /// <summary>
        /// Holds the request being built, the work-center and media lists, and the running timer.
        /// </summary>
        private EnterTimestudyViewModel viewModel;

        public EnterTimeStudy(CreateTimeStudyRequest request)
        {
            InitializeComponent();

            // The permission check is queued on the main thread and not awaited, so the
            // constructor goes on building the page before the user answers any prompt.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await InitialiseMediaPermissions();
            });

            viewModel = new EnterTimestudyViewModel();

            // Must run after viewModel is assigned, since FillPicker reads its work-center list.
            FillPicker();
            viewModel.BindPage(request);

            BindingContext = viewModel;
        }

        private void FillPicker()
        {
            // Called without await, and the loop below reads Workcenters straight after it.
            viewModel.GetWorkcenters();

            foreach(var item in viewModel.Workcenters)
            {
               WorkcenterPicker.Items.Add(item.Workcenter);
            }

            // The picker holds names only, so the submit handlers later map the selected name back
            // to an Id.
            WorkcenterPicker.SelectedItem = App.DeviceInfoData.WorkCenter.Workcenter;
        }

        private async System.Threading.Tasks.Task InitialiseMediaPermissions()
        {
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

            // The user is asked only when the permission is not already granted; the answer is not
            // used, so the page opens either way.
            if (cameraStatus != PermissionStatus.Granted)
            {
                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the counters change here
        /// and only the label write is sent to the main thread. For example, secs going from 59 to
        /// 60 rolls over to mins + 1 and secs 0, and the label reads "1:00:000".
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            secs++;

            if (secs == 60)
            {
                mins++;
                secs = 0;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // {1:00} pads seconds to two digits and {2:000} pads milliseconds to three.
                lblTimer.Text = string.Format("{0}:{1:00}:{2:000}", mins, secs, milliseconds);
            });
        }

        void Start_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;

            // A 1000 ms interval makes each Elapsed one second. A new timer is made on every
            // Start, but the count lives in the fields, so Stop then Start carries on from the
            // last value.
            viewModel.Timer = new Timer(1000);
            viewModel.Timer.Elapsed += Timer_Elapsed;

            viewModel.Timer.Start();

            // Keeping Start disabled while running stops a second timer from being attached to the
            // same counters.
            Start.IsEnabled = false;
            Stop.IsEnabled = true;

            IsBusy = false;
        }

        void Clear_Clicked(object sender, EventArgs e)
        {
            lblTimer.Text = "0:00:000";
            Hours.Text = "0";
            Minutes.Text = "0";
            Seconds.Text = "0";
            // Any running timer is stopped and released before the reference is dropped.
            viewModel.Timer?.Stop();
            viewModel.Timer?.Dispose();
            viewModel.Timer = null;
            mins = 0;
            secs = 0;
            milliseconds = 0;
        }

        async void Stop_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;

            try
            {
                Stop.IsEnabled = false;
                // No timer may exist, for example after Clear; the count is still copied.
                viewModel.Timer?.Stop();
                // Clearing the reference lets the next Start create a fresh timer; mins and secs
                // keep their values until Clear.
                viewModel.Timer = null;
                // Hours is left unchanged, so a count of 2 minutes 5 seconds gives Minutes "2" and
                // Seconds "5".
                Minutes.Text = mins.ToString();
                Seconds.Text = secs.ToString();
                Start.IsEnabled = true;
            }
            catch (Exception ex)
            {
                await DisplayAlert("An Error Occurred - EnterTimestudy - Stop_Clicked", ex.Message, "Ok");
                IsBusy = false;
                return;
            }

            IsBusy = false;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;

            // A date equal to DateTime.MinValue counts as not entered.
            if (Date.Date == DateTime.MinValue)
            {
                await DisplayAlert("Error", "Please enter a date", "OK");
                IsBusy = false;
                return;
            }

            // Text that does not parse as a number is reported with the same alert as an empty box.
            if (String.IsNullOrEmpty(NumberOfWorkers.Text) || !int.TryParse(NumberOfWorkers.Text, out var workers) || workers == 0)
            {
                await DisplayAlert("Error", "Please enter number of workers", "OK");
                IsBusy = false;
                return;
            }
            if (String.IsNullOrEmpty(Quantity.Text) || !decimal.TryParse(Quantity.Text, out var quantity) || quantity <= 0)
            {
                await DisplayAlert("Error", "Quantity must be greater than 0", "OK");
                IsBusy = false;
                return;
            }

            if (String.IsNullOrEmpty(Packages.Text) || !decimal.TryParse(Packages.Text, out var packages) || packages <= 0)
            {
                await DisplayAlert("Error", "Packages must be greater than 0", "OK");
                IsBusy = false;
                return;
            }

            // Passes if any one of the three time boxes has text; their contents are not parsed
            // here.
            if (String.IsNullOrEmpty(Hours.Text) && String.IsNullOrEmpty(Minutes.Text) && String.IsNullOrEmpty(Seconds.Text))
            {
                await DisplayAlert("Error", "Please enter time of work", "OK");
                IsBusy = false;
                return;
            }

            // Picking Cancel or dismissing the sheet ends the submit without creating a record.
            var action = await DisplayActionSheet("Lunch", "Cancel", null, "Subtract For Lunch", "No Lunch");
            switch (action)
            {
                // Only these two choices set DeductLunch on the request before it is sent.
                case "Subtract For Lunch":
                    viewModel.Request.DeductLunch = true;
                    break;
                case "No Lunch":
                    viewModel.Request.DeductLunch = false;
                    break;
                default:
                    IsBusy = false;
                    return;
            }
            var workcenterList = App.WorkCenters;
            // The Id comes from App.WorkCenters by matching the picked name; the first match is
            // used.
            var selectedWorkcenter = workcenterList.Where(x => x.Workcenter == WorkcenterPicker.SelectedItem.ToString()).FirstOrDefault();

            // The Complete save code marks this as the final submit. A false result leaves the
            // user on the page with every entry kept.
            var result = await viewModel.CreateTimestudy((int)Models.Enums.TimeStudySave.Complete, selectedWorkcenter.Id);

            if (!result)
            {
                IsBusy = false;
                return;
            }

            // Returning to the root page is queued on the main thread after a successful create.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = false;
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });

            IsBusy = false;
        }

        async void Button_Pressed(object sender, EventArgs e)
        {
            IsBusy = true;

            // The view model fills PhotoSourceList. Setting ItemsSource to null and back makes the
            // list redraw from the same collection.
            var result = await viewModel.AddPhotoPressed();

            if (result)
            {
                PhotoList.ItemsSource = null;
                PhotoList.ItemsSource = viewModel.PhotoSourceList;
            }

            IsBusy = false;
        }

        async void AddVideoButton_Pressed(object sender, EventArgs e)
        {
            IsBusy = true;

            var result = await viewModel.AddVideoPressed();
            if (result)
            {
                VideoList.ItemsSource = null;
                VideoList.ItemsSource = viewModel.VideoSourceList;
            }

            IsBusy = false;
        }

        async void VideoTapped_Tapped(System.Object sender, System.EventArgs e)
        {
        }

        async void PhotoTapped_Tapped(System.Object sender, System.EventArgs e)
        {
            IsBusy = true;

            // The tapped Image's BindingContext is the media item it displays, which is also the
            // item removed from the list.
            Image image = (Image)sender;
            var source = image.BindingContext as CreateTimeStudyMediaRequest;

            // Only "Delete" changes anything; Cancel or dismissing the sheet leaves the list as it
            // is.
            var action = await DisplayActionSheet("Delete Photo", "Cancel", null, "Delete");
            switch (action)
            {
                case "Delete":
                    viewModel.PhotoSourceList.Remove(source);
                    PhotoList.ItemsSource = null;
                    PhotoList.ItemsSource = viewModel.PhotoSourceList;
                    break;
            }

            IsBusy = false;
        }


        async void PhotoTappedOnce_Tapped(System.Object sender, System.EventArgs e)
        {
            IsBusy = true;

            Image image = (Image)sender;
            var source = image.BindingContext as CreateTimeStudyMediaRequest;

            // Used for video thumbnails: the item is either opened in VideoPage or removed from
            // VideoSourceList.
            var action = await DisplayActionSheet("Options", "Cancel", null, "Play Video", "Delete");
            switch (action)
            {
                case "Play Video":
                    Device.BeginInvokeOnMainThread(() => {
                        // The item's Url is handed to the new page, which is pushed on the main
                        // thread.
                        Navigation.PushAsync(new VideoPage(source.Url));
                    });
                    break;
                case "Delete":
                    viewModel.VideoSourceList.Remove(source);
                    VideoList.ItemsSource = null;
                    VideoList.ItemsSource = viewModel.VideoSourceList;
                    break;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Applies the same checks as Button_Clicked but skips the lunch prompt and sends the Save
        /// code instead of Complete.
        /// </summary>
        async void SaveButton_Clicked(object sender, EventArgs e)
        {
            IsBusy = true;

            if (Date.Date == DateTime.MinValue)
            {
                await DisplayAlert("Error", "Please enter a date", "OK");
                IsBusy = false;
                return;
            }

            if (String.IsNullOrEmpty(NumberOfWorkers.Text) || !int.TryParse(NumberOfWorkers.Text, out var workers) || workers == 0)
            {
                await DisplayAlert("Error", "Please enter number of workers", "OK");
                IsBusy = false;
                return;
            }
            if (String.IsNullOrEmpty(Quantity.Text) || !decimal.TryParse(Quantity.Text, out var quantity) || quantity <= 0)
            {
                await DisplayAlert("Error", "Quantity must be greater than 0", "OK");
                IsBusy = false;
                return;
            }

            if (String.IsNullOrEmpty(Packages.Text) || !decimal.TryParse(Packages.Text, out var packages) || packages <= 0)
            {
                await DisplayAlert("Error", "Packages must be greater than 0", "OK");
                IsBusy = false;
                return;
            }

            if (String.IsNullOrEmpty(Hours.Text) && String.IsNullOrEmpty(Minutes.Text) && String.IsNullOrEmpty(Seconds.Text))
            {
                await DisplayAlert("Error", "Please enter time of work", "OK");
                IsBusy = false;
                return;
            }

            var workcenterList = App.WorkCenters;
            var selectedWorkcenter = workcenterList.Where(x => x.Workcenter == WorkcenterPicker.SelectedItem.ToString()).FirstOrDefault();

            var result = await viewModel.CreateTimestudy((int)Models.Enums.TimeStudySave.Save, selectedWorkcenter.Id);

            if (!result)
            {
                IsBusy = false;
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });

            IsBusy = false;
        }

        /// <summary>
        /// Returns to the root page without calling the view model, so nothing entered here is
        /// stored.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            });
        }
    }
}
