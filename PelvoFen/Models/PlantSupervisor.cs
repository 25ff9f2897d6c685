namespace PelvoFen.Models
{
    /// <summary>
    /// A plant supervisor named in the PlantSupervisors setting.
    /// </summary>
    public class PlantSupervisor
    {
        public string Username { get; set; }
    }
}
