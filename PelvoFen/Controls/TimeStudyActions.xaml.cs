/*
 * A reusable view that turns taps into events for the page that hosts it. Two bindable properties,
 * the time study and the employee, can each hide the indirect options when they change. Removing
 * the employee and cancelling are exposed as commands, and each one raises its own event. The
 * IndirectOptions event is passed on with this control as the sender.
 */
using PelvoFen.Classes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeStudyActions : ContentView
    {
        public static readonly BindableProperty TimeStudyProperty =
             BindableProperty.Create(
             propertyName: "TimeStudy",
             returnType: typeof(TimeStudyActive),
             declaringType: typeof(TimeStudyActions),
             defaultValue: null,
             defaultBindingMode: BindingMode.OneWay,
             validateValue: null,
             propertyChanged: TimeStudyChanged,
             coerceValue: null);

        /// <summary>
        /// The options are hidden when the time study has a positive CategoryId; a null value or a
        /// CategoryId of 0 or less changes nothing.
        /// </summary>
        static void TimeStudyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TimeStudyActions control = bindable as TimeStudyActions;
            TimeStudyActive timeStudy = newValue as TimeStudyActive;

            if (timeStudy != null && timeStudy.CategoryId > 0)
            {
                // The options are only ever hidden here, and nothing in this class sets them back
                // to true, so once hidden they stay hidden for this instance.
                control.IndirectOptionsVisible = false;
            }
        }

        public event IndirectOption OnIndirectOption;
        public event IndirectOption OnRemoveOption;
        public event CancelOption OnCancelOption;

        public TimeStudyActive TimeStudy
        {
            get { return (TimeStudyActive)GetValue(TimeStudyProperty); }
            set { SetValue(TimeStudyProperty, value); }
        }

        public static readonly BindableProperty EmployeeProperty =
             BindableProperty.Create(
             propertyName: "Employee",
             returnType: typeof(TimeStudyEmployee),
             declaringType: typeof(TimeStudyActions),
             defaultValue: null,
             defaultBindingMode: BindingMode.OneWay,
             validateValue: null,
             propertyChanged: EmployeeChanged,
             coerceValue: null);

        static void EmployeeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TimeStudyActions control = bindable as TimeStudyActions;
            TimeStudyEmployee employee = newValue as TimeStudyEmployee;
            // The options are hidden once the employee is clocked out; a null value leaves
            // visibility as it was.
            if (employee != null && employee.Employee.ClockedOut)
            {
                control.IndirectOptionsVisible = false;
            }
        }

        public TimeStudyEmployee Employee
        {
            get { return (TimeStudyEmployee)GetValue(EmployeeProperty); }
            set { SetValue(EmployeeProperty, value); }
        }

        private bool indirectOptionsVisible = true;

        public bool IndirectOptionsVisible
        {
            get { return indirectOptionsVisible; }
            set
            {
                indirectOptionsVisible = value;
                // Raises the change notification so that bindings to this property update the
                // view.
                OnPropertyChanged(nameof(IndirectOptionsVisible));
            }
        }

        public Command RemoveEmployeeCommand { get; }
        public Command CancelCommand { get; }

        public TimeStudyActions()
        {
            // The commands are created before InitializeComponent because these get-only
            // properties send no change notice, so they must exist when any XAML binding first
            // reads them.
            RemoveEmployeeCommand = new Command(RemoveEmployeeTapped);
            CancelCommand = new Command(CancelTapped);

            InitializeComponent();

            IndirectOptions.OnIndirectOption += IndirectOptionTapped;
        }

        private void RemoveEmployeeTapped(object parameters)
        {
            // Reuses the IndirectOption delegate and passes empty option arguments, so subscribers
            // get no option data.
            OnRemoveOption?.Invoke(this, new IndirectOptions.IndirectOptionEventArgs());
        }

        private void CancelTapped(object parameters)
        {
            OnCancelOption?.Invoke(this, new CancelOptionEventArgs());
        }

        private void IndirectOptionTapped(object sender, IndirectOptions.IndirectOptionEventArgs e)
        {
            // Re-raises the event with this control as the sender and passes the arguments on
            // unchanged.
            OnIndirectOption?.Invoke(this, e);
        }

        public class IndirectOptionEventArgs : IndirectOptions.IndirectOptionEventArgs { }

        public delegate void IndirectOption(object sender, IndirectOptions.IndirectOptionEventArgs e);

        public delegate void RemoveOption(object sender, RemoveOptionEventArgs e);

        public class RemoveOptionEventArgs : EventArgs { }

        public delegate void CancelOption(object sender, CancelOptionEventArgs e);

        public class CancelOptionEventArgs : EventArgs { }
    }
}
