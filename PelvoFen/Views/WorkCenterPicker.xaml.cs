/*
 * Shows a page where the user picks one work center from the list in App.WorkCenters, sorted by
 * name, and passes the choice to whoever subscribes to OnFormClosed. Each constructor builds the
 * view and creates the commands. The employee constructors also fill the employee and current work
 * center captions. Each constructor then loads the list with nothing selected. Tapping an item
 * runs SelectCommand, which paints every item gray, paints the tapped one blue and stores it,
 * which enables Save through SaveButtonEnabled. Save raises OnFormClosed with state Saved and the
 * chosen item, then pops the page; Cancel only pops it.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkCenterPicker : ContentPage
    {
        List<WorkCenter> _workCenterList;
        WorkCenter _selectedWorkCenter;

        string screenEmployee;
        string screenWorkCenter;

        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public WorkCenter WorkCenter { get; set; }
        }
        public enum FormState
        {
            Saved,
            Cancel
        }
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        public event FormClosed OnFormClosed;
        public Command SaveCommand { get; set; }
        public Command CancelCommand { get; set; }
        public Command SelectCommand { get; set; }

        public List<WorkCenter> WorkCenterList
        {
            get => _workCenterList;
            set
            {
                _workCenterList = value;
                OnPropertyChanged(nameof(WorkCenterList));
            }
        }
        /// <summary>
        /// Private, so only this page sets it. Its setter also announces a change to
        /// SaveButtonEnabled, because that computed property has no setter of its own to do so.
        /// </summary>
        WorkCenter SelectedWorkCenter
        {
            get => _selectedWorkCenter;
            set
            {
                _selectedWorkCenter = value;
                OnPropertyChanged(nameof(SelectedWorkCenter));
                OnPropertyChanged(nameof(SaveButtonEnabled));
            }
        }
        public string ScreenEmployee { get => screenEmployee; set { screenEmployee = value; OnPropertyChanged(nameof(ScreenEmployee)); } }
        public string ScreenWorkCenter { get => screenWorkCenter; set { screenWorkCenter = value; OnPropertyChanged(nameof(ScreenWorkCenter)); } }
        public bool SaveButtonEnabled => SelectedWorkCenter != null;
        public WorkCenterPicker(ActiveEmployee employee)
        {
            InitializeComponent();
            InitCommands();
            ScreenTitles(employee.employeeName, employee.homeWorkcenterId);
            BindForm();
        }
        public WorkCenterPicker(AttendanceInfo employee)
        {
            InitializeComponent();
            InitCommands();
            ScreenTitles(employee.EmployeeName, employee.HomeWorkCenterId);
            BindForm();
        }
        public WorkCenterPicker()
        {
            InitializeComponent();
            InitCommands();
            BindForm();
        }
        void ScreenTitles(string employeeName, int workCenterId)
        {
            ScreenEmployee = "Employee: " + employeeName;
            // If no work center has the home id, ScreenWorkCenter stays unset instead of showing a
            // blank name.
            WorkCenter workCenter = App.WorkCenters.FirstOrDefault(x => x.Id == workCenterId);
            if (workCenter != null) ScreenWorkCenter = "Current Work Center: " + workCenter.Workcenter;
        }
        void InitCommands()
        {
            SaveCommand = new Command(SaveTapped);
            OnPropertyChanged(nameof(SaveCommand));
            CancelCommand = new Command(CancelTapped);
            OnPropertyChanged(nameof(CancelCommand));
            SelectCommand = new Command(SelectTapped);
            OnPropertyChanged(nameof(SelectCommand));
        }
        void BindForm()
        {
            // This must run before UnselectWorkCenters, which calls ForEach on this list.
            WorkCenterList = App.WorkCenters.ToList().OrderBy(x => x.Workcenter).ToList();
            
            SelectedWorkCenter = null;

            UnselectWorkCenters();
        }
        void SaveTapped()
        {
            // With no subscriber, Save does nothing: neither the event is raised nor the page
            // popped.
            if (OnFormClosed != null)
            {
                OnFormClosed(this, new FormClosedEventArgs { FormState = FormState.Saved, WorkCenter = _selectedWorkCenter });
                Navigation.PopAsync();
            }
        }
        void CancelTapped(object parameters)
        {
            // Closes the page without raising OnFormClosed, so no Cancel state is reported from
            // here.
            Navigation.PopAsync();
        }
        void SelectTapped(object parameters)
        {
            // The command parameter must be a WorkCenter. Clearing every color first keeps only
            // one item highlighted at a time.
            WorkCenter selected = (WorkCenter)parameters;
            UnselectWorkCenters();
            selected.BackgroundColor = "#2196f3";
            SelectedWorkCenter = selected;
        }
        void UnselectWorkCenters()
        {
            WorkCenterList.ForEach(x => x.BackgroundColor = "Gray");
        }
    }
}
