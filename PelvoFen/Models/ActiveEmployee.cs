/*
 * Holds one employee's at-work code for data binding. currentStatusColor is computed from that
 * code on each read, so the atWork setter raises change events for both properties.
 */
namespace PelvoFen.Models
{
    public class ActiveEmployee : BaseModel
    {
        private int atwork;

        public int employeeId { get; set; }
        public string employeeName { get; set; }
        public int atWork 
        {
            get => atwork;
            set 
            {
                atwork = value;
                OnPropertyChanged("atWork");
                // Without this event, a view bound to currentStatusColor would keep its old color
                // after atWork changes.
                OnPropertyChanged("currentStatusColor");
            }
        }
        public bool activelyOnAcard { get;  set; }
        public int homeWorkcenterId { get;  set; }

        public string currentStatusColor
        {
            get
            {
                switch(atWork)
                {
                    // Code 0 and any unlisted code both fall through to the same hex color.
                    case 0:
                        return "#2196f3";
                    case 1:
                        return "Green";
                    case 2:
                        return "Red";
                    default:
                        return "#2196f3";
                }

            }
        }
    }
}
