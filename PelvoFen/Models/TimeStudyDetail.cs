using System;

namespace PelvoFen.Models
{
    /// <summary>
    /// One stretch of time an employee worked on a study; EndTime moves while the timer runs.
    /// </summary>
    public class TimeStudyDetail
    {
        public int Id { get; set; }
        public int TimeStudyId { get; set; }
        public int EmployeeId { get; set; }
        public int WorkcenterId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int? CategoryId { get; set; }
        public int? WSWoodCutStatusId { get; set; }
        public int? WSAssmStatusId { get; set; }
        public int? WSPackStatusId { get; set; }
        public int? WSCardCustStatusId { get; set; }
    }
}
