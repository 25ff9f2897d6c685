namespace PelvoFen.Api.Responses
{
    using System.Net;

    /// <summary>
    /// Outcome of a dispatch; IsError is set for 400, 401 and 500 only, so other failures keep it
    /// false.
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
