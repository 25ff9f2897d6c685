using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.Models.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// One study open in the editor: its header, container, media and crew, the autosave of the
    /// crew's time records and the save or completion of the study.
    /// </summary>
    public class TimeStudyActive : BaseModel, IDisposable
    {
        #region Events

        /// <summary>
        /// Raised when no employee's timer runs any more, so some time has been recorded.
        /// </summary>
        public event EventHandler TimeStudyStopped;

        public event EventHandler<TimeStudyEmployee> EmployeeRemoved;

        #endregion

        #region Helpers

        private static readonly TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();
        private static readonly DeviceInfoHelper DeviceInfoHelper = new DeviceInfoHelper();
        private static readonly ContainersHelper ContainersHelper = new ContainersHelper();
        private static readonly SettingsHelper SettingsHelper = new SettingsHelper();
        private static readonly AppHelper AppHelper = new AppHelper();
        private static readonly AWSHelper AWSHelper = new AWSHelper();

        #endregion

        #region Properties

        private EditTimestudyRequest timeStudy;
        public EditTimestudyRequest TimeStudy
        {
            get { return timeStudy; }
            set
            {
                timeStudy = value;
                OnPropertyChanged();
            }
        }

        private Container container;
        public Container Container
        {
            get { return container; }
            set
            {
                container = value;
                OnPropertyChanged();
            }
        }

        private ScoreboardCalcs scoreboardCalcs;
        /// <summary>
        /// The part's scoreboard as it stood when the study was opened; null until loaded.
        /// </summary>
        public ScoreboardCalcs ScoreboardCalcs
        {
            get { return scoreboardCalcs; }
            private set
            {
                scoreboardCalcs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The indirect option the study times, or 0 for an A-card study.
        /// </summary>
        public int CategoryId { get; }

        public bool IsWoodShop
        {
            get { return App.IsWoodShop; }
        }

        public ObservableCollection<TimeStudyEmployee> TimeStudyEmployees { get; } = new ObservableCollection<TimeStudyEmployee>();

        public ObservableCollection<TimeStudyMedia> TimeStudyMedia { get; }

        /// <summary>
        /// Employees taken off the study in this session; their time is still saved with it.
        /// </summary>
        private List<TimeStudyEmployee> RemovedEmployees { get; } = new List<TimeStudyEmployee>();

        /// <summary>
        /// The detail records the study was opened with, where an added employee's earlier times
        /// are found.
        /// </summary>
        private List<TimeStudyDetail> LoadedDetails { get; }

        private BackgroundTimer AutoSaveTimer;

        /// <summary>
        /// One detail save at a time, so a new record is never sent twice and added twice.
        /// </summary>
        private readonly SemaphoreSlim DetailSaveLock = new SemaphoreSlim(1, 1);

        private bool StoppingAll;

        #endregion

        /// <summary>
        /// A negative quantity becomes 1, and an indirect card, which has no real package count,
        /// counts one package. LoadTimeStudy fills in the crew, container and scoreboard.
        /// </summary>
        public TimeStudyActive(EditTimestudyRequest timeStudy, int categoryId)
        {
            timeStudy.Details = timeStudy.Details ?? new List<TimeStudyDetail>();
            timeStudy.Media = timeStudy.Media ?? new List<TimeStudyMedia>();

            if (timeStudy.Quantity < 0)
            {
                timeStudy.Quantity = 1;
            }

            if (timeStudy.AcardNumber == "INDIRECT")
            {
                timeStudy.Packages = 1;
            }

            TimeStudy = timeStudy;
            CategoryId = categoryId;
            LoadedDetails = timeStudy.Details.ToList();

            foreach (var media in timeStudy.Media)
            {
                SetThumbnail(media);
            }

            TimeStudyMedia = new ObservableCollection<TimeStudyMedia>(timeStudy.Media);
        }

        #region Load

        /// <summary>
        /// With loadPreviousTimes the crew comes from the study's detail records, or, for a study
        /// with none, from the crew of the last saved study (only clocked-in workers when
        /// NotRestoreNoClockInOnACard is set). An indirect study's records belong to many workers,
        /// so none are taken from them.
        /// </summary>
        public async Task LoadTimeStudy(bool loadPreviousTimes)
        {
            if (loadPreviousTimes)
            {
                if (TimeStudy.Details.Count > 0)
                {
                    if (TimeStudy.AcardNumber != "INDIRECT")
                    {
                        foreach (var employeeId in TimeStudy.Details.Select(x => x.EmployeeId).Distinct().ToList())
                        {
                            // Ids not found in App.Users are dropped with no message.
                            Employee employee = App.Users?.FirstOrDefault(x => x.id == employeeId);
                            if (employee != null)
                            {
                                await AddTimeStudyEmployee(employee, LoadedDetails.Where(x => x.EmployeeId == employeeId).ToList());
                            }
                        }
                    }
                }
                else
                {
                    foreach (var employee in App.DeviceInfoData.TimeStudyEmployees.ToList())
                    {
                        if (!App.NotRestoreNoClockInOnACard || employee.ClockedIn)
                        {
                            await AddTimeStudyEmployee(employee, new List<TimeStudyDetail>());
                        }
                    }
                }
            }

            if (TimeStudy.ContainerId > 0)
            {
                Container = await ContainersHelper.GetContainer(TimeStudy.ContainerId.Value);
            }

            var scoreboard = new ScoreboardCalcs();
            if (await scoreboard.CalculateScoreboard(TimeStudy))
            {
                ScoreboardCalcs = scoreboard;
            }
        }

        #endregion

        #region Employees

        /// <summary>
        /// An employee already on the study is returned as is. One removed in this session comes
        /// back with the records it had; otherwise, when no records are passed, the employee's
        /// records from the study as opened are used.
        /// </summary>
        public Task<TimeStudyEmployee> AddTimeStudyEmployee(Employee employee, List<TimeStudyDetail> timeStudyDetails)
        {
            TimeStudyEmployee timeStudyEmployee = TimeStudyEmployees.FirstOrDefault(x => x.Employee.id == employee.id);
            if (timeStudyEmployee != null)
            {
                return Task.FromResult(timeStudyEmployee);
            }

            TimeStudyEmployee removed = RemovedEmployees.FirstOrDefault(x => x.Employee.id == employee.id);
            if (removed != null)
            {
                RemovedEmployees.Remove(removed);
                timeStudyDetails = removed.EmployeeTimeDetails.TimeStudyDetails;
            }
            else if (timeStudyDetails == null || timeStudyDetails.Count == 0)
            {
                timeStudyDetails = LoadedDetails.Where(x => x.EmployeeId == employee.id).ToList();
            }

            timeStudyEmployee = new TimeStudyEmployee(employee, TimeStudy.Id, timeStudyDetails, CategoryId);
            timeStudyEmployee.TimerStarted += EmployeeTimerStarted;
            timeStudyEmployee.TimerStopped += EmployeeTimerStopped;
            TimeStudyEmployees.Add(timeStudyEmployee);

            return Task.FromResult(timeStudyEmployee);
        }

        /// <summary>
        /// The employee's timer is stopped first, so the closing time is recorded; the records
        /// stay with the study and are saved with it.
        /// </summary>
        public async Task RemoveEmployee(TimeStudyEmployee employee)
        {
            await employee.StopTimer();
            TimeStudyEmployees.Remove(employee);
            RemovedEmployees.Add(employee);
            employee.Dispose();
            EmployeeRemoved?.Invoke(this, employee);
        }

        public async Task StartAllEmployees()
        {
            foreach (var employee in TimeStudyEmployees.ToList())
            {
                await employee.StartTimer();
            }
        }

        /// <summary>
        /// The records are saved once after all timers stop, rather than once per employee.
        /// TimeStudyStopped is raised even when nothing was running.
        /// </summary>
        public async Task StopAllEmployees()
        {
            bool anyStopped = IsAtLeastOneRunning();

            StoppingAll = true;
            foreach (var employee in TimeStudyEmployees.ToList())
            {
                await employee.StopTimer();
            }
            StoppingAll = false;

            StopAutoSave();
            if (anyStopped)
            {
                await SaveTimeStudyDetailRecords();
            }

            TimeStudyStopped?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAtLeastOneRunning()
        {
            return TimeStudyEmployees.Any(x => x.IsRunning);
        }

        private void EmployeeTimerStarted(object sender, string name)
        {
            StartAutoSave();
        }

        /// <summary>
        /// A single stop saves the closed record at once, so it has its id before the employee
        /// starts a new one.
        /// </summary>
        private async void EmployeeTimerStopped(object sender, List<TimeStudyDetail> details)
        {
            if (StoppingAll)
            {
                return;
            }

            await SaveTimeStudyDetailRecords();

            if (!IsAtLeastOneRunning())
            {
                StopAutoSave();
                TimeStudyStopped?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Autosave

        /// <summary>
        /// App.AutoSaveInterval is in seconds (setting "TimeStudyTimePointSaveInterval"); one
        /// minute is used while it is not loaded.
        /// </summary>
        private void StartAutoSave()
        {
            if (AutoSaveTimer == null)
            {
                int seconds = App.AutoSaveInterval > 0 ? App.AutoSaveInterval : 60;
                AutoSaveTimer = new BackgroundTimer($"SaveTimePoint-{TimeStudy.Id}", seconds * 1000, AutoSaveTick);
            }

            if (!AutoSaveTimer.IsRunning)
            {
                AutoSaveTimer.Start();
            }
        }

        private void StopAutoSave()
        {
            AutoSaveTimer?.Stop();
        }

        private async void AutoSaveTick(TimeSpan elapsed)
        {
            await SaveTimeStudyDetailRecords();
        }

        /// <summary>
        /// Sends the last record of every employee, removed ones included, and copies the ids the
        /// server gives back onto the records sent, matched by employee, so the next save updates
        /// them instead of adding them again. A failed save leaves the records as they are.
        /// </summary>
        public async Task SaveTimeStudyDetailRecords()
        {
            await DetailSaveLock.WaitAsync();
            try
            {
                List<TimeStudyDetail> records = TimeStudyEmployees.Concat(RemovedEmployees)
                    .Where(x => x.EmployeeTimeDetails.TimeStudyDetails.Count > 0)
                    .Select(x => x.EmployeeTimeDetails.LastDetailRecord)
                    .ToList();

                if (records.Count == 0)
                {
                    return;
                }

                List<TimeStudyDetail> saved = await TimeStudyHelper.UpdateDetailRecords(records);
                if (saved == null)
                {
                    return;
                }

                foreach (TimeStudyDetail detail in saved)
                {
                    TimeStudyDetail record = records.FirstOrDefault(x => x.EmployeeId == detail.EmployeeId);
                    if (record != null)
                    {
                        record.Id = detail.Id;
                    }
                }
            }
            finally
            {
                DetailSaveLock.Release();
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the study with all its employees' records (Save sends flag 1, Complete flag 2).
        /// The crew is kept on the device first, so the next new study starts with it. A reply
        /// without "Success" is shown as the error and returns false.
        /// </summary>
        public async Task<bool> SaveTimeStudy(TimeStudySave mode, bool displaySuccessMessage, bool stopTimers)
        {
            if (stopTimers)
            {
                await StopAllEmployees();
            }

            App.DeviceInfoData.TimeStudyEmployees = new ObservableCollection<Employee>(TimeStudyEmployees.Select(x => x.Employee));
            await DeviceInfoHelper.UpdateDeviceInfo(App.DeviceInfoData);

            // The open records get their ids first, so the study save below updates them and a
            // later autosave does not add them a second time.
            await SaveTimeStudyDetailRecords();
            TimeStudy.Details = TimeStudyEmployees.Concat(RemovedEmployees)
                .SelectMany(x => x.EmployeeTimeDetails.TimeStudyDetails)
                .ToList();

            string result = await TimeStudyHelper.UpdateTimestudy(TimeStudy, (int)mode);

            if (result == null || !result.Contains("Success"))
            {
                await Application.Current.MainPage.DisplayAlert("Error - SaveTimeStudy", result, "Ok");
                return false;
            }

            if (displaySuccessMessage)
            {
                LocalizedDisplayAlert alert = new LocalizedDisplayAlert("TimeStudyDetailSuccess", "TimeStudyDetailTimeStudySavedSuccess", "TimeStudyDetailOk");
                await alert.DisplayAlert();
            }

            return true;
        }

        #endregion

        #region Media

        /// <summary>
        /// Uploads a captured photo or video to the "TimeAppACards" bucket under a key built from
        /// the work center and server time (spaces removed, "/" made "-"), records it on the
        /// A-card and adds it to the study's media. Returns the media URL (setting
        /// ACardMediaBaseURL followed by the key), or "" after showing the error.
        /// </summary>
        public async Task<string> UploadMedia(FileResult file, int timeStudyId, MediaType type)
        {
            try
            {
                var apps = await AppHelper.GetApps();
                var apiApp = apps?.FirstOrDefault(x => x.app?.appName == "TimeAppACards");
                var baseUrl = await SettingsHelper.GetAppSetting("ACardMediaBaseURL");

                string extension = type == MediaType.Video ? "mp4" : "jpeg";
                string s3FileName = $"TORRONIXAcard.{App.DeviceInfoData.WorkCenter.Workcenter}.{App.TORRONIXServerTime.CurrentDateTime}.{extension}".Replace(" ", "").Replace("/", "-");

                bool uploaded = apiApp != null && await AWSHelper.UploadS3Object(apiApp.awsRegionEndpoint, apiApp.awsAccessKey, apiApp.awsSecretKey, apiApp.appBucket, file.FullPath, s3FileName);
                if (!uploaded)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Error Uploading Photo/Video", "Ok");
                    return "";
                }

                string mediaUrl = $"{baseUrl?.Value}{s3FileName}";
                await TimeStudyHelper.MaintainACardStaticFile(timeStudyId, mediaUrl, false);

                var media = new TimeStudyMedia { Url = mediaUrl, FileName = s3FileName, FileExtension = "." + extension };
                SetThumbnail(media);
                TimeStudy.Media.Add(media);
                TimeStudyMedia.Add(media);

                return mediaUrl;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("An Error Occurred - UploadMedia", ex.Message, "Ok");
                return "";
            }
        }

        /// <summary>
        /// The media strip shows a FontAwesome glyph: a film for a video (".mp4"), a picture
        /// otherwise. A thumbnail already set is kept.
        /// </summary>
        private static void SetThumbnail(TimeStudyMedia media)
        {
            if (string.IsNullOrEmpty(media.Thumbnail))
            {
                media.Thumbnail = (media.Url ?? "").Contains(".mp4") ? "\uf03d" : "\uf03e";
            }
        }

        #endregion

        /// <summary>
        /// Releases the employees' and the autosave's timers once the study is closed.
        /// </summary>
        public void Dispose()
        {
            foreach (var employee in TimeStudyEmployees)
            {
                employee.Dispose();
            }

            AutoSaveTimer?.Dispose();
        }
    }
}
