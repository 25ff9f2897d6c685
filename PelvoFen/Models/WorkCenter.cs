using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// A work center of the plant with its supervisor group, break group and today's schedules.
    /// </summary>
    public class WorkCenter : BaseModel
    {
        private string backgroundColor;

        public int Id { get; set; }
        public string Workcenter { get; set; }
        public string Grouping { get; set; }
        public string SupervisorGroup { get; set; }
        public string BreakGroup { get; set; }
        public List<WorkCenterSchedule> WorkCenterSchedule { get; set; } = new List<WorkCenterSchedule>();

        /// <summary>
        /// The colour of the work center's tile in pickers.
        /// </summary>
        public string BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
    }
}
