namespace PelvoFen.Api.Services
{
    /// <summary>
    /// A worker thread and whether it should keep running.
    /// </summary>
    public class TimerThread
    {
        public bool IsRunning { get; set; }
        public System.Threading.Thread Thread { get; set; }
    }
}
