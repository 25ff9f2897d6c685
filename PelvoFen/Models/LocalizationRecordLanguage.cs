namespace PelvoFen.Models
{
    /// <summary>
    /// One control key's text in one language.
    /// </summary>
    public class LocalizationRecordLanguage
    {
        public string ControlKey { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string LanguagePreference { get; set; }
        public string LanguageText { get; set; }
    }
}
