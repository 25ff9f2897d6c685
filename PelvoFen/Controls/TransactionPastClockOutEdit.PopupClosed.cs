/*
 * Declares what a popup uses to report which button closed it: an event-args type carrying a
 * ButtonTapped value and a matching handler delegate. It also declares a bindable Transaction
 * property whose changes are routed to TransactionChanged.
 */
using System;

using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using PelvoFen.Models.Enums;

namespace PelvoFen.Controls
{
    public partial class TransactionPastClockOutEdit : ContentView
    {
        public class PopupClosedEventArgs : EventArgs
        {
            public ButtonTapped ButtonTapped { get; set; }
        }

        public delegate void PopupClosed(object sender, PopupClosedEventArgs e);

        /// <summary>
        /// Which button closed the popup.
        /// </summary>
        public enum ButtonTapped
        {
            Save,
            Cancel
        }

        static Helpers.LocalizationHelper LocalizationHelper = new Helpers.LocalizationHelper();
        static Helpers.TimeStudyHelper TimeStudyHelper = new Helpers.TimeStudyHelper();
        
        /// <summary>
        /// Binds one way, so values flow from the binding source into this control and are never
        /// pushed back.
        /// </summary>
        public static readonly BindableProperty TransactionProperty = Xamarin.Forms.BindableProperty.Create(
            "Transaction",
            typeof(Models.TransactionPastClockOut),
            typeof(TransactionPastClockOutEdit),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: TransactionChanged);
    }
}
