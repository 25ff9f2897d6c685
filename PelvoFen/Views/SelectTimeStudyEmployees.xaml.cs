/*
 * A modal page for picking employees for a time study. BindPage loads every user and the work
 * centers, adds an "All" entry and picks the first center, which runs FilterEmployees. Work-center
 * and search filters each build a new AllEmployees collection, and its setter hands it to the
 * list. Tapping an employee toggles selection and an orange highlight. Select raises OnFormClosed
 * and then EmployeeSelected with the chosen employees before closing. Adding an employee opens
 * AddEmployee; when it closes as Saved, the data reloads and the new person is preselected.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTimeStudyEmployees : ContentPage
    {

        /// <summary>
        /// Static, so one instance of each helper is shared by every page instance.
        /// </summary>
        private static AttendanceHelper AttendanceHelper = new AttendanceHelper();
        private static EmployeeHelper EmployeeHelper = new EmployeeHelper();
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();

        public Command EmployeeCommand { get; set; }
        public Command RefreshCommand { get; set; }
        public Command CancelCommand { get; set; }
        public Command SelectCommand { get; set; }
        public Command AddEmployeeCommand { get; set; }

        //External communication
        public event EventHandler<ObservableCollection<Employee>> EmployeeSelected;
        public event FormClosed OnFormClosed;

        /// <summary>
        /// Holds the full loaded list; every filter starts from it, so filters never stack on one
        /// another.
        /// </summary>
        private ObservableCollection<Employee> unfilteredEmployees;
        private ObservableCollection<Employee> allEmployees;
        public ObservableCollection<Employee> AllEmployees
        {
            get { return allEmployees; }
            set
            {
                allEmployees = value;
                // The list gets its items here directly rather than through a property-change
                // binding.
                AllEmployeesList.ItemsSource = value;
            }
        }
        public ObservableCollection<Employee> SelectedEmployees { get; set; }

        private List<WorkCenter> workCenters;
        public List<WorkCenter> WorkCenters
        {
            get { return workCenters; }
            set
            {
                workCenters = value;
                OnPropertyChanged(nameof(WorkCenters));
            }
        }

        private WorkCenter selectedWorkCenter;
        public WorkCenter SelectedWorkCenter
        {
            get { return selectedWorkCenter; }
            set
            {
                selectedWorkCenter = value;
                OnPropertyChanged(nameof(SelectedWorkCenter));
                // Choosing a work center in the picker filters the list at once.
                FilterEmployees(SelectedWorkCenter);
            }
        }
        public string ClockedOutLabel { get; set; }

        public SelectTimeStudyEmployees()
        {
            //Bind commands
            EmployeeCommand = new Command(EmployeeTapped);
            RefreshCommand = new Command(RefreshTapped);
            CancelCommand = new Command(CancelTapped);
            AddEmployeeCommand = new Command(AddEmployeeTapped);
            SelectCommand = new Command(SelectTapped);
            ClockedOutLabel = LocalizationHelper.LocalizationText("ClockedOutLabel");

            InitializeComponent();
            this.BindingContext = this;

            BindPage();
        }

        private async Task BindPage()
        {
            //All Employees
            var employees = new ObservableCollection<Employee>(((await EmployeeHelper.GetAllUsers())).Users);
            unfilteredEmployees = employees;

            //Work Centers
            WorkCenterHelper workCenterHelper = new WorkCenterHelper();
            // Assigned to the backing field, so no change notice is sent until the sorted list
            // goes through the setter below.
            workCenters = await workCenterHelper.GetWorkCenters();
            // Id 0 marks the added "All" entry; FilterEmployees recognises it by its name, not by
            // its Id.
            workCenters.Add(new WorkCenter { Id = 0, Workcenter = "All" });
            WorkCenters = WorkCenters.OrderBy(x => x.Workcenter).ToList();
            // Index 0 is whichever name sorts first, for example "All" ahead of "Assembly".
            // Setting it runs FilterEmployees and fills the visible list.
            SelectedWorkCenter = WorkCenters[0];
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void AddEmployeeToList(object sender, AddEmployee.FormClosedEventArgs e)
        {
            if (e.FormState == AddEmployee.FormState.Saved)
            {
                await BindPage();

                // Searches the list that is shown after the reload, not the unfiltered one, so the
                // new user is found only if the current filter keeps them.
                var novice = AllEmployees.FirstOrDefault(emp => emp.username == e.Username);
                
                //Add new Employee to current timeStudy if they are new
                if (novice != null)
                {
                    novice.ButtonBackgroundOverrideColor = "Orange";
                    // Highlighting the new user with the same orange as a tap keeps them matched
                    // with the list's selection.
                    AllEmployeesList.SelectedItems.Add(novice);
                }


            }
        }

        #region Filtering
        private void FilterEmployees(WorkCenter selectedWorkCenter)
        {
            // The picker clears its choice while BindPage hands it a new list.
            if (selectedWorkCenter == null)
            {
                return;
            }
            if (selectedWorkCenter.Workcenter == "All")
            {
                AllEmployees = unfilteredEmployees;
            }
            else
            {
                // In wood-shop mode, any choice other than "All" is replaced by the wood-shop work
                // center.
                if (App.IsWoodShop)
                {
                    selectedWorkCenter = WorkCenters.FirstOrDefault(x => x.Id == App.WoodShopWorkCenterId);
                }
                AllEmployees = new ObservableCollection<Employee>(unfilteredEmployees.Where(x => x.homeWorkcenterId == selectedWorkCenter.Id).ToList());
            }
        }

        private void EmpoyeeSearched(object sender, TextChangedEventArgs e)
        {
            //Filter the List
            if (unfilteredEmployees == null)
            {
                return;
            }
            // A null query becomes empty, and every name contains the empty string, so clearing
            // the box shows all employees again. The search ignores the work-center filter.
            string normalizedQuery = e.NewTextValue?.ToLower() ?? "";
            AllEmployees = new ObservableCollection<Employee>(unfilteredEmployees.Where(f =>
                          f.username.ToLowerInvariant().Contains(normalizedQuery)).ToList());
        }
        #endregion

        #region Commands
        private async void EmployeeTapped(object parms)
        {

            var parameter = (Employee)parms;

            // When NotAllowNoClockInOnACard is set, employees who are not clocked in cannot be
            // selected or deselected.
            if (!parameter.ClockedIn && App.NotAllowNoClockInOnACard)
            {
                return;
            }

            // Selection and highlight change together, so the orange color always matches
            // membership in SelectedItems.
            if (AllEmployeesList.SelectedItems.Contains(parameter))
            {
                parameter.ButtonBackgroundOverrideColor = null;
                AllEmployeesList.SelectedItems.Remove(parameter);
            } else
            {
                parameter.ButtonBackgroundOverrideColor = "Orange";
                AllEmployeesList.SelectedItems.Add(parameter);
            }

            var employee = await AttendanceHelper.GetEmployeeStatus(0, parameter.username);


        }

        private async void RefreshTapped(object obj)
        {
            SearchBar.Text = string.Empty;
            await BindPage();
        }
        private void CancelTapped(object obj)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void AddEmployeeTapped(object obj)
        {
            AddEmployee addEmployee = new AddEmployee();
            addEmployee.OnFormClosed += AddEmployeeToList;
            IsBusy = false;
            Application.Current.MainPage.Navigation.PushModalAsync(addEmployee);
        }
        private void SelectTapped(object obj)
        {
            IsBusy = true;



            // This local collection hides the SelectedEmployees property, and the property is left
            // as it was.
            ObservableCollection<Employee> SelectedEmployees = new ObservableCollection<Employee>();
            foreach (Employee emp in AllEmployeesList.SelectedItems)
            {
                // Clears the highlight so these Employee objects do not stay orange if they are
                // shown again.
                emp.ButtonBackgroundOverrideColor = null;
                SelectedEmployees.Add(emp);
            }

            //External Comms
            OnFormClosed?.Invoke(this, new FormClosedEventArgs { FormState = FormState.Saved, SelectedEmployees = SelectedEmployees });
            // Both events get the same collection, and OnFormClosed is raised first.
            EmployeeSelected?.Invoke(this, SelectedEmployees);

            IsBusy = false;
            // The modal is popped only after both events have been raised, so handlers run while
            // the page is still open.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Handler signature for OnFormClosed, which passes the outcome and the chosen employees.
        /// </summary>
        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        /// <summary>
        /// Of these states, only Saved is raised by this page.
        /// </summary>
        public enum FormState
        {
            Completed,
            Saved,
            Cancel
        }
        /// <summary>
        /// Passes the outcome and, when the form is saved, the chosen employees to OnFormClosed
        /// listeners.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public ObservableCollection<Employee> SelectedEmployees { get; set; }
        }
        #endregion
    }
}
