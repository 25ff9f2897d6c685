/*
 * Attendance states with explicit values 0 to 3; NoStatus is 0 and therefore the default.
 */
namespace PelvoFen.Models
{
    public enum AttendanceStatus
    {
        NoStatus = 0,
        Present = 1,
        Absent = 2,
        Out = 3
    }
}
