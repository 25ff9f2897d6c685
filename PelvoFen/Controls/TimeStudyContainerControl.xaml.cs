/*
 * A Xamarin.Forms view that lets a bound active time study pick, view, clear or reload its
 * container. Assigning TimeStudy runs EnableDisableContainer, which chooses between the editing
 * state and the no-container state from the study's ContainerId and then executes the
 * ContainerChanged command. Editing pushes a ContainersList page and waits for its completion
 * event. Viewing pushes a ContainerEdit page. The state flags raise property changes so the XAML
 * bindings follow each switch.
 */
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyContainerControl : ContentView
    {
        /// <summary>
        /// Each change of this value calls TimeStudyPropertyChanged, so the enabled state is worked
        /// out again from the new study's ContainerId.
        /// </summary>
        public static readonly BindableProperty TimeStudyProperty = BindableProperty.Create("TimeStudy", typeof(TimeStudyActive), typeof(TimeStudyContainerControl), default(TimeStudyContainerControl), BindingMode.OneWay, propertyChanged: TimeStudyPropertyChanged);
        public static readonly BindableProperty ContainerChangedProperty = BindableProperty.Create("ContainerChanged", typeof(ICommand), typeof(TimeStudyContainerControl), default(TimeStudyContainerControl), BindingMode.OneWay);

		#region "Methods"

		/// <summary>
		/// The commands are built before InitializeComponent, so they already exist when the XAML
		/// bindings are applied. The control starts in the editing state.
		/// </summary>
		public TimeStudyContainerControl()
        {
            EditContainerCommand = new Command(EditContainerTapped);
            ViewContainerCommand = new Command(ViewContainerTapped);
            NoContainerCommand = new Command(NoContainerTapped);
            RefreshContainerCommand = new Command(RefreshContainerTapped);
            EnableContainerEdit();
            InitializeComponent();
        }

		private async void RefreshContainerTapped(object obj)
		{
			// Reloads the container by its id; a null ContainerId is looked up as 0 through
			// GetValueOrDefault.
			TimeStudy.Container = await new ContainersHelper().GetContainer(TimeStudy.TimeStudy.ContainerId.GetValueOrDefault());
		}

		private void NoContainerTapped(object obj)
        {
            // Setting the id to 0 makes EnableDisableContainer pick the no-container state and
            // notify ContainerChanged.
            TimeStudy.TimeStudy.ContainerId = 0;
            this.EnableDisableContainer();
        }

        private async void EditContainerTapped(object obj)
        {
            // Quantity and Packages are cast to int for the popup, which also gets the study
            // itself.
            ContainersList ctListPopup = new ContainersList((int)TimeStudy.TimeStudy.Quantity, (int)TimeStudy.TimeStudy.Packages, TimeStudy.TimeStudy);
            // The handler is attached before the page is pushed, so the page's completion result
            // reaches ContainerEditted.
            ctListPopup.OnTimeStudyContainersComplete += ContainerEditted;
            await Shell.Current.Navigation.PushAsync(ctListPopup);
        }

        private void ContainerEditted(object sender, ContainersList.TimeStudyContainersCompleteEventArgs e)
        {
            // A null or cancelled result ends the edit with the current container left as it is.
            if (e == null || e.FormState != ContainersList.CompletedFormState.Save)
            {
                return;
            }
            // Both the id and the container object are stored, then bindings on this control are
            // told, and the completion args go on to ContainerChanged.
            TimeStudy.TimeStudy.ContainerId = e.BuildContainer.id;
            TimeStudy.Container = e.BuildContainer;
            OnPropertyChanged("Container");
            OnPropertyChanged("TimeStudy");
            ContainerChanged?.Execute(e);
        }

        private async void ViewContainerTapped(object obj)
        {
            if (TimeStudy.Container == null)
            {
                return;
            }

            // A container can only be viewed with non-zero quantity and packages; for example
            // Quantity 5 with Packages 0 shows the localized alert and opens nothing.
            if (TimeStudy.TimeStudy.Quantity == 0 || TimeStudy.TimeStudy.Packages == 0)
            {
                LocalizedDisplayAlert displayAlert = new LocalizedDisplayAlert("TimeStudyDetailAlert", "TimeStudyDetailQuantityPrompt", "TimeStudyDetailOk");
                await displayAlert.DisplayAlert();
                return;
            }

            ContainerEdit containerView = new ContainerEdit(TimeStudy.Container, TimeStudy.TimeStudy.ContainerQty, Convert.ToInt32(TimeStudy.TimeStudy.Packages), true);
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(containerView, true);
        }

		private void SelectText(object sender, FocusEventArgs e)
		{
			var entry = (Entry)sender;
			// The selection is queued onto the main thread rather than set inside the focus
			// handler; a null Text gives a selection length of 0.
			this.Dispatcher.BeginInvokeOnMainThread(() =>
			{
				entry.CursorPosition = 0;
				entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
			});
		}
		#endregion

		#region "Enable Disable Control"

		/// <summary>
		/// Only an id of exactly 0 selects the no-container state; a null ContainerId is not equal
		/// to 0, so it keeps editing enabled.
		/// </summary>
		private void EnableDisableContainer()
        {
            if (TimeStudy.TimeStudy.ContainerId == 0)
            {
                this.DisableContainerEdit();
            }
            else
            {
                this.EnableContainerEdit();
            }
            ContainerChanged?.Execute(EventArgs.Empty);
        }

        private void EnableContainerEdit()
        {
            EnableNoContainer = false;
            EnableContainer = true;
            // No command is bound while editing is enabled; DisableContainerEdit installs one.
            EnableContainerCommand = null;
        }

        private void DisableContainerEdit()
        {
            EnableNoContainer = true;
            EnableContainer = false;
            // This command lets the user leave the no-container state again.
            EnableContainerCommand = new Command(EnableContainerTapped);
        }

        /// <summary>
        /// Calls EnableContainerEdit directly rather than EnableDisableContainer, because the id
        /// has just been set to 0 and that method would switch back to the no-container state.
        /// </summary>
        private void EnableContainerTapped(object obj)
        {
            TimeStudy.TimeStudy.ContainerId = 0;
            TimeStudy.Container = null;
            this.EnableContainerEdit();
            ContainerChanged?.Execute(EventArgs.Empty);
        }

        private static void TimeStudyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The property is registered only on this type, so the bindable object is this
            // control.
            var changed = bindable as TimeStudyContainerControl;
            changed.EnableDisableContainer();
        }
        #endregion

        #region "Enable Disable Variables with Commands"

        /// <summary>
        /// Setters are private and raise OnPropertyChanged, so these flags change only through the
        /// enable and disable methods and the XAML picks up each change.
        /// </summary>
        private Command enableContainerCommand;
        public Command EnableContainerCommand 
        {
            get => enableContainerCommand;
            private set
            {
                enableContainerCommand = value;
                OnPropertyChanged("EnableContainerCommand");
            }
        }

        private bool enableNoContainer;
        public bool EnableNoContainer
        {
            get => enableNoContainer;
            private set
            {
                enableNoContainer = value;
                OnPropertyChanged("EnableNoContainer");
            }
        }

        private bool enableContainer;
        public bool EnableContainer
        {
            get => enableContainer;
            private set
            {
                enableContainer = value;
                OnPropertyChanged("EnableContainer");
            }
        }

        private bool noSkipContainer;
        public bool NoSkipContainer
        {
            get => noSkipContainer;
            private set
            {
                noSkipContainer = value;
                OnPropertyChanged("NoSkipContainer");
            }
        }

        private string containerBackgroundColor;
        public string ContainerBackgroundColor
        {
            get => containerBackgroundColor;
            private set
            {
                containerBackgroundColor = value;
                OnPropertyChanged("ContainerBackgroundColor");
            }
        }

        public Command EditContainerCommand { get; }

		public Command ViewContainerCommand { get; }

        public Command NoContainerCommand { get; }

        public Command RefreshContainerCommand { get; }

        public TimeStudyActive TimeStudy 
        {
            get { return (TimeStudyActive)GetValue(TimeStudyProperty); }
            set { SetValue(TimeStudyProperty, value); }
        }
        /// <summary>
        /// Executed with the completion args after a saved selection, or with EventArgs.Empty after
        /// a state switch.
        /// </summary>
        public ICommand ContainerChanged
        {
            get { return (ICommand)GetValue(ContainerChangedProperty); }
            set { SetValue(ContainerChangedProperty, value); }
        }
        #endregion
    }
}
