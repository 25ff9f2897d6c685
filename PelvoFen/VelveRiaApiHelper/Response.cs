using System.Collections.Generic;
using VelveRiaApiHelper.Models.Dto;

namespace VelveRiaApiHelper.Models.Response
{
    /// <summary>
    /// A type of A-card.
    /// </summary>
    public class GetAcardTypeResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// An employee's open time on special A-cards.
    /// </summary>
    public class GetActiveEmployeeTimeResponse
    {
        public EmployeeTimeDto EmployeeTime { get; set; }
    }

    /// <summary>
    /// An employee time with its time records.
    /// </summary>
    public class GetActiveEmployeeTimeByIdResponse
    {
        public EmployeeTimeDto EmployeeTime { get; set; }
        public List<SpecialAcardTimeRecordsDto> TimeRecords { get; set; } = new List<SpecialAcardTimeRecordsDto>();
    }

    public class GetDropsResponse
    {
        public List<DropDto> Drops { get; set; } = new List<DropDto>();
    }

    public class GetUDOresponse
    {
        public List<UDODto> UDOs { get; set; } = new List<UDODto>();
    }

    /// <summary>
    /// The reply of a request that returns nothing.
    /// </summary>
    public class NoContentResponse
    {
    }

    public class AddUDODetailResponse
    {
        public int QuantityRemaining { get; set; }
    }
}
