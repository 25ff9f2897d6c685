using System.Collections.ObjectModel;

namespace PelvoFen.Models
{
    /// <summary>
    /// All users, as the users request returns them.
    /// </summary>
    public class Employees
    {
        public ObservableCollection<Employee> Users { get; set; } = new ObservableCollection<Employee>();
    }
}
