/*
 * Holds a time study awaiting review, with its detail rows, for display in a bound view. It
 * implements INotifyPropertyChanged, but none of its properties calls OnPropertyChanged, so bound
 * views see only the values present at binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelvoFen.Api.Responses
{
    public class TimestudyForReview: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = "")
        {
            // A local copy guards against the event being unsubscribed between the null check and
            // the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Id { get; set; }
        public DateTime? Date { get; set; }
        public string AcardNumber { get; set; }
        public string PartNumber { get; set; }
        public string PONumber { get; set; }
        public string Workcenter { get; set; }
        /// <summary>
        /// Initialised to an empty list, so a new instance can be iterated without a null check
        /// unless null is assigned later.
        /// </summary>
        public List<TimestudyForReviewDetail> Details { get; set; } = new List<TimestudyForReviewDetail>();
    }
}
