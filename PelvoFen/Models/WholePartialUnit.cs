namespace PelvoFen.Models
{
    /// <summary>
    /// How a material is taken or returned: id 0 whole, id 1 partial.
    /// </summary>
    public class WholePartialUnit
    {
        public int id { get; set; }
        public string description { get; set; }
    }
}
