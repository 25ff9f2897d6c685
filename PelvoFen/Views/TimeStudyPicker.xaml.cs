/*
 * Shows a page of time studies for the user to pick from, with bindable properties that raise
 * change notifications for the XAML. When a study is tapped, the page loads its full record by id,
 * removes itself from the navigation stack, and then raises OnFormClosed with that record.
 */
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.ObjectModel;
using PelvoFen.Api.Requests;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyPicker : ContentPage
    {
        /// <summary>
        /// Subscribers get the loaded record only after this page has already been popped.
        /// </summary>
        public event FormClosed OnFormClosed;

        ObservableCollection<TimeStudy> unfilteredTimeStudies = new ObservableCollection<TimeStudy>();
        
        /// <summary>
        /// The setter swaps in a whole new collection and notifies, so bindings switch to the new
        /// instance rather than tracking edits to the old one.
        /// </summary>
        public ObservableCollection<TimeStudy> TimeStudies
        {
            get => timeStudies;
            set
            {
                timeStudies = value;
                OnPropertyChanged(nameof(TimeStudies));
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

        ObservableCollection<TimeStudy> timeStudies = new ObservableCollection<TimeStudy>();

        bool loading;

        string searchText;
        public TimeStudyPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The lookup finishes before PopAsync runs, so the picker stays on screen while the record
        /// loads.
        /// </summary>
        private async void TimeStudyTapped(object sender, TimeStudyListControl.TimeStudyPickedEventArgs args)
        {
            TimeStudyHelper helper = new TimeStudyHelper();

            EditTimestudyRequest timeStudyParameter = await helper.GetTimeStudyById(args.TimeStudy.Id);

            await Navigation.PopAsync();
            // The event carries the fetched EditTimestudyRequest, not the TimeStudy list item that
            // was tapped.
            OnFormClosed(this, new FormClosedEventArgs { TimeStudy = timeStudyParameter });
        }

        public class FormClosedEventArgs : EventArgs
        {
            public EditTimestudyRequest TimeStudy { get; set; }
        }

        public delegate void FormClosed(object sender, FormClosedEventArgs e);
    }
}
