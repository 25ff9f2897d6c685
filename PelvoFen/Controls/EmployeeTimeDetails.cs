/*
 * Tracks one employee's time-study detail records and caches their summed duration. The
 * constructor and each stop recompute that cached total from every record. Starting appends a
 * record whose end equals its start, so it adds nothing until stopped. Callers add the live
 * elapsed time through CurrentTotalTime.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;

namespace PelvoFen.Controls
{
    public class EmployeeTimeDetails
    {
        public List<TimeStudyDetail> TimeStudyDetails { get; set; } = new List<TimeStudyDetail>();
        /// <summary>
        /// Throws on an empty list; it is the most recently appended record.
        /// </summary>
        public TimeStudyDetail LastDetailRecord { get { return TimeStudyDetails[TimeStudyDetails.Count - 1]; } }
        TimeSpan TotalPreviousTime = new TimeSpan(0);
        public EmployeeTimeDetails(List<TimeStudyDetail> timeStudyDetails)
        {
            TimeStudyDetails = timeStudyDetails;
            ComputePreviousTotalTime();
        }

        public void StartTimeDetail(int employeeId, DateTime dateTime, int timeStudyId, int workCenterId, int? categoryId)
        {
            // A category id of 0 is stored as no category.
            categoryId = categoryId == 0 ? null : categoryId;
            var newDetail = new TimeStudyDetail() { EmployeeId = employeeId, TimeStudyId = timeStudyId, StartTime = dateTime, EndTime = dateTime, CategoryId = categoryId, WorkcenterId = workCenterId };
            // The status is picked from the device's work center, not the workCenterId argument;
            // only that station's status becomes Assigned.
            if (App.DeviceInfoData.WorkCenter.Grouping == "Woodshop")
            {
                switch (App.DeviceInfoData.WorkCenter.Id)
                {
                    case (int)WoodshopWorkCenters.WoodCutting:
                        newDetail.WSWoodCutStatusId = (int)WSStatus.Assigned;
                        break;

                    case (int)WoodshopWorkCenters.Assembly:
                        newDetail.WSAssmStatusId = (int)WSStatus.Assigned;
                        break;

                    case (int)WoodshopWorkCenters.Packaging:
                        newDetail.WSPackStatusId = (int)WSStatus.Assigned;
                        break;

                    case (int)WoodshopWorkCenters.CardCustomization:
                        newDetail.WSCardCustStatusId = (int)WSStatus.Assigned;
                        break;
                }
            }
            TimeStudyDetails.Add(newDetail);
        }

        public void StopTimeDetail(DateTime endTime)
        {
            // Only the last record is closed, so a stop without a new start overwrites the
            // previous end time.
            LastDetailRecord.EndTime = endTime;
            ComputePreviousTotalTime();
        }

        private void ComputePreviousTotalTime()
        {
            TotalPreviousTime = new TimeSpan(0);
            foreach (var detail in TimeStudyDetails)
            {
                // Records with no end are skipped.
                if (detail.EndTime != null)
                {
                    TimeSpan elapsed = (TimeSpan)(detail.EndTime - detail.StartTime);
                    TotalPreviousTime += elapsed;
                }
            }
        }

        /// <summary>
        /// Example: 1h 20m cached plus 5m elapsed returns 1h 25m.
        /// </summary>
        public TimeSpan CurrentTotalTime(TimeSpan elapsedTime)
        {
            return TotalPreviousTime + elapsedTime;
        }
    }
}
