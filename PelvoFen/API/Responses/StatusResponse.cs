namespace PelvoFen.Api.Responses
{
    using System.Net;

    /// <summary>
    /// Outcome of a dispatch; IsError is set for every answered status that is not a success
    /// code, while a send that fails keeps it false with status 500.
    /// </summary>
    public class StatusResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public bool IsError { get; set; }
    }

    public class StatusResponse<T> : StatusResponse
    {
        /// <summary>
        /// Left at default when the status is not OK or Created.
        /// </summary>
        public T Content { get; set; }
    }
}
