namespace PelvoFen.Models
{
    /// <summary>
    /// The server's clock as text.
    /// </summary>
    public class ServerTimeString
    {
        public string ServerDateTime { get; set; }
    }
}
