/*
 * Shows a bindable collection of time studies and turns taps in its XAML into one selection event.
 * The constructor creates five commands and makes the view its own binding context, so the XAML
 * binds to these commands and to TimeStudies. Each command casts its parameter to TimeStudy and
 * passes it to ExitForm with a work center id. That id is 0 for the plain time study command and
 * an App constant for each wood stage. ExitForm raises OnTimeStudySelected only when a handler is
 * attached.
 */
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Models;
namespace PelvoFen.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimeStudyList : ContentView
	{
		/// <summary>
		/// Handlers receive the tapped study and the work center id chosen by the command that
		/// fired.
		/// </summary>
		public delegate void TimeStudySelected(object sender, TimeStudySelectedEventArgs e);
		public event TimeStudySelected OnTimeStudySelected;
		/// <summary>
		/// Registered under the name "TimeStudies", matching the property, so bindings by
		/// name use "TimeStudies".
		/// </summary>
		public static readonly BindableProperty TimeStudiesProperty =
			BindableProperty.Create(nameof(TimeStudies),
						typeof(ObservableCollection<TimeStudy>),
						typeof(TimeStudyList),
						defaultValue: null,
						defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// Each handler casts its command parameter to TimeStudy, so a parameter of any other type
		/// throws InvalidCastException.
		/// </summary>
		public Command TimeStudyCommand { get; set; }
        public Command WoodCutCommand { get; set; }
        public Command WoodCardCutCommand { get; set; }
        public Command WoodAssemblyCommand { get; set; }
        public Command WoodPackingCommand { get; set; }

		public DateTime ServerTime
        {
			get
            {
				return App.TORRONIXServerTime.CurrentDateTime;
            }
        }
		public ObservableCollection<TimeStudy> TimeStudies
		{
			get
			{
				return (ObservableCollection<TimeStudy>)GetValue(TimeStudiesProperty);
			}
			set
			{
				SetValue(TimeStudiesProperty, value);
				// SetValue alone notifies only when the value changes, so this also raises a
				// notice for TimeStudies when the same collection is assigned again.
				OnPropertyChanged();
			}
		}
		public TimeStudyList()
		{
			TimeStudyCommand = new Command(TimeStudyTapped);
			WoodCutCommand = new Command(WoodCutTapped);
            WoodCardCutCommand = new Command(WoodCardCutTapped);
            WoodAssemblyCommand = new Command(WoodAssemblyTapped);
            WoodPackingCommand = new Command(WoodPackingTapped);
			// Setting the context to the view itself replaces any inherited one, so XAML bindings
			// resolve against this class's members.
			BindingContext = this;
			InitializeComponent();
		}
		private void TimeStudyTapped(object parameters)
        {
			var selectedTimeStudy = (TimeStudy)parameters;
			// Work center 0 marks a plain time study that is not tied to a wood stage.
			ExitForm(selectedTimeStudy, 0);
        }
		private void WoodCutTapped(object parameters)
        {
			var selectedTimeStudy = (TimeStudy)parameters;
			ExitForm(selectedTimeStudy, App.WoodCutting);
		}

		private void WoodCardCutTapped(object parameters)
        {
			var selectedTimeStudy = (TimeStudy)parameters;
			ExitForm(selectedTimeStudy, App.WoodCardCutting);
		}

		private void WoodAssemblyTapped(object parameters)
        {
			var selectedTimeStudy = (TimeStudy)parameters;
			ExitForm(selectedTimeStudy, App.WoodAssembly);
		}

		private void WoodPackingTapped(object parameters)
        {
			var selectedTimeStudy = (TimeStudy)parameters;
			ExitForm(selectedTimeStudy, App.WoodPacking);
		}
		private void ExitForm(TimeStudy timeStudy, int workCenterId)
        {
			// With no subscriber, a tap does nothing.
			if (this.OnTimeStudySelected != null)
			{
				this.OnTimeStudySelected(this, new TimeStudySelectedEventArgs()
				{
					TimeStudy = timeStudy,
					WorkCenterId = workCenterId
				});
			}
		}
		public class TimeStudySelectedEventArgs : EventArgs
		{
			public TimeStudy TimeStudy { get; set; }
			public int WorkCenterId { get; set; }
		}
	}
}
