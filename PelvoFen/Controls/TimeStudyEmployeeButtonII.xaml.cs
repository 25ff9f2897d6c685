/*
 * Shows one time-study employee as a tappable button whose colour and time text follow that
 * employee's timer, and offers a start/stop command and an employee-options command. When the
 * bound TimeStudyEmployee changes, the property-changed callback detaches the handlers from the
 * old employee, and InitButton seeds the display and attaches handlers to the new one. From then
 * on the employee's TimerStarted, TimerStopped and Tick events drive the ButtonBackgroundColor and
 * ButtonTime properties. Tapping the employee walks up the visual tree to the nearest Page and, if
 * it is an IPopupHost, asks it to show options.
 */
using PelvoFen.Classes;
using PelvoFen.Controls;
using PelvoFen.Interface;
using PelvoFen.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyEmployeeButtonII : ContentView
    {
        private string buttonBackgroundColor = "Green";
        private string buttonTime = "";
        private bool allActionsAvailable = true;

        public Command StartStopTimerCommand { get; }
        public Command EmployeeTappedCommand { get; }

        public TimeStudyActive TimeStudy
        {
            get => (TimeStudyActive)GetValue(TimeStudyProperty);
            set => SetValue(TimeStudyProperty, value);
        }
        /// <summary>
        /// Has no change callback, so assigning a new TimeStudy does not refresh the button; it is
        /// only read when the employee is tapped.
        /// </summary>
        public static readonly BindableProperty TimeStudyProperty =
            BindableProperty.Create("TimeStudy", typeof(TimeStudyActive),
                typeof(TimeStudyEmployeeButtonII), null, BindingMode.OneWay, null,
                null);
        public TimeStudyEmployee TimeStudyEmployee
        {
            get => (TimeStudyEmployee)GetValue(TimeStudyEmployeeProperty);
            set => SetValue(TimeStudyEmployeeProperty, value);
        }
        /// <summary>
        /// The change callback keeps exactly one set of event subscriptions, always on the current
        /// employee.
        /// </summary>
        public static readonly BindableProperty TimeStudyEmployeeProperty =
        BindableProperty.Create("TimeStudyEmployee", typeof(TimeStudyEmployee),
            typeof(TimeStudyEmployeeButtonII), null, BindingMode.OneWay, null,
            TimeStudyEmployeePropertyChanged);

        public TimeStudyEmployeeButtonII timeStudyEmployeeButtonII { get; set; }

        private static void TimeStudyEmployeePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var b = (TimeStudyEmployeeButtonII)bindable;
            // Unsubscribing first stops an old employee's timer events from repainting a button
            // now bound to someone else.
            if (oldValue is TimeStudyEmployee oldEmployee)
            {
                oldEmployee.TimerStarted -= b.TimerStarted;
                oldEmployee.TimerStopped -= b.TimerStopped;
                oldEmployee.Tick -= b.OnTick;
            }
            b.InitButton();
        }

        public string ButtonBackgroundColor
        {
            get => buttonBackgroundColor;
            set
            {
                buttonBackgroundColor = value;
                OnPropertyChanged(nameof(ButtonBackgroundColor));
            }
        }
        public string ButtonTime
        {
            get => buttonTime;
            set
            {
                buttonTime = value;
                OnPropertyChanged(nameof(ButtonTime));
            }
        }
        public bool AllActionsAvailable
        {
            get => allActionsAvailable;
            set
            {
                allActionsAvailable = value;
                OnPropertyChanged(nameof(AllActionsAvailable));
            }
        }

        public TimeStudyEmployeeButtonII()
        {
            StartStopTimerCommand = new Command((parms) => StartStopTimerTapped(parms));
            EmployeeTappedCommand = new Command((parms) => EmployeeTapped(parms));
            // Assigned before InitializeComponent, so the property already refers to this control
            // while the XAML loads.
            timeStudyEmployeeButtonII = this;
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing for a null employee, which leaves the previous colour and time on screen.
        /// </summary>
        private void InitButton()
        {
            if (TimeStudyEmployee != null)
            {
                // A total of 1 hour 5 minutes 9 seconds shows as "01:05:09".
                ButtonTime = TimeStudyEmployee.TotalTime().ToString(@"hh\:mm\:ss");
                // Red means the employee's timer is running and green means it is stopped, the
                // same mapping the TimerStarted and TimerStopped handlers apply.
                ButtonBackgroundColor = TimeStudyEmployee.IsRunning ? "Red" : "Green";
                TimeStudyEmployee.TimerStarted += TimerStarted;
                TimeStudyEmployee.TimerStopped += TimerStopped;
                TimeStudyEmployee.Tick += OnTick;
            }
        }

        private async void StartStopTimerTapped(object parms)
        {
            // Cleared for the whole awaited start or stop, then set again once the call completes.
            AllActionsAvailable = false;
            if (TimeStudyEmployee.IsRunning)
            {
                await TimeStudyEmployee.StopTimer();
            }
            else
            {
                await TimeStudyEmployee.StartTimer();
            }
            AllActionsAvailable = true;
        }

        private void OnTick(object sender, System.TimeSpan elapsed)
        {
            ButtonTime = elapsed.ToString(@"hh\:mm\:ss");
        }

        internal void TimerStarted(object sender, string name)
        {
            ButtonBackgroundColor = "Red";
        }

        internal void TimerStopped(object sender, List<TimeStudyDetail> details)
        {
            ButtonBackgroundColor = "Green";
        }

        private void EmployeeTapped(object parms)
        {
            // Find the parent page that implements IPopupHost
            Page page = FindParentPage(this);
            if (page is IPopupHost popupHost)
            {
                popupHost.ShowEmployeeOptions(TimeStudy, TimeStudyEmployee);
            }
        }

        /// <summary>
        /// Returns the first Page found among this element and its ancestors, or null if the
        /// control is not yet inside a page.
        /// </summary>
        private static Page FindParentPage(Element element)
        {
            while (element != null)
            {
                if (element is Page page)
                    return page;

                element = element.Parent; // Move up the hierarchy
            }

            return null;
        }
    }
}
