using System;
using PelvoFen.API.Requests;

namespace PelvoFen.Models
{
    /// <summary>
    /// A time-study record that runs past its employee's clock-out: the fields its review update
    /// sends, plus the end and clock-out times as the plant's clock reads them.
    /// </summary>
    public class TransactionPastClockOut : UpdateTransactionPastClockOutRequest
    {
        public DateTime endTimeCST { get; set; }
        public DateTime clockoutCST { get; set; }
    }
}
