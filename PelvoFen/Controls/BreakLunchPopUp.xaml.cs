/*
 * Holds the break or lunch schedule, the studies it paused and the two button commands as bindable
 * properties, so a host page can bind them and the control's layout can read them. The class runs
 * no logic of its own beyond building that layout; what Continue or Cancel does is decided by the
 * commands the host binds.
 */
using System.Collections;
using System.Windows.Input;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    /// <summary>
    /// The break or lunch message with the studies it paused, and Continue and Cancel buttons.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreakLunchPopUp : ContentView
    {
        /// <summary>
        /// No default value is given, so each of these four properties stays null until a binding
        /// or setter supplies one, and no change callback runs when it is set.
        /// </summary>
        public static readonly BindableProperty BreakLunchScheduleProperty = BindableProperty.Create(nameof(BreakLunchSchedule), typeof(WorkCenterSchedule), typeof(BreakLunchPopUp));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BreakLunchPopUp));
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(BreakLunchPopUp));
        /// <summary>
        /// Declared as IEnumerable, so any sequence of studies can be bound here, not only one
        /// collection type.
        /// </summary>
        public static readonly BindableProperty TimeStudiesProperty = BindableProperty.Create(nameof(TimeStudies), typeof(IEnumerable), typeof(BreakLunchPopUp));

        public WorkCenterSchedule BreakLunchSchedule
        {
            get => (WorkCenterSchedule)GetValue(BreakLunchScheduleProperty);
            set => SetValue(BreakLunchScheduleProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public IEnumerable TimeStudies
        {
            get => (IEnumerable)GetValue(TimeStudiesProperty);
            set => SetValue(TimeStudiesProperty, value);
        }

        public BreakLunchPopUp()
        {
            // InitializeComponent builds the compiled XAML layout.
            InitializeComponent();
        }
    }
}
