using PelvoFen.Api.Requests;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// The studies open in one editor, each in its own TimeStudyEditControlII, and the break and
    /// lunch handling they share: at a break the running timers are paused and the crew is timed
    /// on the break or lunch study, and after it they resume when the schedule says so.
    /// </summary>
    public class TimeStudiesRunning
    {
        #region Events

        public event EventHandler<WorkCenterSchedule> InWarning;
        public event EventHandler<WorkCenterSchedule> InBreakLunch;
        public event EventHandler<WorkCenterSchedule> ExitBreakLunch;

        /// <summary>
        /// Raised when the last study is closed.
        /// </summary>
        public event EventHandler TimeStudiesEmpty;

        /// <summary>
        /// Raised when a study is closed and others remain open.
        /// </summary>
        public event EventHandler TimeStudyRemoved;

        #endregion

        #region Properties

        private static readonly TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        private static readonly SettingsHelper SettingsHelper = new SettingsHelper();

        public ObservableCollection<TimeStudyEditControlII> TimeStudies { get; } = new ObservableCollection<TimeStudyEditControlII>();

        public BreakLunchTimer BreakLunchTimer { get; }

        /// <summary>
        /// Ties this editor's entries in the study log together.
        /// </summary>
        private string GuidString { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// True from a warning or break that found timers running until the window ends.
        /// </summary>
        private bool BreakLunchHandled;

        /// <summary>
        /// The employees whose timers the current break stopped.
        /// </summary>
        private List<TimeStudyEmployee> PausedEmployees = new List<TimeStudyEmployee>();

        /// <summary>
        /// The break or lunch study (App.BreakTS / App.LunchTS) the crew is timed on.
        /// </summary>
        private TimeStudyEditControl BreakLunchTimeStudy;

        #endregion

        /// <summary>
        /// The break and lunch timer starts at once; its schedules load without being awaited.
        /// </summary>
        public TimeStudiesRunning()
        {
            BreakLunchTimer = new BreakLunchTimer();
            BreakLunchTimer.InWarning += BreakLunchWarning;
            BreakLunchTimer.InBreakLunch += BreakLunchStarted;
            BreakLunchTimer.ExitBreakLunch += BreakLunchEnded;
            BreakLunchTimer.Start();
            _ = BreakLunchTimer.LoadSchedules();
        }

        #region Add Time Studies

        /// <summary>
        /// Opens a study by id; returns null when it cannot be fetched.
        /// </summary>
        public async Task<TimeStudyEditControlII> AddTimeStudy(int timeStudyId, bool loadPreviousTimes, int categoryId)
        {
            EditTimestudyRequest timeStudy = await TimeStudyHelper.GetTimeStudyById(timeStudyId);
            return await AddTimeStudy(timeStudy, loadPreviousTimes, categoryId);
        }

        /// <summary>
        /// Opens a study handed back by a form. It is fetched again by id for its records and
        /// media; if that fails the one given is used.
        /// </summary>
        public async Task<TimeStudyEditControlII> AddTimeStudy(EditTimestudyRequest timeStudy)
        {
            if (timeStudy == null)
            {
                return null;
            }

            EditTimestudyRequest stored = await TimeStudyHelper.GetTimeStudyById(timeStudy.Id);
            return await AddTimeStudy(stored ?? timeStudy, true, 0);
        }

        /// <summary>
        /// A study already open is returned instead of a second copy. Studies are matched by id or
        /// A-card; indirect ones share a study and are told apart by their PO, which holds the
        /// option's description.
        /// </summary>
        private async Task<TimeStudyEditControlII> AddTimeStudy(EditTimestudyRequest timeStudy, bool loadPreviousTimes, int categoryId)
        {
            if (timeStudy == null)
            {
                return null;
            }

            TimeStudyEditControlII existing;
            if (timeStudy.AcardNumber == "INDIRECT")
            {
                existing = TimeStudies.FirstOrDefault(x => x.TimeStudy.TimeStudy.AcardNumber == timeStudy.AcardNumber && x.TimeStudy.TimeStudy.PONum == timeStudy.PONum && x.TimeStudy.TimeStudy.IntlPart == timeStudy.IntlPart);
            }
            else
            {
                existing = TimeStudies.FirstOrDefault(x => x.TimeStudy.TimeStudy.Id == timeStudy.Id || (timeStudy.ACardHeaderId != 0 && x.TimeStudy.TimeStudy.ACardHeaderId == timeStudy.ACardHeaderId));
                if (existing != null)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "This Time Study already exists", "Ok");
                }
            }

            if (existing != null)
            {
                return existing;
            }

            await LoadAutoSaveInterval();

            TimeStudyActive timeStudyActive = new TimeStudyActive(timeStudy, categoryId);
            await timeStudyActive.LoadTimeStudy(loadPreviousTimes);

            TimeStudyEditControlII control = new TimeStudyEditControlII();
            control.TimeStudy = timeStudyActive;
            control.BreakLunchTimer = BreakLunchTimer;
            control.TimeStudyCompleted += TimeStudyClosed;
            control.TimeStudyCancelled += TimeStudyClosed;
            TimeStudies.Add(control);

            await TimeStudyHelper.AddTimeStudyLog(timeStudy.Id, GuidString, App.TORRONIXServerTime.CurrentDateTime);
            return control;
        }

        /// <summary>
        /// Moves an employee to the indirect activity of the option: the employee's timer on its
        /// study stops and a timer on the indirect study starts. An open indirect study for the
        /// option is reused; otherwise today's indirect study is opened when exactly one exists.
        /// When none can be had, nothing changes and the employee's own study is returned.
        /// </summary>
        public async Task<TimeStudyEditControlII> AddEmployeeToIndirectTimeStudy(int indirectOptionId, TimeStudyEmployee employee)
        {
            TimeStudyEditControlII source = TimeStudies.FirstOrDefault(x => x.TimeStudy.TimeStudyEmployees.Contains(employee));

            List<IndirectOption> options = await TimeStudyHelper.GetIndirectOptions();
            IndirectOption option = options?.FirstOrDefault(x => x.Id == indirectOptionId);
            if (option == null)
            {
                return source;
            }

            TimeStudyEditControlII control = TimeStudies.FirstOrDefault(x => x.TimeStudy.TimeStudy.AcardNumber == "INDIRECT" && x.TimeStudy.TimeStudy.PONum == option.Description);
            if (control == null)
            {
                List<EditTimestudyRequest> indirects = await TimeStudyHelper.GetTimeStudyPartDate("INDIRECT", App.TORRONIXServerTime.CurrentDateTime);
                if (indirects == null || indirects.Count != 1)
                {
                    return source;
                }

                // The PO carries the option's description, which is how the study is found again.
                indirects[0].PONum = option.Description;
                control = await AddTimeStudy(indirects[0], false, indirectOptionId);
            }

            // The time is not booked twice: the employee's own timer stops before the new one
            // starts.
            await employee.StopTimer();
            TimeStudyEmployee indirectEmployee = await control.TimeStudy.AddTimeStudyEmployee(employee.Employee, new List<TimeStudyDetail>());
            await indirectEmployee.StartTimer();

            return control;
        }

        /// <summary>
        /// The autosave interval is read again for each study added, as the old editor did on
        /// appearing; a missing or bad setting leaves the last value.
        /// </summary>
        private async Task LoadAutoSaveInterval()
        {
            AppSetting setting = await SettingsHelper.GetAppSetting("TimeStudyTimePointSaveInterval");
            if (setting != null && int.TryParse(setting.Value, out int seconds))
            {
                App.AutoSaveInterval = seconds;
            }
        }

        /// <summary>
        /// A completed or cancelled study stops its timers, releases them and leaves the list.
        /// </summary>
        private async void TimeStudyClosed(object sender, EventArgs e)
        {
            TimeStudyEditControlII control = (TimeStudyEditControlII)sender;

            await control.TimeStudy.StopAllEmployees();
            control.TimeStudy.Dispose();
            TimeStudies.Remove(control);

            if (TimeStudies.Count == 0)
            {
                BreakLunchTimer.Stop();
                TimeStudiesEmpty?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                TimeStudyRemoved?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Break Lunch

        private bool IsAnyRunning()
        {
            return TimeStudies.Any(x => x.TimeStudy.IsAtLeastOneRunning());
        }

        /// <summary>
        /// An editor where nothing runs is not warned.
        /// </summary>
        private void BreakLunchWarning(object sender, WorkCenterSchedule schedule)
        {
            if (IsAnyRunning())
            {
                BreakLunchHandled = true;
                InWarning?.Invoke(this, schedule);
            }
        }

        /// <summary>
        /// Every employee of every open study is timed on the break or lunch study, then the
        /// running timers are stopped and remembered.
        /// </summary>
        private async void BreakLunchStarted(object sender, WorkCenterSchedule schedule)
        {
            if (!BreakLunchHandled && !IsAnyRunning())
            {
                return;
            }

            BreakLunchHandled = true;
            StartBreakLunchTimeStudy(schedule);

            PausedEmployees = TimeStudies.SelectMany(x => x.TimeStudy.TimeStudyEmployees).Where(x => x.IsRunning).ToList();
            foreach (var control in TimeStudies.ToList())
            {
                if (control.TimeStudy.IsAtLeastOneRunning())
                {
                    await control.TimeStudy.StopAllEmployees();
                }
            }

            InBreakLunch?.Invoke(this, schedule);
        }

        /// <summary>
        /// The paused timers start again only if the schedule allows it, and only for studies
        /// still open; the break study stops and its time records are saved.
        /// </summary>
        private async void BreakLunchEnded(object sender, WorkCenterSchedule schedule)
        {
            if (!BreakLunchHandled)
            {
                return;
            }

            BreakLunchHandled = false;
            ExitBreakLunch?.Invoke(this, schedule);

            if (schedule != null && schedule.ContinueAfterBreak)
            {
                foreach (var employee in PausedEmployees)
                {
                    if (TimeStudies.Any(x => x.TimeStudy.TimeStudyEmployees.Contains(employee)))
                    {
                        await employee.StartTimer();
                    }
                }
            }

            PausedEmployees = new List<TimeStudyEmployee>();

            if (BreakLunchTimeStudy != null)
            {
                BreakLunchTimeStudy.StopTimeStudies();
                await BreakLunchTimeStudy.TimeStudyEmployees.UpdateEmployeeTimeRecords();
                BreakLunchTimeStudy = null;
            }
        }

        /// <summary>
        /// A window whose name holds "lunch" (any case) uses the lunch study, any other the break
        /// study. Nothing is timed when that study was not loaded at login.
        /// </summary>
        private void StartBreakLunchTimeStudy(WorkCenterSchedule schedule)
        {
            bool isLunch = (schedule.name ?? "").IndexOf("lunch", StringComparison.OrdinalIgnoreCase) >= 0;
            TimeStudyEditControl breakLunchTimeStudy = isLunch ? App.LunchTS : App.BreakTS;

            if (breakLunchTimeStudy?.TimeStudyEmployees == null)
            {
                return;
            }

            var employees = new ObservableCollection<Employee>(TimeStudies.SelectMany(x => x.TimeStudy.TimeStudyEmployees).Select(x => x.Employee));
            breakLunchTimeStudy.TimeStudyEmployees.AddTimeStudyEmployees(employees);
            breakLunchTimeStudy.StartTimeStudies();
            BreakLunchTimeStudy = breakLunchTimeStudy;
        }

        #endregion
    }
}
