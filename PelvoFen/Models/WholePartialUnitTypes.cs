using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// The units a material can be taken or returned in; index 1 is the partial unit.
    /// </summary>
    public class WholePartialUnitTypes
    {
        public List<WholePartialUnit> WholePartialUnits { get; set; }

        public WholePartialUnitTypes()
        {
            WholePartialUnits = new List<WholePartialUnit>
            {
                new WholePartialUnit { id = 0, description = "Whole" },
                new WholePartialUnit { id = 1, description = "Partial" }
            };
        }
    }
}
