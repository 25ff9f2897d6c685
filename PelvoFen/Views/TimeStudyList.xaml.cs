/*
 * Code-behind for a page that builds its compiled XAML layout in the constructor and exposes a
 * bindable edit-screen setting plus a read-only server time for its bindings.
 */
using PelvoFen.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyList : ContentPage
    {
        public static readonly BindableProperty TimeStudyEditScreenProperty = BindableProperty.Create("TimeStudyEditScreen", typeof(Models.Enums.TimeStudyEditScreen), typeof(TimeStudyList), null, BindingMode.OneWay, null, Changed);
        private static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var newObjectInstance = (Models.Enums.TimeStudyEditScreen)newValue;
        }
        /// <summary>
        /// The wrapper reads and writes through the bindable property store, so XAML setters and
        /// bindings reach the same value.
        /// </summary>
        public Models.Enums.TimeStudyEditScreen TimeStudyEditScreen 
        {
            get { return (Models.Enums.TimeStudyEditScreen)GetValue(TimeStudyEditScreenProperty); } 
            set {  SetValue(TimeStudyEditScreenProperty, value); } 
        }

        /// <summary>
        /// Each get reads the app-wide server clock anew, and no change notification is raised.
        /// </summary>
        public DateTime ServerTime
        {
            get
            {
                return App.TORRONIXServerTime.CurrentDateTime;
            }
        }

        public TimeStudyList()
        {
            InitializeComponent();
        }
    }
}
