// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerView): there is no camera preview here; the host reports a
// scanned code with ReportScan (the console's `scan <text>`), which the view passes on while it scans and analyses.
using ZXing.Mobile;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A camera view that reads barcodes.
    /// </summary>
    public class ZXingScannerView : View
    {
        /// <summary>
        /// Handles one decoded barcode.
        /// </summary>
        public delegate void ScanResultDelegate(Result result);

        /// <summary>
        /// Raised for each barcode read while IsScanning and IsAnalyzing are true.
        /// </summary>
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// Whether the camera is running.
        /// </summary>
        public bool IsScanning { get; set; }

        /// <summary>
        /// Whether frames are decoded.
        /// </summary>
        public bool IsAnalyzing { get; set; } = true;

        /// <summary>
        /// Decoding options.
        /// </summary>
        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>
        /// Host hook: the camera saw a CODE_128 barcode with this text. Ignored unless scanning and analysing.
        /// </summary>
        public void ReportScan(string text)
        {
            if (IsScanning && IsAnalyzing)
            {
                OnScanResult?.Invoke(new Result(text, null, new ResultPoint[0], BarcodeFormat.CODE_128));
            }
        }
    }
}
