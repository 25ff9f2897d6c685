/*
 * Holds a list of Container records in one BaseModel-derived wrapper.
 */
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class Containers : BaseModel
    {
        public List<Container> containers { get; set; }
    }
}
