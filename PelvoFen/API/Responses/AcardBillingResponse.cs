/*
 * Holds one billing row for a card, with part, quantities, PO, dates and attached media, and can
 * drive a bound view. Only BackgroundColor raises PropertyChanged when set. The other properties
 * are plain auto-properties, so a bound view does not see later changes to them.
 */
using PelvoFen.Api.Requests;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelvoFen.Api.Responses
{
    public class AcardBillingResponse : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = "")
        {
            // Copying the delegate to a local first means that a subscriber removed after the null
            // check cannot leave a null to be invoked.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string AcardNumber { get; set; }
        public string IntlPart { get; set; }
        public string ItemsBilled { get; set; }
        public int LineID { get; set; }
        public int AcardHeaderId { get; set; }
        public decimal Qty { get; set; }
        public decimal Packages { get; set; }
        public string PO_Num { get; set; }

        /// <summary>
        /// Starts as "Transparent", so a row shows no highlight until something assigns another
        /// colour.
        /// </summary>
        string backgroundColor = "Transparent";
        public string BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                // nameof keeps the raised name in step with the property if it is renamed.
                // Bindings match on that exact string.
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
        public DateTime Acard_Date { get; set; }

        /// <summary>
        /// Nullable, so a row with no invoice date holds null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? InvoiceDate { get; set; }
        public List<CreateTimeStudyMediaRequest> Media { get; set; }
    }
}
