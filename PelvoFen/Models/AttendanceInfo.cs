/*
 * Row model for one employee's attendance, in which the integer AtWork drives every derived flag
 * and StatusColor. AtWork 1 is ClockedIn, 3 is ClockedOut, and 0 or 2 is Absent. StatusColor is
 * Transparent only for 1 and IndianRed for every other value, including 3.
 */
namespace PelvoFen.Models
{
    public class AttendanceInfo : BaseModel
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int HomeWorkCenterId { get; set; }
        public bool IsActive { get; set; }

        int atWork;
 
        public int AtWork
        {
            get => atWork;
            // One assignment raises change events for AtWork and for the four properties computed
            // from it, since StatusColor, Absent, ClockedIn and ClockedOut have no setters of
            // their own.
            set {
                atWork = value;
                OnPropertyChanged(nameof(AtWork));
                OnPropertyChanged(nameof(Absent));
                OnPropertyChanged(nameof(StatusColor));
                OnPropertyChanged(nameof(ClockedIn));
                OnPropertyChanged(nameof(ClockedOut));
            }
        }
        public bool ActivelyOnAcard { get; set; }

        public bool NotOnAcard => !ActivelyOnAcard;
        /// <summary>
        /// Example: AtWork 2 gives Absent true, ClockedIn false, ClockedOut false and StatusColor
        /// IndianRed.
        /// </summary>
        public bool Absent => AtWork == 2 || AtWork == 0;
        public bool ClockedOut => AtWork == 3;
        public bool ClockedIn => AtWork == 1;

        public string StatusColor 
        {
            get
            {
                if(AtWork == 1)
                {
                    return "Transparent";
                }
                else
                {
                    return "IndianRed";
                }
            }
        }
        public string backgroundColor = "Transparent";
        public string BackgroundColor {
            get => backgroundColor;
            set 
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
    }
}
