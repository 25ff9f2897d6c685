// Stand-in for ZXing.Net.Mobile (MobileBarcodeScanningOptions): how the scanner decodes.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    /// <summary>
    /// Decoding options for the scanner.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Whether to spend more time looking for a code.
        /// </summary>
        public bool? TryHarder { get; set; }

        /// <summary>
        /// The barcode formats to look for.
        /// </summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
