namespace PelvoFen.Models
{
    /// <summary>
    /// A localized text as the server stores it, with both languages.
    /// </summary>
    public class LocalizationRecord
    {
        public string key { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string englishText { get; set; }
        public string spanishText { get; set; }
    }
}
