/*
 * Shows the employees of an active time study with one shared start/stop button, and keeps that
 * button in step with the employees' own timers. Assigning TimeStudy runs InitScreen. InitScreen
 * subscribes to each employee's TimerStarted and TimerStopped, to employees added to the
 * collection later, and to the study's EmployeeRemoved event. Those handlers switch the button
 * between its start look (green) and its stop look (red). Tapping the button starts or stops all
 * employees and raises TimeStudyStateChange. The current button text doubles as the running state,
 * so StartText and StopText are loaded before the first StopButton call.
 */
using PelvoFen.Helpers;

using PelvoFen.Models.Enums;

using PelvoFen.Views;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Collections.Specialized;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;



namespace PelvoFen.Controls



{



    [XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class TimeStudyEmployeesII : ContentView

    {

        #region MemberVariables: public



        /// <summary>
        /// Raised after a tap on the shared button, once all employees have been started or
        /// stopped, with Started or Stopped as the state.
        /// </summary>
        public EventHandler<TimeStudyState> TimeStudyStateChange;



        #endregion

        #region MemberVariables: private



        /// <summary>
        /// Static, so one helper is shared by every instance of this view.
        /// </summary>
        private static LocalizationHelper LocalizationHelper = new LocalizationHelper();



        #endregion

        #region Commands



        /// <summary>
        /// Opens the employee selection page; the employees picked there are handled by
        /// EmployeesAdded.
        /// </summary>
        public Command TimeStudyEmployeesCommand { get; set; }



        public Command StartTimerCommand { get; set; }



        public Command ShowHideEmployeesCommand { get; set; }



        #endregion

        #region BindableProperties



        public static readonly BindableProperty TimeStudyProperty =

            BindableProperty.Create("TimeStudy", typeof(Classes.TimeStudyActive), typeof(TimeStudyEmployeesII), null, BindingMode.OneWay, null,

            TimeStudyPropertyChanged);



        /// <summary>
        /// Runs each time TimeStudy is assigned and hooks the timer events of its employees, those
        /// added later included, plus the removal event.
        /// </summary>
        private static void TimeStudyPropertyChanged(BindableObject bindable, object oldValue, object newValue)

        {

            var control = (TimeStudyEmployeesII)bindable;

            var timeStudy = (Classes.TimeStudyActive)newValue;

            control.InitScreen(timeStudy);

        }

        #endregion

        #region Bindables



        public Classes.TimeStudyActive TimeStudy

        {

            get => (Classes.TimeStudyActive)GetValue(TimeStudyProperty);

            set => SetValue(TimeStudyProperty, value);

        }



        private bool isEmployeesVisible = true;

        public bool IsEmployeesVisible

        {

            get => isEmployeesVisible;

            private set

            {

                isEmployeesVisible = value;

                OnPropertyChanged();

            }

        }



        /// <summary>
        /// Starts false while IsMinusVisible and IsEmployeesVisible start true, so each toggle
        /// keeps plus opposite to minus, and minus equal to the list's visibility.
        /// </summary>
        private bool isPlusVisible = false;

        public bool IsPlusVisible

        {

            get => isPlusVisible;

            private set

            {

                isPlusVisible = value;

                OnPropertyChanged();

            }

        }



        private bool isMinusVisible = true;

        public bool IsMinusVisible

        {

            get => isMinusVisible;

            private set

            {

                isMinusVisible = value;

                OnPropertyChanged();

            }

        }



        private string startButtonText;

        public string StartButtonText

        {

            get => startButtonText;

            private set

            {

                startButtonText = value;

                OnPropertyChanged();

            }

        }



        private string startButtonBackgroundColor;

        public string StartButtonBackgroundColor

        {

            get => startButtonBackgroundColor;

            private set

            {

                startButtonBackgroundColor = value;

                OnPropertyChanged();

            }

        }



        #endregion



        #region strings



        /// <summary>
        /// StartButtonText is compared against this text to tell whether the study is stopped;
        /// Localization fills it.
        /// </summary>
        private string StartText;

        private string StopText;



        #endregion



        public TimeStudyEmployeesII()

		{

            // Binds the view to itself, so the XAML binds to the commands and properties declared
            // in this class.
            BindingContext = this;

            // The commands are plain properties without change notification, so they are set
            // before InitializeComponent creates the bindings that read them.
            StartTimerCommand = new Command(StartTimerTapped);

            ShowHideEmployeesCommand = new Command(ShowHideEmployeesTapped);

            TimeStudyEmployeesCommand = new Command(TimeStudyEmployeesTapped);

            // Loads the texts first so that StopButton shows the localized start label.
            Localization();

            StopButton();



            InitializeComponent();

		}

        /// <summary>
        /// Reads the employees through the TimeStudy property, which already holds timeStudy when
        /// called from the property-changed callback.
        /// </summary>
        private void InitScreen(Classes.TimeStudyActive timeStudy)

        {

            foreach (var employee in TimeStudy.TimeStudyEmployees)

            {

                employee.TimerStarted += TimerStarted;

                employee.TimerStopped += TimerStopped;

            }

            timeStudy.EmployeeRemoved += EmployeeRemoved;

            timeStudy.TimeStudyEmployees.CollectionChanged += EmployeesChanged;

        }

        private void EmployeesChanged(object sender, NotifyCollectionChangedEventArgs e)

        {

            // NewItems is null for removals and resets, so an empty list stands in; only newly
            // added employees get subscribed.
            foreach (Classes.TimeStudyEmployee employee in e.NewItems ?? new List<Classes.TimeStudyEmployee>())

            {

                employee.TimerStarted += TimerStarted;

                employee.TimerStopped += TimerStopped;

            }

        }

        /// <summary>
        /// When the last employee is removed, the button goes back to its start look.
        /// </summary>
        private void EmployeeRemoved(object sender, Classes.TimeStudyEmployee employee)

        {

            if (TimeStudy.TimeStudyEmployees.Count == 0)

            {

                StopButton();

            }

        }



        #region Private Methods



        private void Localization()

        {

            StartText = LocalizationHelper.LocalizationText("TimeStudyDetailsStartTimer");

            StopText = LocalizationHelper.LocalizationText("TimeStudyDetailStopTimer");

        }

        /// <summary>
        /// Start look: start label on green. StartTimerTapped reads this label as meaning the study
        /// is stopped.
        /// </summary>
        private void StopButton()

        {

            StartButtonText = StartText;

            StartButtonBackgroundColor = "Green";

        }

        /// <summary>
        /// Stop look: stop label on red, meaning at least one timer is treated as running.
        /// </summary>
        private void StartButton()

        {

            StartButtonText = StopText;

            StartButtonBackgroundColor = "Red";

        }

        /// <summary>
        /// Taps are ignored while there are no employees. The label switches before the await so
        /// the button changes at once, and the event fires only after all employees have been
        /// started or stopped.
        /// </summary>
        private async void StartTimerTapped(object obj)

        {

            if (TimeStudy.TimeStudyEmployees.Count == 0) { return; }

            if (StartButtonText == StartText)

            {

                StartButton();

                await TimeStudy.StartAllEmployees();

                TimeStudyStateChange?.Invoke(this, TimeStudyState.Started);

            }

            else

            {

                StopButton();

                await TimeStudy.StopAllEmployees();

                TimeStudyStateChange?.Invoke(this, TimeStudyState.Stopped);

            }

        }

        /// <summary>
        /// Any single employee starting means the study is running, so the button switches to its
        /// stop look.
        /// </summary>
        private void TimerStarted(object sender, string name)

        {

            StartButton();

        }

        /// <summary>
        /// The button returns to start only after the last running timer stops; for example, with
        /// two timers running, the first stop leaves it red.
        /// </summary>
        private void TimerStopped(object sender, List<Models.TimeStudyDetail> details)

        {

            if (!TimeStudy.IsAtLeastOneRunning())

            {

                StopButton();

            }

        }

        private void ShowHideEmployeesTapped(object obj)

        {

            // Flips all three flags together, which collapses or expands the list and swaps the
            // plus and minus icons.
            IsMinusVisible = !IsMinusVisible; ;

            IsPlusVisible = !IsPlusVisible;

            IsEmployeesVisible = !IsEmployeesVisible;

        }

        private void TimeStudyEmployeesTapped(object obj)

        {

            var selectEmployees = new SelectTimeStudyEmployees();

            selectEmployees.EmployeeSelected += EmployeesAdded;

            // The push is not awaited; the selected employees arrive later through
            // EmployeeSelected.
            Navigation.PushModalAsync(selectEmployees);

        }

        private async void EmployeesAdded(object sender, ObservableCollection<Models.Employee> employees)

        {

            // Employees are added one after another, and detail records are saved after each
            // addition rather than once at the end.
            foreach (var employee in employees)

            {

                var tsEmployee = await TimeStudy.AddTimeStudyEmployee(employee, new List<Models.TimeStudyDetail>());

                await TimeStudy.SaveTimeStudyDetailRecords();

            }

        }



        #endregion

    }

}
