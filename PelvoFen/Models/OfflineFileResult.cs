namespace PelvoFen.Models
{
    /// <summary>
    /// The outcome of writing or removing an offline file.
    /// </summary>
    public class OfflineFileResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
