using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// The detail records of a supervisor's studies.
    /// </summary>
    public class TimeStudyDetails
    {
        public List<TimeStudyDetail> Details { get; set; } = new List<TimeStudyDetail>();
    }
}
