/*
 * Shows the saved offline time-study requests for the device's current work center and lets the
 * user continue or delete one. GetOfflineFiles must run to fill the list: it deletes stored
 * entries dated more than two days before server time, reloads the rest newest first and sets
 * IsOfflineVisible when any remain. Each command asks for confirmation in an action sheet and, on
 * Yes, raises OnFormClosed with Selected or Removed; deleting also removes the file from storage
 * and from the list.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineFiles : ContentView
    {
        /// <summary>
        /// Backs IsOfflineVisible; stays false until GetOfflineFiles finds at least one entry.
        /// </summary>
        private bool isOfflineVisible = false;
        /// <summary>
        /// Stays null until GetOfflineFiles assigns it.
        /// </summary>
        private ObservableCollection<EditTimestudyRequest> offlineFileList;

        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        private static OffLineStorageHelper OfflineStorageHelper = new OffLineStorageHelper();
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();
        private static OffLineStorageHelper OfflineHelper = new OffLineStorageHelper();

        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        /// <summary>
        /// Raised only after the user answers Yes; with no subscriber, a continue choice has no
        /// effect, while a delete still removes the file.
        /// </summary>
        public event FormClosed OnFormClosed;
        public enum FormState { Selected, Removed };

        public Command ContinueTimeStudyCommand { get; set; }
        public Command DeleteTimeStudyCommand { get; set; }

        public bool IsOfflineVisible
        {
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                isOfflineVisible = value;

                OnPropertyChanged("IsOfflineVisible");
            }

            get
            {
                return isOfflineVisible;
            }
        }

        public ObservableCollection<EditTimestudyRequest> OfflineFileList {
            get
            {
                return offlineFileList;
            }
           
            set
            {
                offlineFileList = value;

                OnPropertyChanged("OfflineFileList");
            }
        }
      
        public OfflineFiles()
        {
            // Commands are assigned before InitializeComponent, so they already exist when the
            // XAML is loaded.
            ContinueTimeStudyCommand = new Command(ContinueTimeStudyTapped);
            DeleteTimeStudyCommand = new Command(DeleteTimeStudyTapped);

            InitializeComponent();
        }

        public async Task GetOfflineFiles()
        {
            DateTime TimeNow = await TimeZoneHelper.GetServerTimeInTimeZone();
            // Cutoff is server time minus two days: with server time 10:00 on the 5th, an entry
            // dated 09:59 on the 3rd is deleted, while one dated exactly 10:00 on the 3rd is kept,
            // since the test is strictly less than.
            DateTime OfflineDate = (await TimeZoneHelper.GetServerTimeInTimeZone()).Subtract(TimeSpan.FromDays(2));
            // Reads only the files for the work center in App.DeviceInfoData.
            List<EditTimestudyRequest> offlineFileTimeStudyRequests = OfflineStorageHelper.ReadOfflineFiles(App.DeviceInfoData.WorkCenter.Id);

            foreach (var item in offlineFileTimeStudyRequests)
            {
                if (item != null)
                {
                    if (item.Date < OfflineDate)
                    {
                        // Removes the entry from storage only; the re-read below is what keeps it
                        // out of the list.
                        OfflineStorageHelper.DeleteFile(item);
                    }

                    item.FromOffline = true;
                }
            }

            // Re-reads storage after the purge loop, so files deleted there are absent;
            // FromOffline set in that loop is not carried into these new objects, so it is set
            // again on them below. Null entries are dropped, then newest Date first.
            OfflineFileList = new ObservableCollection<EditTimestudyRequest>(OfflineStorageHelper.ReadOfflineFiles(App.DeviceInfoData.WorkCenter.Id).Where(x => x != null).ToList().OrderByDescending(x => x.Date).ToList());
            foreach (var file in OfflineFileList)
            {
                file.FromOffline = true;
            }
            // The list is shown only when at least one entry survives the purge.
            IsOfflineVisible = OfflineFileList.Count > 0;
        }

        private async void ContinueTimeStudyTapped(object parameters)
        {
            // A non-null parameter of another type throws InvalidCastException here.
            EditTimestudyRequest timeStudy = (EditTimestudyRequest)parameters;

            // Only "Yes" acts; Cancel or dismissing the sheet returns another value and the switch
            // does nothing.
            string action = await Application.Current.MainPage.DisplayActionSheet("Continue this offline time study?", "Cancel", null, "Yes");

            switch (action)
            {
                case "Yes":
                    {
                        if (OnFormClosed != null)
                        {
                            OnFormClosed(this, new FormClosedEventArgs()
                            {
                                FormState = FormState.Selected,
                                TimeStudy = timeStudy
                            });
                        }

                        break;
                    }
                    
            }

            return;
        }

        private async void DeleteTimeStudyTapped(object parameters)
        {
            EditTimestudyRequest timeStudy = (EditTimestudyRequest)parameters;

            string action = await Application.Current.MainPage.DisplayActionSheet("Delete this offline time study?", "Cancel", null, "Yes");


            switch (action)
            {
                case "Yes":
                    {
                        // Storage is deleted by Id and work center first, then the entry leaves
                        // the ObservableCollection so the bound view updates.
                        OfflineHelper.DeleteFile(timeStudy.Id, App.DeviceInfoData.WorkCenter.Id);
                        OfflineFileList.Remove(timeStudy);

                        if (OnFormClosed != null)
                        {
                            OnFormClosed(this, new FormClosedEventArgs()
                            {
                                FormState = FormState.Removed,
                                TimeStudy = timeStudy
                            });
                        }


                        break;
                    }

            }
           
            return;
        }

        /// <summary>
        /// Tells the subscriber which action was confirmed and for which time study.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public EditTimestudyRequest TimeStudy { get; set; }
        }


    }
}
