using System;

namespace PelvoFen.Models
{
    /// <summary>
    /// One stretch of an employee's day, on a job (a time study) or off it.
    /// </summary>
    public class WorkChartRecord
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string SupervisorGroup { get; set; }
        public bool IsOnJob { get; set; }
        public int TotalSeconds { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
