/*
 * A Xamarin.Forms view for editing the active time study that is bound through TimeStudy, exposing
 * commands for complete, save, silent save, cancel and inventory. The control is its own binding
 * context, so its XAML binds straight to these properties and commands. Assigning TimeStudy
 * subscribes to the study's stop event, which unlocks the complete and save buttons. Complete and
 * save both persist through TimeStudy.SaveTimeStudy and then push a scoreboard page, but only a
 * completed study raises TimeStudyCompleted when that scoreboard closes. Cancel stops all
 * employees before raising TimeStudyCancelled, and inventory needs a scanned container before it
 * saves silently and opens the woodshop usage form.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using PelvoFen.Classes;
using PelvoFen.Models.Enums;
using PelvoFen.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeStudyEmployee = PelvoFen.Classes.TimeStudyEmployee;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyEditControlII : ContentView
    {
        // Fires when completed
        public event EventHandler TimeStudyCompleted;
        
        // Fires when cancelled
        public event EventHandler TimeStudyCancelled;

        /// <summary>
        /// Two-way bindable property with a null default; every new value is routed through
        /// TimeStudyPropertyChanged.
        /// </summary>
        public static readonly BindableProperty TimeStudyProperty =
            BindableProperty.Create("TimeStudy", typeof(TimeStudyActive), typeof(TimeStudyEditControlII), null, BindingMode.TwoWay, null, TimeStudyPropertyChanged);

        /// <summary>
        /// Two-way bindable property with no change callback, so this control does not react when
        /// the timer is replaced.
        /// </summary>
        public static readonly BindableProperty BreakLunchTimerProperty =
            BindableProperty.Create("BreakLunchTimer", typeof(BreakLunchTimer), typeof(TimeStudyEditControlII), null, BindingMode.TwoWay);

        string buttonBackgroundColor;
        TimeStudyEmployeesII TimeStudyEmployees;
        bool timeStudyActionsVisible;
        TimeStudyEmployee employee;
        bool isWoodCardCut;
        string completeSaveBackgroundColor;
        bool completeSaveEnabled;
        string inventoryButtonBackColor;
        bool isContainerVisible;
        /// <summary>
        /// Subscribes this control to the new study's stop event and copies the study's woodshop
        /// flag into IsWoodCardCut, which the XAML can bind to.
        /// </summary>
        private static void TimeStudyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TimeStudyEditControlII control = (TimeStudyEditControlII)bindable;
            TimeStudyActive TimeStudy = (TimeStudyActive)newValue;
            TimeStudy.TimeStudyStopped += control.TimerStopped;
            control.IsWoodCardCut = TimeStudy.IsWoodShop;
        }

        public TimeStudyActive TimeStudy
        {
            get { return (TimeStudyActive)GetValue(TimeStudyProperty); }
            set { SetValue(TimeStudyProperty, value); }
        }

        public BreakLunchTimer BreakLunchTimer
        {
            get { return (BreakLunchTimer)GetValue(BreakLunchTimerProperty); }
            set { SetValue(BreakLunchTimerProperty, value); }
        }

        public string ButtonBackgroundColor { get { return buttonBackgroundColor; }
            set { buttonBackgroundColor = value; OnPropertyChanged("ButtonBackgroundColor"); }
        }

        /// <summary>
        /// Both colors are looked up by resource name through App.RGBColor each time they are read.
        /// </summary>
        public string ButtonBackgroundColorSelected { get { return App.RGBColor("Primary"); } }
        public string ButtonBackgroundColorUnselected { get { return App.RGBColor("TimeStudyButtonGray"); } }

        public Command CompleteTimeStudyCommand { get; }
        public Command SaveTimeStudyCommand { get; }
        public Command CancelTimeStudyCommand { get; }
        public Command InventoryTransactionsCommand { get; }

        public Command SilentlySaveTimeStudyCommand { get; }

        public bool TimeStudyActionsVisible { get { return timeStudyActionsVisible; }
            private set { timeStudyActionsVisible = value; OnPropertyChanged("TimeStudyActionsVisible"); }
        }

        public TimeStudyEmployee Employee { get { return employee; }
            private set { employee = value; OnPropertyChanged("Employee"); }
        }

        public bool IsWoodCardCut { get { return isWoodCardCut; }
            private set { isWoodCardCut = value; OnPropertyChanged("IsWoodCardCut"); }
        }

        public string CompleteSaveBackgroundColor { get { return completeSaveBackgroundColor; }
            private set { completeSaveBackgroundColor = value; OnPropertyChanged("CompleteSaveBackgroundColor"); }
        }

        public bool CompleteSaveEnabled { get { return completeSaveEnabled; }
            private set { completeSaveEnabled = value; OnPropertyChanged("CompleteSaveEnabled"); }
        }

        public string InventoryButtonBackColor { get { return inventoryButtonBackColor; }
            private set { inventoryButtonBackColor = value; OnPropertyChanged("InventoryButtonBackColor"); }
        }

        public bool IsContainerVisible { get { return isContainerVisible; }
            private set { isContainerVisible = value; OnPropertyChanged("IsContainerVisible"); }
        }

        /// <summary>
        /// The buttons start gray and CompleteSaveEnabled starts false; they only switch to the
        /// primary color and become enabled once TimerStopped runs.
        /// </summary>
        public TimeStudyEditControlII()
        {
            ButtonBackgroundColor = ButtonBackgroundColorUnselected;
            CompleteSaveEnabled = false;
            CompleteSaveBackgroundColor = App.RGBColor("TimeStudyButtonGray");

            // The commands are get-only, so they must be assigned here, and they are created
            // before InitializeComponent and the binding context so that bindings never see them
            // as null.
            CompleteTimeStudyCommand = new Command(CompleteTimeStudyTapped);
            SaveTimeStudyCommand = new Command(SaveTimeStudyTapped);
            CancelTimeStudyCommand = new Command(CancelTimeStudyTapped);
            InventoryTransactionsCommand = new Command(InventoryTransactionsTapped);

            SilentlySaveTimeStudyCommand = new Command(SilentlySaveTimeStudyTapped);

            InitializeComponent();

            // Setting the binding context to the control itself makes bindings in its XAML resolve
            // against this class rather than against a context inherited from the parent page.
            BindingContext = this;
        }

        /// <summary>
        /// Focus handler that selects an entry's whole text, queued on the main thread through the
        /// dispatcher rather than run inside the focus event; null text gives a selection length of
        /// 0.
        /// </summary>
        void SelectText(object sender, FocusEventArgs e)
        {
            Entry entry = (Entry)sender;
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text != null ? entry.Text.Length : 0;
            });
        }

        /// <summary>
        /// Keeps an entry from staying blank: if the user clears "12" to "", the text becomes "0"
        /// and is selected, so typing "5" next replaces it with "5". Writing "0" raises TextChanged
        /// again, but the text is no longer empty, so it does not repeat.
        /// </summary>
        void CheckForBlankText(object sender, TextChangedEventArgs e)
        {
            Entry textBox = sender as Entry;
            if((textBox != null) && string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = "0";
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    textBox.CursorPosition = 0;
                    textBox.SelectionLength = textBox.Text != null ? textBox.Text.Length : 0;
                });
            }
        }
        /// <summary>
        /// Handler for the study's TimeStudyStopped event, which enables the complete and save
        /// buttons and shows them in the primary color.
        /// </summary>
        private void TimerStopped(object sender, EventArgs e)
        {
            CompleteSaveEnabled = true;
            CompleteSaveBackgroundColor = App.RGBColor("Primary");
        }

        /// <summary>
        /// Asks for confirmation using localization keys; the returned option is compared with
        /// options[0] and options[1], so any other answer, such as dismissing the sheet, matches
        /// neither case and nothing is saved.
        /// </summary>
        async void CompleteTimeStudyTapped(object obj)
        {
            string[] options = new string[] { "TimeStudyDetailYes", "TimeStudyDetailNo" };
            LocalizedActionSheet actionSheet = new LocalizedActionSheet("TimeStudyComplete", "TimeStudyDetailCancel", options);

            switch (await actionSheet.DisplayActionSheet())
            {
                case var option when option == options[0]:
                    await TimeStudy.SaveTimeStudy(TimeStudySave.Complete, true, false);
                    // Passing Complete makes ShowScoreboard hook the scoreboard's close event,
                    // which in turn raises TimeStudyCompleted.
                    await ShowScoreboard(TimeStudySave.Complete);
                    break;

                case var option when option == options[1]:
                    // User picked No, nothing to do here
                    break;
            }
        }

        /// <summary>
        /// Saves with a different flag combination from complete and then shows the scoreboard;
        /// because Save is passed, closing that scoreboard raises no event from this control.
        /// </summary>
        async void SaveTimeStudyTapped(object obj)
        {
            await TimeStudy.SaveTimeStudy(TimeStudySave.Save, true, true);
            await ShowScoreboard(TimeStudySave.Save);
        }

        /// <summary>
        /// Saves with both flags false and shows no scoreboard; it is public so it can also be
        /// called directly, not only through SilentlySaveTimeStudyCommand.
        /// </summary>
        public async void SilentlySaveTimeStudyTapped(object obj)
        {
            await TimeStudy.SaveTimeStudy(TimeStudySave.Save, false, false);
        }

        /// <summary>
        /// Cancel flow, with the same confirmation pattern as complete; a No or a dismissed sheet
        /// leaves the study untouched.
        /// </summary>
        async void CancelTimeStudyTapped(object obj)
        {
            string[] options = new string[] { "TimeStudyDetailYes", "TimeStudyDetailNo" };
            LocalizedActionSheet actionSheet = new LocalizedActionSheet("TimeStudyDetailAreYouSure", "TimeStudyDetailCancel", options);

            switch (await actionSheet.DisplayActionSheet())
            {
                case var option when option == options[0]:
                    // Stop all employees, then go back
                    await TimeStudy.StopAllEmployees();
                    // Raised only after StopAllEmployees has finished, so listeners see all
                    // employees already stopped.
                    TimeStudyCancelled?.Invoke(this, EventArgs.Empty);
                    break;

                case var option when option == options[1]:
                    // User picked No, nothing to do here
                    break;
            }
        }

        async void InventoryTransactionsTapped(object obj)
        {
            // A container id of 0 is treated the same as no container at all.
            if (TimeStudy.Container == null || TimeStudy.Container.id == 0)
            {
                // User hasn't scanned a container
                LocalizedDisplayAlert alert = new LocalizedDisplayAlert("TimeStudyDetailError", "TimeStudyDetailSpecifyContainer", "TimeStudyDetailOk");
                await alert.DisplayAlert();
                return;
            }

            // Save the form silently without alerting the user
            await TimeStudy.SaveTimeStudy(TimeStudySave.Save, false, false);

            // Call the woodshop inventory form
            WoodshopUsage woodshopUsageForm = new WoodshopUsage(TimeStudy.TimeStudy, TimeStudy.TimeStudy.ACardHeaderId);
            // The handler subscribed here has an empty body, so closing the usage form changes
            // nothing in this control.
            woodshopUsageForm.OnFormClosed += new WoodshopUsage.FormClosed(WoodshopUsageFormUnload);

            await Navigation.PushAsync(woodshopUsageForm);
        }

        void WoodshopUsageFormUnload(object sender, WoodshopUsage.FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Calculates statistics for the underlying study and pushes a scoreboard page if that
        /// succeeds; if it fails, an alert is shown instead and no page is pushed.
        /// </summary>
        async Task ShowScoreboard(TimeStudySave saveOrComplete)
        {
            // Build something to calculate stats
            ScoreboardCalcs Scoreboard = new ScoreboardCalcs();
            bool ScoreboardCreated = await Scoreboard.CalculateScoreboard(TimeStudy.TimeStudy);
            if (ScoreboardCreated)
            {
                OnPropertyChanged("ScoreboardCalcs");

                ScoreBoard ScoreboardPage = new ScoreBoard();
                ScoreboardPage.ScoreboardCalcs = Scoreboard;

                // Only a completed study links the scoreboard's close event back to this control;
                // after a plain save, closing the scoreboard leaves the edit view as it was.
                if (saveOrComplete == TimeStudySave.Complete)
                {
                    // Pass along the event indicating the Time Study was completed
                    ScoreboardPage.CloseTimeStudyScoreboard += CloseScoreboardTapped;
                }
                // Show the stats
                await Navigation.PushAsync(ScoreboardPage);
            }
            else // Scoreboard was not created successfully
                await  Application.Current.MainPage.DisplayAlert("Alert", "Error calculating statics", "Ok");
        }

        /// <summary>
        /// Forwards the scoreboard's close event as TimeStudyCompleted, so the host learns that the
        /// study has finished only after the user has left the scoreboard.
        /// </summary>
        public void CloseScoreboardTapped(object sender, EventArgs e)
        {
            // close the scoreboard panel
            TimeStudyCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
