using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// The A-cards the server found for the numbers it was given.
    /// </summary>
    public class ValidatedACards
    {
        public List<Acard> acards { get; set; } = new List<Acard>();

        public class Acard
        {
            public string acardNumber { get; set; }
            public string pO_Num { get; set; }
            public string intlPart { get; set; }
        }
    }
}
