namespace PelvoFen.Models
{
    /// <summary>
    /// A user of the app and a worker on time studies: the attendance employee fields plus its
    /// clock status and the colour of its button.
    /// </summary>
    public class Employee : AttendanceEmployees.Employee
    {
        private bool clockedIn;
        private bool clockedOut;
        private string buttonBackgroundOverrideColor;

        public bool ClockedIn
        {
            get => clockedIn;
            set
            {
                clockedIn = value;
                OnPropertyChanged(nameof(ClockedIn));
                OnPropertyChanged(nameof(ButtonBackgroundColor));
            }
        }

        public bool ClockedOut
        {
            get => clockedOut;
            set
            {
                clockedOut = value;
                OnPropertyChanged(nameof(ClockedOut));
            }
        }

        public bool Selected { get; set; }

        /// <summary>
        /// A colour that wins over the clock status, e.g. "Orange" for a selected worker; null
        /// clears it.
        /// </summary>
        public string ButtonBackgroundOverrideColor
        {
            get => buttonBackgroundOverrideColor;
            set
            {
                buttonBackgroundOverrideColor = value;
                OnPropertyChanged(nameof(ButtonBackgroundOverrideColor));
                OnPropertyChanged(nameof(ButtonBackgroundColor));
            }
        }

        /// <summary>
        /// The override colour if set, else blue for a worker clocked in and gray otherwise.
        /// </summary>
        public string ButtonBackgroundColor => ButtonBackgroundOverrideColor ?? (ClockedIn ? App.BlueColor : "Gray");
    }
}
