/*
 * One BOM line to create: type and material ids, with double length, width and quantity.
 */
namespace PelvoFen.Models
{
    public class CreateContainerBomModel
    {
        public int BomTypeId { get; set; }
        public int MaterialId { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Quantity { get; set; }
    }
}
