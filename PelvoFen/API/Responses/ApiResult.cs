namespace PelvoFen.Api.Responses
{
    /// <summary>
    /// Mutable ApiResult object for API responses. Contains a status, a TransactionKey,
    /// and a collection of error strings.
    /// </summary>
    public class ApiResult
    {
        #region Properties

        /// <summary>
        /// The resulting ApiResult Status of a request.
        /// </summary>
        public ResultStatus Status { get; set; }

        /// <summary>
        /// The error strings for troubleshooting.
        /// </summary>
        public string[] Errors { get; set; }

        /// <summary>
        /// Key to identify transaction that can be used for troubleshooting.
        /// </summary>
        public string TransactionKey { get; set; }
        #endregion
    }
}
