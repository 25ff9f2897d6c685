namespace PelvoFen.Models
{
    /// <summary>
    /// An indirect activity (cleaning, training...) that a worker can be timed on.
    /// </summary>
    public class IndirectOption
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string ControlKey { get; set; }
    }
}
