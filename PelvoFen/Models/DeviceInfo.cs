/*
 * A device record whose data field holds its payload as one string.
 */
namespace PelvoFen.Models
{
    public class DeviceInfo
    {
        public int id { get; set; }
        public string deviceId { get; set; }
        public string data { get; set; }
    }
}
