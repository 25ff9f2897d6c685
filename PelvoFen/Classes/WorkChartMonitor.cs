/*
 * Keeps a work chart model for one day and rebuilds it on a timer. The constructor gives a
 * BackgroundTimer the GetWorkChartRecords method group and 60000, then starts a load for the given
 * date without awaiting it, so WorkChartScreen stays null until that load finishes. Each rebuild
 * fetches records through EmployeeHelper, swaps in a new WorkChartScreen, stamps LastUpdated from
 * the server clock and raises Refresh. The TimeSpan overload reloads the server's current date and
 * catches failures.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelvoFen.Classes
{
    public class WorkChartMonitor
    {

        /// <summary>
        /// Static, so every monitor shares one helper instance.
        /// </summary>
        static EmployeeHelper EmployeeHelper = new EmployeeHelper();

        static SettingsHelper SettingsHelper = new SettingsHelper();

        /// <summary>
        /// Replaced rather than updated on each rebuild; while a rebuild runs, it points at a model
        /// that is still being filled.
        /// </summary>
        public WorkChartScreen WorkChartScreen;

        public List <WorkChartRecord> WorkChartRecords { get;  set; }

        public DateTime LastUpdated { get; private set; }

        public event EventHandler<DateTime> Refresh;
        public bool IsRefreshing { get; private set; }

        int OffJobMinuteLimit;

        BackgroundTimer BackgroundTimer;

        public WorkChartMonitor(DateTime currentDate)
        {
            BackgroundTimer = new BackgroundTimer("WorkChart", 60000, GetWorkChartRecords);
            BackgroundTimer.Start();

            GetWorkChartRecords(currentDate);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so the timer stops at no
        /// fixed time.
        /// </summary>
        ~WorkChartMonitor()
        {
            BackgroundTimer.Stop();
            BackgroundTimer.Dispose();
        }

       public class SupervisorEmployeeTimeStats
        {
            public string Supervisor { get; set; }
            public List<EmployeeTimeStats> EmployeeTimeStats { get; set; }
            public DateTime LastUpdated { get; set; }
        }

        /// <summary>
        /// Fills OffJobMinuteLimit from the app setting; a null value gives 0, and text that is not
        /// an integer throws.
        /// </summary>
        public async Task GetWorkChart(DateTime selectedDate)
        {
            //Reads the off-job minutes limit setting
            var jobMinutesLimit = await SettingsHelper.GetAppSetting("OffJobMinutesLimit");
            //Converts the setting to an integer
            OffJobMinuteLimit = Convert.ToInt32(jobMinutesLimit.Value);

        }

        /// <summary>
        /// Loads the day's records, then rebuilds the whole screen model from scratch. IsRefreshing
        /// stays true until the rebuild finishes.
        /// </summary>
        private async Task GetWorkChartRecords(DateTime date)
        {
            IsRefreshing = true;

            //get work chart records for the date, before the screen model is replaced
            WorkChartRecords = await EmployeeHelper.GetWorkChart(date);

            // The screen is swapped only after the fetch above succeeds, so a failed fetch leaves
            // the previous model in place.
            WorkChartScreen = new WorkChartScreen();
            // Overwritten below by one EmployeeRecord per distinct EmployeeId, EmployeeName and
            // SupervisorGroup. For example, records of 300 on-job, 120 off-job and 60 on-job
            // seconds give TotalOnTime 360, TotalOffTime 120 and TotalACards 3.
            WorkChartScreen.EmployeeRecords = new List<WorkChartScreen.EmployeeRecord>();

            //Create distinct list of supervisors to whom employees belong
            WorkChartScreen.Supervisors = WorkChartRecords.Select(x => x.SupervisorGroup).Distinct().OrderBy(x => x).ToList();

            //Create screen records for selected date
            WorkChartScreen.EmployeeRecords = WorkChartRecords.GroupBy(x=> new {x.EmployeeId, x.EmployeeName, x. SupervisorGroup })
                .Select(g => new WorkChartScreen.EmployeeRecord
                {
                    EmployeeId = g.Key.EmployeeId,
                    EmployeeName = g.Key.EmployeeName,
                    SupervisorGroup = g.Key.SupervisorGroup,
                    TotalOffTime = g.Where(r => !r.IsOnJob).Sum(r => r.TotalSeconds),
                    TotalOnTime = g.Where(r => r.IsOnJob).Sum(r => r.TotalSeconds),
                    TotalACards = g.Count(),
                    TimeRecords = g.Select(timeRecord => new WorkChartScreen.TimeRecord
                    {
                        StartTime = timeRecord.StartTime,
                        EndTime = timeRecord.EndTime,
                        RecordType = timeRecord.IsOnJob
                            ? WorkChartTimeRecordType.OnJob
                            : WorkChartTimeRecordType.OffJob
                    }).ToList()
                })
                .OrderBy(x => x.EmployeeName).ToList();

            //Create filtered dictionary of employee records by supervisor
            WorkChartScreen.EmployeeRecordsFiltered = new Dictionary<string, List<WorkChartScreen.EmployeeRecord>>();

            // Supervisors is already distinct, so Add meets no duplicate key, though a null
            // SupervisorGroup would make Add throw. Each list puts the most off time first.
            foreach (var supervisor in WorkChartScreen.Supervisors)
            {
                WorkChartScreen.EmployeeRecordsFiltered.Add(supervisor, WorkChartScreen.EmployeeRecords.Where(x => x.SupervisorGroup == supervisor).OrderByDescending(x =>x.TotalOffTime).ToList());
            }

            LastUpdated = App.TORRONIXServerTime.CurrentDateTime;
            // Handlers run before IsRefreshing is cleared, so they still see it as true.
            Refresh?.Invoke(this, LastUpdated);
            IsRefreshing = false;
        }

        /// <summary>
        /// The elapsed value is ignored. Because this is async void, an exception not caught here
        /// would be raised on the synchronization context.
        /// </summary>
        private async void GetWorkChartRecords(TimeSpan elapsed)
        {
            try
            {
                await GetWorkChartRecords(App.TORRONIXServerTime.CurrentDateTime.Date);
            }
            catch (Exception ex)
            {
                // The failed rebuild left IsRefreshing true; the exception is only written to
                // debug output.
                IsRefreshing = false;
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

    }
}
