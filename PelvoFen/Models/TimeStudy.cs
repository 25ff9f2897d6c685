using System.ComponentModel;
using PelvoFen.Api.Requests;

namespace PelvoFen.Models
{
    /// <summary>
    /// A time study as the lists show it: the study's own fields (those the update sends) plus
    /// what the server computes for display.
    /// </summary>
    public class TimeStudy : EditTimestudyRequest, INotifyPropertyChanged
    {
        private string backgroundColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Photo { get; set; }
        public string Status { get; set; }
        public string WorkcenterName { get; set; }
        public bool IsWoodshop { get; set; }
        public string WSWoodCutStatusColor { get; set; }
        public string WSCardCutStatusColor { get; set; }
        public string WSAssmStatusColor { get; set; }
        public string WSPackStatusColor { get; set; }

        /// <summary>
        /// The row colour; the selected row is highlighted.
        /// </summary>
        public string BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BackgroundColor)));
            }
        }
    }
}
