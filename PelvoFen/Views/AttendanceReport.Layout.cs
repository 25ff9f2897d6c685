/*
 * Builds the attendance report page in code as a popup holding a five-row grid. The grid holds
 * three tappable report frames, a supervisor picker, three report grids stacked in the same row
 * and a close button. Frame colours, report visibility, header texts and commands bind with the
 * page as source through a "BindingContext." path, so they follow whatever view model the page is
 * given. The three grids share one factory, and the two clock reports also group by date.
 */
using Syncfusion.Data;
using Syncfusion.Licensing;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelvoFen.Controls.Local;
using PelvoFen.Converters;
using PelvoFen.Helpers;
using PelvoFen.Models;
using PelvoFen.ViewModels;


namespace PelvoFen.Views
{
	public partial class AttendanceReport : ContentPage
	{
		private SfPopupLayout AttendancePopup;
		private Picker SupervisorPicker;
		private SfDataGrid NoClockInGrid;
		private SfDataGrid NoClockOutGrid;
		private SfDataGrid AbsentReportEmployeeGrid;

		public AttendanceReport()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Resources = new ResourceDictionary();
			Resources.Add("TablLightFormat", new TableLightFormat());
			Resources.Add("groupDateConverter", new GroupDateConverter());

			AttendancePopup = new SfPopupLayout
			{
				StaysOpen = true,
				Margin = new Thickness(20)
			};

			var popupStyle = new PopupStyle
			{
				HeaderFontAttribute = FontAttributes.Bold,
				HeaderFontSize = 24,
				HeaderTextColor = Color.Black
			};

			var popupView = new PopupView
			{
				HeaderTitle = "",
				HeaderHeight = 0,
				FooterHeight = 0,
				ShowCloseButton = true,
				WidthRequest = 500,
				HeightRequest = 750,
				ShowFooter = false,
				PopupStyle = popupStyle,
				ContentTemplate = new DataTemplate(LoadPopupContentTemplate)
			};
			AttendancePopup.PopupView = popupView;

			var layout = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			// Report switches
			var reportSwitches = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(reportSwitches, 1);
			reportSwitches.Children.Add(CreateReportFrame("BindingContext.NoClockInReportBackground", "AttendanceNoClockInLabel", "BindingContext.NoClockInCommand", 0));
			reportSwitches.Children.Add(CreateReportFrame("BindingContext.NoClockOutReportBackground", "HomeNoClockOut", "BindingContext.NoClockOutCommand", 1));
			reportSwitches.Children.Add(CreateReportFrame("BindingContext.AbsentReportBackground", "MarkedAbsentReport", "BindingContext.AbsentReportCommand", 2));
			layout.Children.Add(reportSwitches);

			// Supervisor selection
			SupervisorPicker = new Picker();
			SupervisorPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Supervisors", source: this));
			SupervisorPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedSupervisor", source: this));
			SupervisorPicker.BackgroundColor = Color.DarkGray;
			SupervisorPicker.SetBinding(Picker.TitleProperty, new Binding("BindingContext.SelectSupervisorLabel", source: this));
			Grid.SetRow(SupervisorPicker, 2);
			layout.Children.Add(SupervisorPicker);

			// Missing clock-in report
			var noClockInContainer = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				MinimumHeightRequest = 500
			};
			noClockInContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.NoClockInReportVisible", source: this));
			Grid.SetRow(noClockInContainer, 3);

			NoClockInGrid = CreateReportGrid("NoClockInRows", "Date: {Key} - {ItemsCount} Items");
			NoClockInGrid.AllowGroupExpandCollapse = true;
			NoClockInGrid.AutoExpandGroups = true;
			AddDateGrouping(NoClockInGrid);
			NoClockInGrid.Columns.Add(CreateTextColumn("username", "BindingContext.EmployeeLabel"));
			NoClockInGrid.Columns.Add(CreateTemplateColumn("username", "AbsentLabel", LoadAbsentCellTemplate));
			NoClockInGrid.Columns.Add(CreateTemplateColumn("username", "ClockInLabel", LoadClockInCellTemplate));
			noClockInContainer.Children.Add(NoClockInGrid);
			layout.Children.Add(noClockInContainer);

