/*
 * A name/value setting pair whose nullable Id stays null until one is assigned.
 */
namespace PelvoFen.Models
{
    public class AppSetting
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
