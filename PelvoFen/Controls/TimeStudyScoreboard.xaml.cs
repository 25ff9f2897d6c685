/*
 * Holds a ScoreboardCalcs supplied through a one-way bindable property, flips its own StatsVisible
 * flag on one command, and on the other pushes a ScoreBoard page carrying that object onto the
 * main page's navigation stack.
 */
using PelvoFen.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Views;

namespace PelvoFen.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyScoreboard : ContentView {
        public Command ShowHideStatsCommand { get; }
        public Command ShowScoreboardCommand { get; }

        public static readonly BindableProperty ScoreboardCalcsProperty =
            BindableProperty.Create(nameof(ScoreboardCalcs),
                typeof(ScoreboardCalcs), typeof(TimeStudyScoreboard), null,
                BindingMode.OneWay);
        public ScoreboardCalcs ScoreboardCalcs {
            get => (ScoreboardCalcs)GetValue(ScoreboardCalcsProperty);
            set => SetValue(ScoreboardCalcsProperty, value);
        }

        private bool statsVisible;
        public bool StatsVisible {
            get => statsVisible;
            set {
                statsVisible = value;
                // Notification fires on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(StatsVisible));
            }
        }
        public TimeStudyScoreboard() {
            // The commands are get-only and raise no change notice, so they are assigned before
            // InitializeComponent loads the XAML that may read them.
            ShowHideStatsCommand = new Command(ShowHideStatsTapped);
            ShowScoreboardCommand = new Command(ShowScoreboardTapped);
            InitializeComponent();
        }

        private void ShowHideStatsTapped(object obj) {
            // The field starts false, so the first tap shows the stats and the next hides them.
            StatsVisible = !StatsVisible;
        }

        private void ShowScoreboardTapped(object obj) {
            // The page gets the current ScoreboardCalcs reference at tap time; later changes
            // to this property do not reach a page already shown.
            Application.Current.MainPage.Navigation.PushAsync(new ScoreBoard {
                ScoreboardCalcs = ScoreboardCalcs
            });
        }
    }
}
