/*
 * Defines two row wrappers for grouped attendance grids and builds the manual clock-in/out popup
 * template. Each row pairs one model object with a GroupDate whose formatted text serves as the
 * group header. The popup's control reads its labels, employee, transaction type and time from the
 * page's view model, and closes the popup when its command fires.
 */
using Syncfusion.SfDataGrid.XForms;
using System;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using PelvoFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelvoFen.Controls.ManualTATransactionControl;
using Picker = Xamarin.Forms.Picker;

namespace PelvoFen.Views
{
    public partial class AttendanceReport : ContentPage
    {
        public class NoClockInRow
        {
            public PelvoFen.Models.AttendanceEmployees.Employee Employee { get; set; }
            public DateTime GroupDate { get; set; }

            /// <summary>
            /// The name properties return null when Employee is unset, instead of throwing.
            /// </summary>
            public string username => Employee?.username;
            public string firstName => Employee?.firstName;
            public string lastName => Employee?.lastName;

            // This is the group header text
            public string GroupTitle => GroupDate.ToString("MM/dd/yyyy");
        }

        public class NoClockOutRow
        {
            public PelvoFen.Models.TimeClockTransactions.AttendanceEmployee Transaction { get; set; }
            public DateTime GroupDate { get; set; }

            public string employeeName => Transaction?.employeeName;
            /// <summary>
            /// The fallback is needed because the null-conditional access yields a nullable
            /// DateTime; a row without a Transaction shows DateTime.MinValue.
            /// </summary>
            public DateTime localTransactionDateTime => Transaction?.localTransactionDateTime ?? DateTime.MinValue;

            /// <summary>
            /// In .NET, the "/" in this custom format becomes the current culture's date separator.
            /// </summary>
            public string GroupTitle => GroupDate.ToString("MM/dd/yyyy");
        }

        private DataTemplate CreatePopupContentTemplate()
        {
            // The factory runs each time the template is instantiated, so every popup gets its own
            // control and event subscription.
            return new DataTemplate(() =>
            {
                var popupControl = new ManualTATransactionControl { StyleId = "PopupControl" };
                // Binding to the page with a "BindingContext." path follows the page's current
                // view model, whatever context the popup content has.
                popupControl.SetBinding(ManualTATransactionControl.HeaderLabelProperty, new Binding("BindingContext.PopupHeaderLabel", source: this));
                popupControl.SetBinding(ManualTATransactionControl.ClockInOutLabelProperty, new Binding("BindingContext.PopupClockInOutLabel", source: this));
                popupControl.SetBinding(ManualTATransactionControl.EmployeeProperty, new Binding("BindingContext.SelectedUsername", source: this));
                popupControl.SetBinding(ManualTATransactionControl.TransactionTypeProperty, new Binding("BindingContext.SelectedTransactionType", source: this));
                popupControl.SetBinding(ManualTATransactionControl.SelectedTimeProperty, new Binding("BindingContext.SelectedTime", source: this));
                popupControl.OnCommandTapped += ClosePopup;

                var layout = new StackLayout();
                layout.Children.Add(popupControl);
                return layout;
            });
        }
    }
}
