/*
 * Holds one supervisor schedule row: the number of supervisors, TSStart and TSEnd as TimeSpan
 * values alongside full StartTime and EndTime dates, the work center as both an object and a name,
 * and who created and last changed it, and when.
 */
using PelvoFen.Models;
using System;

namespace PelvoFen.Api.Responses
{
    public class GetSupervisorResponse
    {
        public int Id { get; set; }
        public int NumberOfSupervisors { get; set; }
        public TimeSpan TSStart { get; set; }
        public TimeSpan TSEnd { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string CreatedBy { get; set; }
        public WorkCenter Workcenter { get; set; }
        public string WorkcenterName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public string ModifiedBy { get; set; }
    }
}
