/*
 * Holds only a username string for attendance popup fields.
 */
namespace PelvoFen.Models
{
    public class AttendancePopupFields
    {
        public string Username { get; set; }
    }
}
