namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Api.ViewModels;
    using PelvoFen.Helpers;
    using VelveRiaApiHelper.Models.Dto;

    /// <summary>
    /// No endpoint override, so it posts to the bare host path.
    /// </summary>
    public class CloseRepackAcardRequest : ApiRequest<CloseRepackAcardResponse>
    {
        public EmployeeTimeDto EmployeeTime { get; set; }

        /// <summary>
        /// Defaults to one worker when the caller does not set it.
        /// </summary>
        public int NumberOfWorkers { get; set; } = 1;

        public AcardLine Acard { get; set; }
    }

    
}
