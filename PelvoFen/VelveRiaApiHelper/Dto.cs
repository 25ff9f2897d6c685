using System;

namespace VelveRiaApiHelper.Models.Dto
{
    /// <summary>
    /// A drop: a part shipped in pieces against a special A-card.
    /// </summary>
    public class DropDto
    {
        public int Id { get; set; }
        public string IntlPart { get; set; }
    }

    /// <summary>
    /// A UDO shipment of an A-card with the quantity still to ship.
    /// </summary>
    public class UDODto
    {
        public int Id { get; set; }
        public int AcardHeaderId { get; set; }
        public string Acard_Num_Ref { get; set; }
        public string Intl_Part { get; set; }
        public string PO_Num { get; set; }
        public int RemainingQuantity { get; set; }
    }

    /// <summary>
    /// An employee's time on special A-cards.
    /// </summary>
    public class EmployeeTimeDto
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// One running or stopped time record of an employee time.
    /// </summary>
    public class SpecialAcardTimeRecordsDto
    {
        public int Id { get; set; }
        public string Acard_Num_Ref { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool IsRunning => EndTime == null;
    }
}
