/*
 * Plain data for one time study update: line, date, worker count, seconds worked, quantity,
 * packages and notes. It derives from nothing and has no dispatch logic.
 */
using PelvoFen.Api.Responses;
using System;

namespace PelvoFen.Api.Requests
{
    public class UpdateTimeStudyRequest
    {
        public int Id { get; set; }
        public int LineID { get; set; }
        public DateTime Date { get; set; }
        public int NumberOfWorkers { get; set; }
        public int SecondsOfWork { get; set; }
        public decimal Quantity { get; set; }

        public decimal Packages { get; set; }

        public string Notes { get; set; }
    }
}
