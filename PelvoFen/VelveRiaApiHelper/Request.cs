using System;
using System.Net.Http;
using PelvoFen.Api.Requests;
using VelveRiaApiHelper.Models.Response;

namespace VelveRiaApiHelper.Models.Request
{
    /// <summary>
    /// The outcome of a request sent through the helper library.
    /// </summary>
    public class StatusResponse<T> : PelvoFen.Api.Responses.StatusResponse<T>
    {
    }

    /// <summary>
    /// A time record of an employee on a special A-card.
    /// </summary>
    public class SpecialAcardTimeRequest : ApiRequest<PelvoFen.Api.Responses.StatusResponse>
    {
        public int Id { get; set; }
        public int EmployeeTimeId { get; set; }
        public DateTime? EndTime { get; set; }
    }

    /// <summary>
    /// Ships a quantity of a drop.
    /// </summary>
    public class AddDropDetailRequest : ApiRequest<PelvoFen.Api.Responses.StatusResponse>
    {
        public int DropId { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Ships a quantity of a UDO under a UPS number.
    /// </summary>
    public class AddUDODetailRequest : ApiRequest<AddUDODetailResponse>
    {
        public int UDOId { get; set; }
        public int Quantity { get; set; }
        public string UPSNumber { get; set; }
    }

    /// <summary>
    /// Closes an employee's time on special A-cards.
    /// </summary>
    public class CloseEmployeeTimeRequest : ApiRequest<PelvoFen.Api.Responses.StatusResponse>
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Opens an employee's time on a special A-card line.
    /// </summary>
    public class CreateEmployeeTimeRequest : ApiRequest<GetActiveEmployeeTimeResponse>
    {
        public int AcardId { get; set; }
        public string EmployeeName { get; set; }
    }

    /// <summary>
    /// The A-card lines of a part.
    /// </summary>
    public class GetAcardsByPartRequest : ApiRequest<System.Collections.Generic.List<PelvoFen.Api.ViewModels.AcardLine>>
    {
        public string IntlPart { get; set; }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
    }

    /// <summary>
    /// The open time of an employee on special A-cards.
    /// </summary>
    public class GetActiveEmployeeTimeRequest : ApiRequest<GetActiveEmployeeTimeResponse>
    {
        public string EmployeeName { get; set; }
    }

    /// <summary>
    /// Marks a UDO line shipped under a tracking number.
    /// </summary>
    public class UpdateUDORequest : ApiRequest<NoContentResponse>
    {
        public int LineID { get; set; }
        public string ShippingTrackingNumber { get; set; }
    }
}
