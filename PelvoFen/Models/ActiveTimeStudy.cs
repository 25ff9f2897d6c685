/*
 * Describes one time study record: card, part, order, package and quantity figures for a date,
 * plus the employees on it.
 */
using System;
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class ActiveTimeStudy
    {
        public int id { get; set; }
        public string acardNumber { get; set; }
        public string intlPart { get; set; }
        public string poNum { get; set; }
        public int packages { get; set; }
        public int quantity { get; set; }
        public DateTime date { get; set; }
        public List<Employee> employees { get; set; }

        /// <summary>
        /// Each employee entry has its own start and end times, so entries in one study need not
        /// share a time span.
        /// </summary>
        public class Employee
        {
            public int employeeId { get; set; }
            public string employee { get; set; }
            public DateTime startTime { get; set; }
            public DateTime endTime { get; set; }
        }
    }
}
