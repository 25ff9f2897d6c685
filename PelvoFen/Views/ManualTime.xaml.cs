/*
 * Collects a duration typed as separate hours, minutes and seconds texts and passes it to
 * OnFormClosed subscribers. Saving parses each field, builds a TimeSpan and raises the event as
 * Saved with the span and the page's Employee, or as Cancel when the span is zero, then pops the
 * modal page.
 */
using PelvoFen.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualTime : ContentPage
    {
        public event FormClosed OnFormClosed;

        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public TimeSpan TimeSpan { get; set; }
            public Employee Employee { get; set; }
        }

        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        public enum FormState
        {
            Completed,
            Saved,
            Cancel,
        }

        /// <summary>
        /// Returned unchanged in the Saved event args; null when the page is built with the
        /// parameterless constructor.
        /// </summary>
        public Employee Employee { get; set; }
        public ManualTime()
        {
            InitializeComponent();
            BindingContext = this;
        }

        public ManualTime(Employee employee)
        {
            InitializeComponent();
            Employee = employee;
            BindingContext = this;
        }

        private void CancelCommand(object sender, System.EventArgs e)
        {
            // Closes the page without raising OnFormClosed, so subscribers get no Cancel notice on
            // this path.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }


        private void SaveCommand(object sender, System.EventArgs e)
        {
            IsBusy = true;
            int h = ConvertToInt(Hours.Text);
            int m = ConvertToInt(Minutes.Text);
            int s = ConvertToInt(Seconds.Text);

            // Components beyond their range carry over, e.g. 0 h, 90 m, 0 s gives 1:30:00.
            TimeSpan span = new TimeSpan(h, m, s);

            // Entries that are all zero or all unparsable are reported as Cancel instead of saving
            // a zero duration.
            if (span == TimeSpan.Zero)
            {
                OnFormClosed.Invoke(this, new FormClosedEventArgs()
                {
                    FormState = FormState.Cancel,
                });
            }
            else
            {
                OnFormClosed.Invoke(this, new FormClosedEventArgs()
                {
                    FormState = FormState.Saved,
                    TimeSpan = span,
                    Employee = Employee,
                });
            }

            IsBusy = false;
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Any parse failure, such as null, empty, "abc" or a number beyond int range, yields 0.
        /// </summary>
        private int ConvertToInt(string t)
        {
            try
            {
                return int.Parse(t);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
    }
}
