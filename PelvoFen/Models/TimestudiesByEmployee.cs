using System;

namespace PelvoFen.Models
{
    /// <summary>
    /// A study an employee worked on, with their start and end on it.
    /// </summary>
    public class TimestudiesByEmployee
    {
        public int id { get; set; }
        public string intlPart { get; set; }
        public string poNumber { get; set; }
        public string receiver { get; set; }
        public DateTime? startTime { get; set; }
        public DateTime? endTime { get; set; }
        public decimal quantity { get; set; }
        public decimal packages { get; set; }
    }
}
