using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// Raw materials of one kind (wood or cardboard).
    /// </summary>
    public class RawMaterials
    {
        public List<Material> Containers { get; set; } = new List<Material>();

        public class Material
        {
            public int id { get; set; }
            public string description { get; set; }
            public float length { get; set; }
            public float width { get; set; }
        }
    }
}
