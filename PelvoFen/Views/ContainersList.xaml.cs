/*
 * Shows a searchable list of containers for a time study, lets the user pick one and a quantity,
 * and reports the choice back through the OnTimeStudyContainersComplete event. The constructor
 * wires the commands, then BindForm loads every container and sets the search text from the time
 * study's IntlPart, which filters the visible list. Picking a container starts loading its
 * recipes. The edit, build and recipe actions open a ContainerEdit modal, and a saved close
 * reloads the list through BindForm. The complete and cancel actions pop this page and then raise
 * the event.
 */
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainersList : ContentPage
    {
        private string searchText;
        /// <summary>
        /// Holds the full unfiltered result of the helper; every search filters this list, so
        /// widening a query brings back entries an earlier, narrower query hid.
        /// </summary>
        private List<Container> allContainers;
        private List<Container> containers;
        /// <summary>
        /// Source of the IntlPart value that seeds the search box once the containers have loaded.
        /// </summary>
        private EditTimestudyRequest TimeStudy;
        private Container selectedContainer;
        private List<Container> recipes;
        private Container selectedRecipe;
        private int selectedContainerQuantity;
        public Command BuildContainerTapped { get; }
        public Command CreateRecipeTapped { get; }
        public Command CancelTapped { get; }
        public Command CompleteTapped { get; }
        public Command EditTapped { get; }
        public Command SearchTapped { get; }
        public Command ContainerSelected { get; }
        public Command RecipeSelected { get; }
        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
                OnSearchTextChanged();
            }

        }
        public List<Container> Containers
        {
            get { return containers; }
            set
            {
                containers = value;
                OnPropertyChanged("Containers");
            }
        }
        /// <summary>
        /// Needs only a selected container; OnEditCommand checks the quantity on its own and alerts
        /// when it is zero.
        /// </summary>
        public bool EditButtonEnabled
        {
            get
            {
                if (SelectedContainer != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Both conditions must hold, so a quantity of 0 or -1 keeps saving disabled even with a
        /// container picked.
        /// </summary>
        public bool SaveButtonEnabled
        {
            get
            {
                if (SelectedContainer != null && SelectedContainerQuantity > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public event TimeStudyContainersComplete OnTimeStudyContainersComplete;

        public bool IsAddRecipeVisible
        {
            get
            {
                return SelectedContainer != null;
            }
        }
        /// <summary>
        /// The computed properties below have no setters, so the notifications raised here are the
        /// only way bound views learn they changed.
        /// </summary>
        public Container SelectedContainer
        {
            get
            {
                return selectedContainer;
            }
            set
            {
                selectedContainer = value;
                // GetRecipes is async void, so this returns at once and Recipes is replaced later,
                // after the notifications below have been raised.
                GetRecipes(selectedContainer.id);
                OnPropertyChanged("SaveButtonEnabled");

                OnPropertyChanged("SelectedContainer");
                OnPropertyChanged("EditButtonEnabled");
                OnPropertyChanged("IsAddRecipeVisible");
            }
        }

        public List<Container> Recipes
        {
            get { return recipes; }
            set
            {
                recipes = value;
                OnPropertyChanged("Recipes");
            }
        }
        public Container SelectedRecipe
        {
            get
            {
                return selectedRecipe;
            }
            set
            {
                selectedRecipe = value;
                OnPropertyChanged("SaveButtonEnabled");

                OnPropertyChanged("SelectedContainer");
                OnPropertyChanged("SelectedRecipe");
                OnPropertyChanged("EditButtonEnabled");
            }
        }

        /// <summary>
        /// Raises SaveButtonEnabled too, because that value depends on the quantity.
        /// </summary>
        public int SelectedContainerQuantity
        {
            get
            {
                return selectedContainerQuantity;
            }
            set
            {
                selectedContainerQuantity = value;
                OnPropertyChanged("SelectedContainerQuantity");
                OnPropertyChanged("SaveButtonEnabled");
            }
        }
        /// <summary>
        /// Keeps the constructor's package quantity unchanged while SelectedContainerQuantity may
        /// be edited; ContainerEdit receives both.
        /// </summary>
        int PackageQuantity { get; set; }

        public ContainersList(int buildQuantity, int packageQuantity, EditTimestudyRequest timeStudy)
        {
            // The command properties are get-only and raise no change notification, so they must
            // exist before BindingContext and InitializeComponent let the XAML read them.
            this.BuildContainerTapped = new Command(this.OnBuildContainerCommand);
            this.CreateRecipeTapped = new Command(this.OnCreateRecipeCommand);
            this.CancelTapped = new Command(this.OnCancelCommand);
            this.CompleteTapped = new Command(this.OnCompleteCommand);
            this.EditTapped = new Command(this.OnEditCommand);
            this.SearchTapped = new Command(OnSearchTextChanged);
            this.ContainerSelected = new Command(ContainerSelectedCommand);
            this.RecipeSelected = new Command(RecipeSelectedCommand);
            this.BindingContext = this;
            InitializeComponent();
            // Goes through the setter so the quantity entry and SaveButtonEnabled update in the
            // view.
            SelectedContainerQuantity = packageQuantity;
            PackageQuantity = packageQuantity;
            TimeStudy = timeStudy;
            // BindForm is async void, so the constructor returns before any containers are loaded.
            BindForm();
        }
        /// <summary>
        /// Also runs after a ContainerEdit save. allContainers must be set before SearchText,
        /// because the SearchText setter filters and OnSearchTextChanged returns early while
        /// allContainers is null. Recipes is cleared because no container is selected after a
        /// reload.
        /// </summary>
        async void BindForm()
        {
            ContainersHelper containersHelper = new ContainersHelper();
            allContainers = await containersHelper.GetContainers();
            Containers = allContainers;
            SearchText = TimeStudy.IntlPart;
            Recipes = null;
        }
        async void GetRecipes(int parentId)
        {
            ContainersHelper containersHelper = new ContainersHelper();
            Recipes = await containersHelper.GetRecipes(parentId);
        }
        /// <summary>
        /// Selects the whole entry text through the main-thread dispatcher instead of directly;
        /// null text gives a selection length of 0.
        /// </summary>
        void SelectText(object sender, EventArgs e)
        {
            var entry = (Entry)sender;
            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }
        /// <summary>
        /// Highlighting works by setting the IsSelected colour string: every visible container is
        /// reset to Transparent first, so only the chosen one stays DarkOrange.
        /// </summary>
        private void ContainerSelectedCommand(object parameter)
        {
            IsBusy = true;
            SelectedContainer = (Container)parameter;
            Containers.ForEach(c => c.IsSelected = "Transparent");
            SelectedContainer.IsSelected = "DarkOrange";
            IsBusy = false;
        }
        /// <summary>
        /// Recipe selection uses the same colour reset as containers, but only over the current
        /// Recipes list.
        /// </summary>
        private void RecipeSelectedCommand(object parameter)
        {
            IsBusy = true;
            SelectedRecipe = (Container)parameter;
            Recipes.ForEach(c => c.IsSelected = "Transparent");
            SelectedRecipe.IsSelected = "DarkOrange";
            IsBusy = false;
        }
        /// <summary>
        /// Shared by the SearchText setter and SearchTapped; it does nothing until BindForm has
        /// filled allContainers.
        /// </summary>
        private void OnSearchTextChanged()

        {
            if (allContainers == null)
            {
                return;
            }
            IsBusy = true;
            Containers = GetSearchResults(allContainers, SearchText);
            IsBusy = false;
        }
        /// <summary>
        /// Reports Cancel with no container or quantity attached.
        /// </summary>
        private void OnCancelCommand(object parameters)
        {
            IsBusy = true;
            TimeStudyContainersCompleteEventArgs args = new TimeStudyContainersCompleteEventArgs();
            args.FormState = CompletedFormState.Cancel;
            Shell.Current.Navigation.PopAsync();
            OnTimeStudyContainersComplete.Invoke(this, args);
            IsBusy = false;

        }
        /// <summary>
        /// The command parameter is the container to edit; a fresh copy is fetched by its id before
        /// the form opens.
        /// </summary>
        private async void OnEditCommand(object parameters)
        {
            if (SelectedContainerQuantity == 0)
            {
                await DisplayAlert("Alert", "Enter container quantity before this operation.", "Ok");
                return;
            }
            IsBusy = true;
            Container container = (Container)parameters;
            ContainersHelper containersHelper = new ContainersHelper();
            Container selectedContainer = await containersHelper.GetContainer(container.id);
            ContainerEdit containerForm = new ContainerEdit(selectedContainer, SelectedContainerQuantity, PackageQuantity, false);
            // Subscribing RefreshData means a save in the modal reloads this list.
            containerForm.OnFormClosed += RefreshData;
            await App.Current.MainPage.Navigation.PushModalAsync(containerForm);
            IsBusy = false;
        }

        /// <summary>
        /// A quantity of zero stops here with an alert. A null parameter pops nothing and raises no
        /// event, and only clears IsBusy.
        /// </summary>
        private async void OnCompleteCommand(object parameters)
        {
            IsBusy = true;
            if (SelectedContainerQuantity == 0)
            {
                await App.Current.MainPage.DisplayAlert("Error - OnCompleteCommand", "Please Enter Container Quantity", "Ok");
                IsBusy = false;
                return;
            }

            Container container = (Container)parameters;
            if (container != null)
            {
                TimeStudyContainersCompleteEventArgs args = new TimeStudyContainersCompleteEventArgs();
                args.FormState = CompletedFormState.Save;

                args.BuildContainer = container;
                args.BuildContainerQuantity = SelectedContainerQuantity;
                args.FormState = CompletedFormState.Save;
                // The page is popped before the event is raised, so handlers run with this page
                // already removed.
                await Shell.Current.Navigation.PopAsync();
                OnTimeStudyContainersComplete.Invoke(this, args);
            }
            IsBusy = false;
        }
        private async void OnBuildContainerCommand(object parameters)
        {
            IsBusy = true;
            ContainersHelper containersHelper = new ContainersHelper();
            // Opens the edit form on a container built by the helper rather than fetched, with the
            // current quantities.
            ContainerEdit containerForm = new ContainerEdit(containersHelper.CreateNewContainer(0), SelectedContainerQuantity, PackageQuantity,  false);
            containerForm.OnFormClosed += RefreshData;
            await App.Current.MainPage.Navigation.PushModalAsync(containerForm);
            IsBusy = false;

        }
        /// <summary>
        /// Creates a recipe by opening the edit form on a copy of the selected container.
        /// </summary>
        private async void OnCreateRecipeCommand(object parameters)
        {
            IsBusy = true;
            ContainerEdit containerForm = new ContainerEdit(
                await DuplicateContainer(SelectedContainer),
                SelectedContainerQuantity,
                PackageQuantity, false);
            containerForm.OnFormClosed += RefreshData;
            await App.Current.MainPage.Navigation.PushModalAsync(containerForm);
            IsBusy = false;
        }


        /// <summary>
        /// AutoMapper's self-map copies every mapped property into a new object, then the id is
        /// reset and the parent link set. For example, copying container 42 gives id 0 and parentId
        /// 42. When container 42 is later selected, GetRecipes is called with 42.
        /// </summary>
        async System.Threading.Tasks.Task<Container> DuplicateContainer(Container container)
        {
            ContainersHelper containersHelper = new ContainersHelper();
            Container parent = await containersHelper.GetContainer(container.id);
            var config = new AutoMapper.MapperConfiguration(
                cfg => cfg.CreateMap<Container, Container>());
            var mapper = config.CreateMapper();
            Container current = mapper.Map<Container>(parent);
            current.id = 0;
            current.parentId = parent.id;
            return current;
        }
        /// <summary>
        /// Only a Save close triggers the reload; any other form state leaves the list and
        /// selections as they are.
        /// </summary>
        private void RefreshData(object sender, ContainerEdit.FormClosedEventArgs e)
        {
            if (e.State == ContainerEdit.FormState.Save)
            {
                BindForm();
            }
        }
        /// <summary>
        /// A null query becomes "", which every string contains, so all containers are returned.
        /// The query is lowercased with the current culture, while fields use the invariant
        /// culture. Dimensions are matched as text, so "12" matches a width of 120 or a length of
        /// 312.
        /// </summary>
        private List<Container> GetSearchResults(List<Container> containers, string queryString)
        {
            string normalizedQuery = queryString?.ToLower() ?? "";

            return containers
                .Where
                (
                    f => f.partNo.ToLowerInvariant().Contains(normalizedQuery)
                    || f.description.ToLowerInvariant().Contains(normalizedQuery)
                    || f.width.ToString().ToLowerInvariant().Contains(normalizedQuery)
                    || f.height.ToString().ToLowerInvariant().Contains(normalizedQuery)
                    || f.length.ToString().ToLowerInvariant().Contains(normalizedQuery))
                .ToList();
        }
    }
}
