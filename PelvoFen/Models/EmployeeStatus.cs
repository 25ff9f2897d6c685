namespace PelvoFen.Models
{
    /// <summary>
    /// The clock status of one employee; the app reads none of its fields.
    /// </summary>
    public class EmployeeStatus
    {
    }
}
