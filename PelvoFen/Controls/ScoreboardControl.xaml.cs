/*
 * Displays a scoreboard with localized label texts, hands a bound close command to its close
 * button, and picks an image name from the number of scoreboard entries. The Scoreboard setter and
 * its property-changed callback both call UpdateLowImage, so the image follows the data whether it
 * arrives by code or by binding.
 */
using PelvoFen.Classes;
using PelvoFen.Helpers;
using PelvoFen.Models;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreboardControl : ContentView
    {
        /// <summary>
        /// One static instance is shared by every ScoreboardControl.
        /// </summary>
        static LocalizationHelper LocalizationHelper = new LocalizationHelper();

        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(nameof(CloseCommand), typeof(Command), typeof(ScoreboardControl), null, BindingMode.TwoWay, propertyChanged: CommandChanged);

        public static readonly BindableProperty ScoreboardProperty =
            BindableProperty.Create(nameof(Scoreboard), typeof(ScoreboardCalcs), typeof(ScoreboardControl), null, BindingMode.TwoWay, propertyChanged: ScoreboardChanged);

        static void ScoreboardChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value skips the update because UpdateLowImage reads
            // Scoreboard.ScoreboardList.
            if (newValue != null)
                ((ScoreboardControl)bindable).UpdateLowImage();
        }

        static void CommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ScoreboardControl)bindable;
            // The bound command goes straight to the button from the XAML, so the button reacts to
            // the new command.
            control.CloseButton.Command = (Command)newValue;
        }

        private string lowImage;
        public string LowImage
        {
            get { return this.lowImage; }
            set
            {
                this.lowImage = value;
                // Raising the change lets bindings on LowImage pick up the new image name.
                OnPropertyChanged(nameof(LowImage));
            }
        }

        public string BestScoreText { get; set; }

        public string WorstScoreText { get; set; }

        public string YourScoreText { get; set; }

        public Command CloseCommand
        {
            get { return (Command)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public ScoreboardCalcs Scoreboard
        {
            get { return (ScoreboardCalcs)GetValue(ScoreboardProperty); }
            set
            {
                SetValue(ScoreboardProperty, value);
                OnPropertyChanged(nameof(Scoreboard));
                // A XAML binding sets the value through SetValue and skips this setter; the
                // property-changed callback runs UpdateLowImage in that case.
                UpdateLowImage();
            }
        }

        public ScoreboardControl()
        {

            // These plain properties raise no change notification, so their texts are set before
            // InitializeComponent builds the view.
            BestScoreText = LocalizationHelper.LocalizationText("BestScoreLabel");
            WorstScoreText = LocalizationHelper.LocalizationText("WorstScoreLabel");

            YourScoreText = LocalizationHelper.LocalizationText("YourScoreLabel");

            InitializeComponent();

        }

        void UpdateLowImage()
        {
            // Lists with more than six entries name their own image, for example 8 entries give
            // "score8.png"; six or fewer entries all fall back to "score5.png".
            if (Scoreboard.ScoreboardList.Count > 6)
                LowImage = $"score{Scoreboard.ScoreboardList.Count}.png";
            else
            {
                LowImage = $"score5.png";
            }
        }

    }
}
