namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Api.ViewModels;
    using PelvoFen.Helpers;
    using VelveRiaApiHelper.Models.Dto;
    using System;

    /// <summary>
    /// Closes a repack Acard for an employee time record. The verb comes from the base class.
    /// </summary>
    public class CloseRepackAcardRequest : ApiRequest<CloseRepackAcardResponse>
    {
        public EmployeeTimeDto EmployeeTime { get; set; }

        /// <summary>
        /// Defaults to one worker when the caller does not set it.
        /// </summary>
        public int NumberOfWorkers { get; set; } = 1;

        public AcardLine Acard { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/SpecialAcard/repack/close";
            return builder;
        }
    }

    
}
