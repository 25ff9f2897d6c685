using System;
using System.Collections.Generic;
using PelvoFen.API.Requests;

namespace PelvoFen.Models
{
    /// <summary>
    /// Clock transactions, e.g. the automatic clock-outs of employees who did not clock out.
    /// </summary>
    public class TimeClockTransactions
    {
        public List<AttendanceEmployee> Data { get; set; } = new List<AttendanceEmployee>();

        /// <summary>
        /// One clock transaction: the fields the update sends, plus its local time.
        /// </summary>
        public class AttendanceEmployee : UpdateClockInOutTransactionRequest
        {
            public DateTime localTransactionDateTime { get; set; }
        }
    }
}
