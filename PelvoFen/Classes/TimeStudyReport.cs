/*
 * Turns a set of time studies into a time-ordered list of ReportRow entries and fills idle gaps
 * with "Off" rows. BuildReport sorts the studies by startTime and walks them while keeping the
 * latest end time seen so far. It inserts an Off row whenever the next study starts after that
 * time, and each ReportRow derives its Duration from its own times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelvoFen.Models;
using PelvoFen.Models.Enums;

namespace PelvoFen.Classes
{
    public class TimeStudyReport
    {
        public class ReportRow
        {
            public int Id { get; set; }
            public string PartNo { get; set; }
            public string PO { get; set; }
            public string ACard { get; set; }
            public decimal Quantity { get; set; }
            public decimal Packages { get; set; }
            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }
            /// <summary>
            /// Lifted nullable subtraction: this is null when either time is null, and negative
            /// when EndTime is before StartTime.
            /// </summary>
            public TimeSpan? Duration => (EndTime - StartTime);
        }

        public class TimeStudyReporter
        {


            public List<ReportRow> BuildReport(IEnumerable<TimestudiesByEmployee> timeStudies)
            {
                // A study with both times set and start not after end passes through as the same
                // object; any other is rebuilt from its eight listed values. OrderBy puts null
                // start times first.
                var timeStudies2 = timeStudies.Select(s =>
                 {
                     if (s.startTime.HasValue && s.endTime.HasValue && s.startTime <= s.endTime)
                     {
                         return s;
                     }

                     return new TimestudiesByEmployee
                     {
                         id = s.id,
                         intlPart = s.intlPart,
                         poNumber = s.poNumber,
                         receiver = s.receiver,
                         startTime = s.startTime,
                         endTime = s.endTime,
                         quantity = s.quantity,
                         packages = s.packages
                     };
                 })
                    .OrderBy(s => s.startTime).ToList();

                var report = new List<ReportRow>();

                if (timeStudies2.Count == 0)
                {
                    return report;
                }

                // Holds the latest endTime seen so far, not the previous row's end, so a study
                // that lies inside an earlier one creates no gap.
                DateTime? lastEnd = null;

                foreach (var item in timeStudies2)
                {

                    // Example: studies 8:00–9:00, 8:30–9:15 and 9:45–10:00 give lastEnd 9:00, then
                    // 9:15, so one Off row, 9:15–9:45, goes before the third study. A null
                    // startTime never compares greater.
                    if (lastEnd.HasValue && item.startTime > lastEnd)
                    {
                        // The Off row takes Quantity and Packages from the study that follows the
                        // gap.
                        report.Add(new ReportRow
                        {
                            Id = 0,
                            ACard = "Off",
                            PO = "Off",
                            PartNo = "Off",
                            Quantity = item.quantity,
                            Packages = item.packages,
                            StartTime = lastEnd.Value,
                            EndTime = item.startTime
                        });
                    }

                    report.Add(new ReportRow
                    {
                        Id = item.id,
                        ACard = item.receiver,
                        PO = item.poNumber,
                        PartNo = item.intlPart,
                        Quantity = item.quantity,
                        Packages = item.packages,
                        StartTime = item.startTime,
                        EndTime = item.endTime,
                    });

                    // When lastEnd is set, a null endTime leaves it unchanged because the
                    // comparison is false.
                    if (lastEnd == null)
                        lastEnd = item.endTime;
                    else
                        lastEnd = item.endTime > lastEnd ? item.endTime.Value : lastEnd.Value;
}

                return report;
            }
        }
    }
}
