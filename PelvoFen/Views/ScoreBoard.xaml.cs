/*
 * A page that exposes two bindable properties: a scoreboard calculations object and a close
 * handler. Its CloseCommand pops the page off the navigation stack and then raises that handler.
 */
using PelvoFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreBoard : ContentPage
    {
        /// <summary>
        /// Registered two-way with a null default, so ScoreboardCalcs reads as null until a binding
        /// or caller sets it.
        /// </summary>
        public static readonly BindableProperty ScoreboardCalcsProperty =
            BindableProperty.Create("ScoreboardCalcs", typeof(Classes.ScoreboardCalcs), typeof(ScoreBoard), null, BindingMode.TwoWay, null);
        public Classes.ScoreboardCalcs ScoreboardCalcs
        {
            get => (Classes.ScoreboardCalcs)GetValue(ScoreboardCalcsProperty);
            set => SetValue(ScoreboardCalcsProperty, value);
        }

        public Command CloseCommand { get; set; }
        public static readonly BindableProperty CloseTimeStudyScoreboardProperty =
                    BindableProperty.Create("CloseTimeStudyScoreboard", typeof(EventHandler), typeof(ScoreBoard), null, BindingMode.TwoWay, null);

        public EventHandler CloseTimeStudyScoreboard
        {
            get => (EventHandler)GetValue(CloseTimeStudyScoreboardProperty);
            set => SetValue(CloseTimeStudyScoreboardProperty, value);
        }

        public ScoreBoard()
        {
            // The command is created before InitializeComponent, and CloseCommand raises no change
            // notification.
            CloseCommand = new Command(CloseTapped);
            InitializeComponent();
        }

        private async void CloseTapped(object obj)
        {
            await Navigation.PopAsync();
            // Runs only after the pop finishes; if no handler was bound, nothing is raised.
            CloseTimeStudyScoreboard?.Invoke(this, EventArgs.Empty);
        }
    }
}
