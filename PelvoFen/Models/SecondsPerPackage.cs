namespace PelvoFen.Models
{
    /// <summary>
    /// The seconds per package a study reached.
    /// </summary>
    public class SecondsPerPackage
    {
        public float SecondsPerPkg { get; set; }
    }
}
