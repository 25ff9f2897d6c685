using System;
using System.Collections.Generic;
using System.Linq;
using PelvoFen.Models.Enums;

namespace PelvoFen.Models
{
    /// <summary>
    /// The work chart of a day: each employee's on-job and off-job stretches, by supervisor.
    /// </summary>
    public class WorkChartScreen
    {
        public List<string> Supervisors { get; set; } = new List<string>();
        public List<EmployeeRecord> EmployeeRecords { get; set; } = new List<EmployeeRecord>();
        public Dictionary<string, List<EmployeeRecord>> EmployeeRecordsFiltered { get; set; } = new Dictionary<string, List<EmployeeRecord>>();

        public class EmployeeRecord
        {
            public int EmployeeId { get; set; }
            public string EmployeeName { get; set; }
            public string SupervisorGroup { get; set; }
            public int TotalOffTime { get; set; }
            public int TotalOnTime { get; set; }
            public int TotalACards { get; set; }
            public double TotalOffTimeMinutes => TotalOffTime / 60.0;
            public double TotalOnTimeMinutes => TotalOnTime / 60.0;
            public List<TimeRecord> TimeRecords { get; set; } = new List<TimeRecord>();
        }

        public class TimeRecord
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public WorkChartTimeRecordType RecordType { get; set; }

            /// <summary>
            /// The bar's width on the chart: one unit a minute.
            /// </summary>
            public double ChartMinutes => (EndTime - StartTime).TotalMinutes;
            public string Color => RecordType == WorkChartTimeRecordType.OnJob ? "Green" : "Red";
        }

        /// <summary>
        /// The hour labels above the chart, 6 AM to 11 PM.
        /// </summary>
        public class TimeLine
        {
            public IEnumerable<string> Times { get; set; } = Enumerable.Range(6, 18).Select(h => DateTime.Today.AddHours(h).ToString("h tt"));
        }
    }
}
