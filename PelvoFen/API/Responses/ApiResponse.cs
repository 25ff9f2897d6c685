namespace PelvoFen.Api.Responses
{
    /// <summary>
    /// Manual, mutable, base API response structure.
    /// </summary>
    public abstract class ApiResponse
    {
        /// <summary>
        /// The result of the API operation, containing any errors.
        /// </summary>
        public ApiResult Result { get; set; }
    }
}
