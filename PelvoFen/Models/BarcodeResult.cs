/*
 * Holds a barcode's type and value, both as plain strings.
 */
namespace PelvoFen.Models
{
    public class BarcodeResult
    {
        public string BarcodeType { get; set; }
        public string BarcodeValue { get; set; }
    }
}
