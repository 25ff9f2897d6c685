using System;

namespace PelvoFen.Models
{
    /// <summary>
    /// One ranked study of a part on the scoreboard.
    /// </summary>
    public class Scoreboard
    {
        public int Rank { get; set; }
        public string Worker { get; set; }
        public DateTime Date { get; set; }
        public decimal Packages { get; set; }
        public float SecondsPerPkg { get; set; }
        public float AverageSecondsPerPkg { get; set; }
    }
}
