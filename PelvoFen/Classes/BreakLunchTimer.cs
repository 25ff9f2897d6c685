using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static PelvoFen.Classes.TimeStudyTypesAndStates;

namespace PelvoFen.Classes
{
    /// <summary>
    /// Watches the break and lunch windows of the device's work center every 15 seconds and
    /// raises InWarning, InBreakLunch and ExitBreakLunch with the window as it moves from
    /// Nothing to Warning to BLPeriod and back to Nothing.
    /// </summary>
    public class BreakLunchTimer
    {
        #region Events

        /// <summary>
        /// The warning time of a window has come (StartTimeWarning to StartTime).
        /// </summary>
        public event EventHandler<WorkCenterSchedule> InWarning;

        /// <summary>
        /// The break or lunch itself has begun (StartTime to EndTime), after its warning.
        /// </summary>
        public event EventHandler<WorkCenterSchedule> InBreakLunch;

        /// <summary>
        /// The window that raised the warning is over.
        /// </summary>
        public event EventHandler<WorkCenterSchedule> ExitBreakLunch;

        #endregion

        #region Properties

        /// <summary>
        /// The windows of the work center's break group, ordered by start time.
        /// </summary>
        public ObservableCollection<WorkCenterSchedule> Schedules { get; } = new ObservableCollection<WorkCenterSchedule>();

        public BLEvent BLEvent { get; private set; } = BLEvent.Nothing;

        /// <summary>
        /// The last window found around the current time; it is kept after the window ends, for
        /// the exit event.
        /// </summary>
        public WorkCenterSchedule FoundSchedule { get; private set; }

        private BackgroundTimer Timer { get; }

        #endregion

        /// <summary>
        /// Ticks come every 15000 ms, so a window's start and end are noticed up to about 15
        /// seconds late. The check runs on the main thread because listeners change the screen.
        /// </summary>
        public BreakLunchTimer()
        {
            Timer = new BackgroundTimer("BreakLunchTimer", 15000, elapsed => Device.BeginInvokeOnMainThread(CheckSchedules));
        }

        public void Start()
        {
            if (!Timer.IsRunning)
            {
                Timer.Start();
            }
        }

        public void Stop()
        {
            Timer.Stop();
        }

        /// <summary>
        /// Work goes on through the current window: a break not yet begun is not raised, and the
        /// window's end still raises ExitBreakLunch.
        /// </summary>
        public void Continue()
        {
            if (BLEvent != BLEvent.Nothing)
            {
                BLEvent = BLEvent.Continue;
            }
        }

        /// <summary>
        /// Fetches the work center's schedules into App.Schedules and keeps those of its break
        /// group. A failed fetch is shown, and the schedules already held are filtered instead.
        /// </summary>
        public async Task LoadSchedules()
        {
            var workCenter = App.DeviceInfoData.WorkCenter;

            try
            {
                var schedules = await ApiClient.Dispatch(new GetWorkScheduleByWorkcenter { workCenterId = workCenter.Id });
                if (schedules.Content != null)
                {
                    App.Schedules = schedules.Content;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
            }

            // Order matters to the first-match scan in CheckSchedules.
            workCenter.WorkCenterSchedule = (App.Schedules ?? new List<WorkCenterSchedule>())
                .Where(x => x.breakGroup == workCenter.BreakGroup)
                .OrderBy(x => x.startTime)
                .ToList();

            Schedules.Clear();
            foreach (var schedule in workCenter.WorkCenterSchedule)
            {
                Schedules.Add(schedule);
            }
        }

        /// <summary>
        /// The first window that holds the current server time (StartTimeWarning to EndTime, both
        /// ends included) wins and is coloured in the list: orange in its warning, red in the
        /// break. The warning is raised once per window, and the break only after it.
        /// </summary>
        private void CheckSchedules()
        {
            var now = App.TORRONIXServerTime.CurrentDateTime.TimeOfDay;
            var foundSchedule = Schedules.FirstOrDefault(x => x.StartTimeWarning <= now && x.EndTime >= now);

            if (foundSchedule != null)
            {
                FoundSchedule = foundSchedule;

                if (BLEvent == BLEvent.Nothing && foundSchedule.StartTime >= now)
                {
                    BLEvent = BLEvent.Warning;
                    InWarning?.Invoke(this, foundSchedule);
                }
                else if (BLEvent == BLEvent.Warning && foundSchedule.StartTime <= now)
                {
                    BLEvent = BLEvent.BLPeriod;
                    InBreakLunch?.Invoke(this, foundSchedule);
                }
            }
            else if (BLEvent != BLEvent.Nothing)
            {
                // Reset before raising, so a listener that awaits does not see the window again.
                BLEvent = BLEvent.Nothing;
                ExitBreakLunch?.Invoke(this, FoundSchedule);
            }

            foreach (var schedule in Schedules)
            {
                schedule.ScheduleColor = schedule != foundSchedule ? "Transparent" : (BLEvent == BLEvent.BLPeriod ? "Red" : "Orange");
            }
        }
    }
}
