/*
 * A Xamarin.Forms view that receives a BreakLunchTimer through a one-way bindable property and
 * offers a command that flips SchedulesVisible, which raises a property change so XAML bindings
 * can show or hide the schedules.
 */
using PelvoFen.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyBreakLunch : ContentView
    {
        public static readonly BindableProperty BreakLunchTimerProperty =
            BindableProperty.Create("BreakLunchTimer",
            typeof(BreakLunchTimer),
            typeof(TimeStudyBreakLunch),
            null,
            BindingMode.OneWay);

        public Command ShowHideSchedulesCommand { get; }

        public BreakLunchTimer BreakLunchTimer
        {
            get
            {
                return (BreakLunchTimer)GetValue(BreakLunchTimerProperty);
            }
            set
            {
                SetValue(BreakLunchTimerProperty, value);
            }
        }

        private bool schedulesVisible;

        public bool SchedulesVisible
        {
            get { return schedulesVisible; }
            // The setter raises the change even when the value is unchanged, so bound views
            // re-read it on every assignment.
            set { schedulesVisible = value; OnPropertyChanged("SchedulesVisible");  }
        }

        void ShowHideSchedulesTapped(object obj)
        {
            SchedulesVisible = !SchedulesVisible;
        }


        public TimeStudyBreakLunch()
        {
            // Built before InitializeComponent because this property raises no change
            // notification, so bindings set up by the markup may otherwise read null.
            ShowHideSchedulesCommand = new Command(ShowHideSchedulesTapped);
            InitializeComponent();
        }
    }
}
