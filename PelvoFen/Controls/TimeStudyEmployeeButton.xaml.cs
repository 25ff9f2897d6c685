/*
 * Times one employee's share of a time study as a tappable view. Tapping start/stop toggles a
 * background timer: starting opens a time detail record at the app's server time and turns the
 * button red, while stopping closes that record, zeroes the timer and turns the button green.
 * While the timer runs, each tick shows the employee's accumulated total on the button and moves
 * the open record's end time forward. The host page learns of start/stop changes, removal and taps
 * through the three events.
 */
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyEmployeeButton : ContentView
    {
        
        /// <summary>
        /// Raised only on a real state change, because StartTimer and StopTimer return early when
        /// the timer is already in the requested state.
        /// </summary>
        public event TimerStartedStopped OnTimerStartedStopped;
        public event EmployeeRemoved OnEmployeeRemoved;
        public event EmployeeTapped OnEmployeeTapped;
        public Command SetManualTimeCommand { get; }
        public Command EmployeeTappedCommand { get; }
        public Command StartStopTimerCommand { get; }
        private static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        /// <summary>
        /// The setter raises PropertyChanged, but ticks and start/stop change Text and
        /// BackgroundColor on the existing instance instead of assigning a new one.
        /// </summary>
        public ButtonProperties StartStopButton
        {
            get
            {
                return startStopButton;
            }
            private set
            {
                startStopButton = value;
                OnPropertyChanged(nameof(StartStopButton));
            }
        }
        public Employee Employee { get; private set; }
        private int CategoryId;
        private int TimeStudyId { get; set; }
        public EmployeeTimeDetails EmployeeTimeDetails { get; set; }
        /// <summary>
        /// The initial text and colour match a stopped timer.
        /// </summary>
        private ButtonProperties startStopButton = new ButtonProperties() { Text = "Start", BackgroundColor = "Green" };
        private BackgroundTimer TimeStudyTimer { get; set; }
        public bool IsRunning
        {
            get
            {
                return TimeStudyTimer.IsRunning;
            }
        }

        /// <summary>
        /// The commands are assigned before InitializeComponent, so they already exist when the
        /// XAML loads.
        /// </summary>
        public TimeStudyEmployeeButton(Employee employee, int timeStudyId, List<TimeStudyDetail> timeStudyDetails, int categoryId)
        {
            Employee = employee;
            CategoryId = categoryId;
            SetManualTimeCommand = new Command(SetManualTimeTapped);
            EmployeeTappedCommand = new Command(EmployeeTouched);
            StartStopTimerCommand = new Command(StartStopTimerTapped);
            InitializeComponent();
            TimeStudyId = timeStudyId;
            EmployeeTimeDetails = new EmployeeTimeDetails(timeStudyDetails);
            // The timer's name joins username and study id, so user "u1" in study 7 gives "u1-7".
            // TimerTick is passed as its callback with an interval argument of 1000.
            TimeStudyTimer = new BackgroundTimer($"{Employee.username}-{ timeStudyId}", 1000, new Action<TimeSpan>(TimerTick));           
        }
        
        private void StartStopTimerTapped(object parms)
        {
            if (TimeStudyTimer.IsRunning)
            {  
                StopTimer();
            }
            else
            {
                StartTimer();
            }            
        }
        public void TimerTick(TimeSpan elapsed)
        {
            if (TimeStudyTimer.IsRunning)
            {
                
                // The shown time comes from CurrentTotalTime given the timer's Elapsed value, not
                // from the tick argument. A total of 1 hour, 2 minutes and 5 seconds prints as
                // "01:02:05".
                StartStopButton.Text = EmployeeTimeDetails.CurrentTotalTime(TimeStudyTimer.Elapsed).ToString(@"hh\:mm\:ss");
                // Pushing the end time on every tick keeps the open record's end current while the
                // timer runs.
                EmployeeTimeDetails.LastDetailRecord.EndTime = App.TORRONIXServerTime.CurrentDateTime;
            }
        }

        public void StartTimer()
        {
            if (!TimeStudyTimer.IsRunning)
            {
                TimeStudyTimer.Start();
                StartStopButton.BackgroundColor = "Red";
                EmployeeTimeDetails.StartTimeDetail(Employee.id, App.TORRONIXServerTime.CurrentDateTime, TimeStudyId, App.DeviceInfoData.WorkCenter.Id, CategoryId);
                OnTimerStartedStopped?.Invoke(this, new TimerStartedStoppedEventArgs { TimerRunning = true });
            }
        }
        public void StopTimer()
        {
            if (TimeStudyTimer.IsRunning)
            {
                TimeStudyTimer.Stop();
                // Reset zeroes Elapsed, so the next run starts from zero and earlier time must
                // come from EmployeeTimeDetails.
                TimeStudyTimer.Reset();
                StartStopButton.BackgroundColor = "Green";
                EmployeeTimeDetails.StopTimeDetail(App.TORRONIXServerTime.CurrentDateTime);
                OnTimerStartedStopped?.Invoke(this, new TimerStartedStoppedEventArgs { TimerRunning = false });
            }
        }

        /// <summary>
        /// Acts only when a handler is subscribed. The timer is stopped, but StopTimeDetail is not
        /// called and no started/stopped event is raised.
        /// </summary>
        void RemoveEmployeeTapped(object sender, EventArgs e)
        {
            if (OnEmployeeRemoved != null)
            {
                if (TimeStudyTimer.IsRunning)
                {
                    TimeStudyTimer.Stop();
                }
                OnEmployeeRemoved?.Invoke(this, new EmployeeRemovedEventArgs { Employee = Employee });
            }            
        }


        void SetManualTimeTapped(object parameters)
        {

        }

        void EmployeeTouched(object parameters)
        {
            Employee e = (Employee)parameters;
            // Handlers receive the whole control rather than the Employee model, so they can reach
            // its timer and time details.
            OnEmployeeTapped?.Invoke(this, new EmployeeTappedEventArgs { Employee = this });
        }

        public class EmployeeRemovedEventArgs : EventArgs { public Employee Employee { get; set; } };
        public delegate void EmployeeRemoved(object sender, EmployeeRemovedEventArgs e);

        /// <summary>
        /// Despite its name, the Employee property holds the control, not the model.
        /// </summary>
        public class EmployeeTappedEventArgs : EventArgs { public TimeStudyEmployeeButton Employee { get; set; } };
        public delegate void EmployeeTapped(object sender, EmployeeTappedEventArgs e);

        public class TimerStartedStoppedEventArgs : EventArgs { public bool TimerRunning { get; set; } };
        public delegate void TimerStartedStopped(object sender, TimerStartedStoppedEventArgs e);


    }
}
