/*
 * A modal page that scans CODE_128 barcodes with ZXing and collects each distinct text in a set.
 * After every scan it rebuilds a display string from the set, one barcode per line, and raises a
 * property change for it. When the number of distinct barcodes reaches the quantity given to the
 * constructor, it raises OnBarcodesRead with the barcodes as a list and closes itself. Cancel
 * closes the page without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeScanner : ContentPage
    {
        /// <summary>
        /// Target number of distinct barcodes. A value of zero or less is never reached, because
        /// the set holds at least one entry once a scan arrives.
        /// </summary>
        private int BarcodeQuantity = 0;
        string barcodesScanned;
        public class BarcodesReadEventArgs : EventArgs
        {
            public List<string> Barcodes { get; set; }
        }

        public delegate void BarcodesRead(object sender, BarcodesReadEventArgs e);
        public event BarcodesRead OnBarcodesRead;

        public string BarcodesScanned { get=> barcodesScanned; set
            {
                barcodesScanned = value;
                OnPropertyChanged();
                    }
        }

        public Command CancelCommand { get; set; }
        /// <summary>
        /// Removes repeated scans, since Add returns false for a text that is already present.
        /// </summary>
        HashSet<string> scannedBarcodes = new HashSet<string>();
        public BarcodeScanner(int barcodeQuantity)
        {
            CancelCommand = new Command(CancelTapped);
            InitializeComponent();
            ScannerView.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                TryHarder = true,
                PossibleFormats = new List<ZXing.BarcodeFormat>
                {
                    ZXing.BarcodeFormat.CODE_128
                }
            };

            this.BarcodeQuantity = barcodeQuantity;
        }

        void ScannerViewScanResult(ZXing.Result result)
        {
            if (result != null)
            {
                bool added = scannedBarcodes.Add(result.Text);

                BarcodesScannedDescription(scannedBarcodes);

                // Checking added stops a repeat scan from firing again. With quantity 2, scans of
                // A, then A, then B give counts 1, 1 and 2, and only B returns.
                if (added && BarcodeQuantity == scannedBarcodes.Count)
                {
                    ReturnBarcodes(scannedBarcodes);
                }

            }
        }

        private void BarcodesScannedDescription(HashSet<string> barcodes)
        {
            // Each += raises a property change, so listeners also see the partial strings.
            BarcodesScanned = string.Empty;
            foreach (var barcode in barcodes)
            {
                this.BarcodesScanned += barcode + Environment.NewLine;
            }
        }

        private void CancelTapped(object parms)
        {
            ExitScreen();
        }

        private void ExitScreen()
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
        private void ReturnBarcodes(HashSet<string> barcodes)
        {
            if (OnBarcodesRead != null)
            {
                // ToList copies the set into a new list in the set's enumeration order.
                OnBarcodesRead(this, new BarcodesReadEventArgs { Barcodes = barcodes.ToList() });
            }
            this.ExitScreen();
        }
    }
}