			// Missing clock-out report
			var noClockOutContainer = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				MinimumHeightRequest = 500
			};
			noClockOutContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.NoClockOutReportVisible", source: this));
			Grid.SetRow(noClockOutContainer, 3);

			NoClockOutGrid = CreateReportGrid("NoClockOutRows", "Date: {Key} - {ItemsCount} Items");
			NoClockOutGrid.AllowGroupExpandCollapse = true;
			NoClockOutGrid.AutoExpandGroups = false;
			NoClockOutGrid.GroupingMode = Syncfusion.SfDataGrid.XForms.GroupingMode.Single;
			AddDateGrouping(NoClockOutGrid);
			NoClockOutGrid.Columns.Add(CreateTextColumn("employeeName", "BindingContext.EmployeeLabel"));
			NoClockOutGrid.Columns.Add(CreateTextColumn("localTransactionDateTime", "BindingContext.AutoClockOutTimeLabel"));
			NoClockOutGrid.Columns.Add(CreateTemplateColumn("employeeName", "ClockOutLabel", LoadClockOutCellTemplate));
			noClockOutContainer.Children.Add(NoClockOutGrid);
			layout.Children.Add(noClockOutContainer);

			// Absent employees report
			var absentContainer = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
			};
			absentContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AbsentReportVisible", source: this));
			Grid.SetRow(absentContainer, 3);

			AbsentReportEmployeeGrid = CreateReportGrid("AttendanceReportEmployees.AbsentEmployees.Data", "{Key:MM/dd/yyyy}");
			AbsentReportEmployeeGrid.Columns.Add(CreateTextColumn("username", "BindingContext.EmployeeLabel"));
			absentContainer.Children.Add(AbsentReportEmployeeGrid);
			layout.Children.Add(absentContainer);

			// Close button
			var buttonRow = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
			};
			Grid.SetRow(buttonRow, 4);

			var closeButton = new LocalButton();
			closeButton.SetValue(LocalButton.ControlKeyProperty, "TimeStudyScoreboardClose");
			closeButton.SetValue(LocalButton.FontSizeProperty, NamedSize.Medium);
			closeButton.SetValue(LocalButton.BackgroundColorProperty, "Red");
			closeButton.SetValue(LocalButton.CornerRadiusProperty, 5);
			closeButton.SetValue(LocalButton.HeightRequestProperty, 45d);
			closeButton.SetBinding(LocalButton.CommandProperty, new Binding("BindingContext.CloseCommand", source: this));
			Grid.SetColumn(closeButton, 0);
			buttonRow.Children.Add(closeButton);
			layout.Children.Add(buttonRow);

			AttendancePopup.Content = layout;
			Content = AttendancePopup;
		}

		private Frame CreateReportFrame(string backgroundPath, string controlKey, string commandPath, int column)
		{
			var label = new LocalLabel();
			label.SetValue(LocalLabel.ControlKeyProperty, controlKey);
			label.SetValue(LocalLabel.FontSizeProperty, NamedSize.Medium);
			label.SetValue(LocalLabel.TextColorProperty, "White");
			label.SetValue(LocalLabel.HorizontalTextAlignmentProperty, TextAlignment.Center);

			// The gesture sits on the label rather than the frame, so only taps on the label's
			// area run the command.
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
			label.GestureRecognizers.Add(tap);

			var frame = new Frame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(5),
				CornerRadius = 5f,
				Content = label
			};
			frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(backgroundPath, source: this));
			Grid.SetColumn(frame, column);
			return frame;
		}

		private SfDataGrid CreateReportGrid(string itemsSourcePath, string groupCaptionFormat)
		{
			// The style is looked up in Resources by key, so InitializeComponent must add both
			// resources before any grid is built or the lookup fails.
			var grid = new SfDataGrid
			{
				AutoGenerateColumns = false,
				ColumnSizer = ColumnSizer.Star,
				HeaderRowHeight = 35,
				RowHeight = 45,
				GroupCaptionTextFormat = groupCaptionFormat,
				GridStyle = (DataGridStyle)Resources["TablLightFormat"]
			};
			grid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding(itemsSourcePath, source: this));
			Grid.SetRow(grid, 0);
			return grid;
		}

		private void AddDateGrouping(SfDataGrid grid)
		{
			// Records are sorted newest GroupDate first and grouped by the converter's result for
			// GroupDate.
			grid.SortColumnDescriptions.Add(new SortColumnDescription
			{
				ColumnName = "GroupDate",
				SortDirection = Syncfusion.Data.ListSortDirection.Descending
			});
			grid.GroupColumnDescriptions.Add(new GroupColumnDescription
			{
				ColumnName = "GroupDate",
				Converter = (IValueConverter)Resources["groupDateConverter"],
				SortGroupRecords = true
			});
		}

		private GridTextColumn CreateTextColumn(string mappingName, string headerPath)
		{
			var column = new GridTextColumn
			{
				MappingName = mappingName,
				TextAlignment = TextAlignment.Start,
				HeaderTextAlignment = TextAlignment.Start
			};
			column.SetBinding(GridColumn.HeaderTextProperty, new Binding(headerPath, source: this));
			return column;
		}

		/// <summary>
		/// Each loader builds a template and instantiates its content at once, so every time a
		/// DataTemplate calls the loader it gets a fresh view.
		/// </summary>
		private object LoadPopupContentTemplate() => CreatePopupContentTemplate().CreateContent();
		private object LoadAbsentCellTemplate() => CreateMarkAbsentTemplate().CreateContent();
		private object LoadClockInCellTemplate() => CreateClockInTemplate().CreateContent();
		private object LoadClockOutCellTemplate() => LoadDataTemplate().CreateContent();

		/// <summary>
		/// The cell content comes from the loader through a DataTemplate, and the width is fixed at
		/// 45.
		/// </summary>
		private GridTemplateColumn CreateTemplateColumn(string mappingName, string headerPath, Func<object> loadCellTemplate)
		{
			var column = new GridTemplateColumn
			{
				MappingName = mappingName,
				Width = 45,
				CellTemplate = new DataTemplate(loadCellTemplate)
			};
			column.SetBinding(GridColumn.HeaderTextProperty, new Binding(headerPath, source: this));
			return column;
		}
	}
}
