using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// An employee with the work centers their time was spent on.
    /// </summary>
    public class EmployeeTimeStats
    {
        public string Username { get; set; }
        public List<WorkCenter> wc { get; set; } = new List<WorkCenter>();
    }
}
