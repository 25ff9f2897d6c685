/*
 * One setting: an int Id, plus a Name and a Value that are both strings.
 */
namespace PelvoFen.Api.Responses
{
    public class GetSettingResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
