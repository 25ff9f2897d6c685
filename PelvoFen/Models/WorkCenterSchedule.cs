using System;

namespace PelvoFen.Models
{
    /// <summary>
    /// A break or lunch window of a break group. The server sends the times twice: as text
    /// (startTime, endTime) and as time spans (StartTime, EndTime, StartTimeWarning).
    /// </summary>
    public class WorkCenterSchedule : BaseModel
    {
        private string scheduleColor = "Transparent";

        public int id { get; set; }
        public string name { get; set; }
        public string breakGroup { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public TimeSpan StartTimeWarning { get; set; }
        public string Message { get; set; }
        public bool ContinueAfterBreak { get; set; }

        /// <summary>
        /// Shown one hour earlier than stored, as the plant's clock reads it.
        /// </summary>
        public string StartTimeWarningCST => PlantTime(StartTimeWarning);
        public string StartTimeCST => PlantTime(StartTime);
        public string EndTimeCST => PlantTime(EndTime);

        /// <summary>
        /// The row colour of the schedule in the break list, set while it is the current window.
        /// </summary>
        public string ScheduleColor
        {
            get => scheduleColor;
            set
            {
                scheduleColor = value;
                OnPropertyChanged(nameof(ScheduleColor));
            }
        }

        private static string PlantTime(TimeSpan time)
        {
            return DateTime.Today.Add(time).AddHours(-1).ToString("hh:mm tt");
        }
    }
}
