using PelvoFen.Controls;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelvoFen.Classes
{
    /// <summary>
    /// One employee timed on an active study: a one-second BackgroundTimer named
    /// "{username}-{timeStudyId}" and the employee's TimeStudyDetail records, one per stretch of
    /// work, stamped with the server time.
    /// </summary>
    public class TimeStudyEmployee : IDisposable
    {
        #region Events

        /// <summary>
        /// Raised with the timer's name once the timer runs and a new detail record is open.
        /// </summary>
        public event EventHandler<string> TimerStarted;

        /// <summary>
        /// Raised with all of the employee's detail records once the open one is closed.
        /// </summary>
        public event EventHandler<List<TimeStudyDetail>> TimerStopped;

        /// <summary>
        /// Raised every second while running, with the employee's total time on the study.
        /// </summary>
        public event EventHandler<TimeSpan> Tick;

        #endregion

        #region Properties

        public Employee Employee { get; }

        public EmployeeTimeDetails EmployeeTimeDetails { get; }

        public bool IsRunning
        {
            get { return TimeStudyTimer.IsRunning; }
        }

        private int TimeStudyId { get; }

        private int CategoryId { get; }

        private BackgroundTimer TimeStudyTimer { get; }

        private string TimerName
        {
            get { return $"{Employee.username}-{TimeStudyId}"; }
        }

        #endregion

        /// <summary>
        /// The details passed in are the employee's earlier records on this study; their time
        /// counts toward the total shown.
        /// </summary>
        public TimeStudyEmployee(Employee employee, int timeStudyId, List<TimeStudyDetail> timeStudyDetails, int categoryId)
        {
            Employee = employee;
            TimeStudyId = timeStudyId;
            CategoryId = categoryId;
            EmployeeTimeDetails = new EmployeeTimeDetails(timeStudyDetails);
            TimeStudyTimer = new BackgroundTimer(TimerName, 1000, TimerTick);
        }

        /// <summary>
        /// A repeated start does nothing, so only one detail record is ever open. The timer is
        /// zeroed first because the service keeps a timer of the same name from an earlier visit.
        /// </summary>
        public Task StartTimer()
        {
            if (!TimeStudyTimer.IsRunning)
            {
                TimeStudyTimer.Reset();
                TimeStudyTimer.Start();
                EmployeeTimeDetails.StartTimeDetail(Employee.id, App.TORRONIXServerTime.CurrentDateTime, TimeStudyId, App.DeviceInfoData.WorkCenter.Id, CategoryId);
                TimerStarted?.Invoke(this, TimerName);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A repeated stop does nothing and raises nothing. The total lives in the detail records,
        /// so the timer is zeroed for the next stretch.
        /// </summary>
        public Task StopTimer()
        {
            if (TimeStudyTimer.IsRunning)
            {
                TimeStudyTimer.Stop();
                TimeStudyTimer.Reset();
                EmployeeTimeDetails.StopTimeDetail(App.TORRONIXServerTime.CurrentDateTime);
                TimerStopped?.Invoke(this, EmployeeTimeDetails.TimeStudyDetails);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The stopped records' time plus the running stretch, e.g. 1h30m recorded and 10m running
        /// gives 1h40m.
        /// </summary>
        public TimeSpan TotalTime()
        {
            return EmployeeTimeDetails.CurrentTotalTime(TimeStudyTimer.Elapsed);
        }

        /// <summary>
        /// The open record's end time follows the server clock on every tick, so an autosave
        /// always sends the latest time.
        /// </summary>
        private void TimerTick(TimeSpan elapsed)
        {
            EmployeeTimeDetails.LastDetailRecord.EndTime = App.TORRONIXServerTime.CurrentDateTime;
            Tick?.Invoke(this, TotalTime());
        }

        /// <summary>
        /// Stops the timer and drops its ticks; the records are kept.
        /// </summary>
        public void Dispose()
        {
            TimeStudyTimer.Dispose();
        }
    }
}
