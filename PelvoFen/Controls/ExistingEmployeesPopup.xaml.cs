/*
 * Exposes the employee list and the add and cancel commands as bindable properties for the
 * control's layout. The class carries out neither choice itself; adding or cancelling is done by
 * the commands the host binds.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    /// <summary>
    /// Lists the employees already recorded on a study, to add them again or not.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExistingEmployeesPopup : ContentView
    {
        /// <summary>
        /// With no default value, both commands and the list are null until bound or set.
        /// </summary>
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(ExistingEmployeesPopup));
        public static readonly BindableProperty AddCommandProperty = BindableProperty.Create(nameof(AddCommand), typeof(ICommand), typeof(ExistingEmployeesPopup));
        /// <summary>
        /// Typed as ObservableCollection, so employees added to or removed from the bound list
        /// after binding can be shown without rebinding.
        /// </summary>
        public static readonly BindableProperty ExistingEmployeesProperty = BindableProperty.Create(nameof(ExistingEmployees), typeof(ObservableCollection<Employee>), typeof(ExistingEmployeesPopup));

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public ICommand AddCommand
        {
            get => (ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        public ObservableCollection<Employee> ExistingEmployees
        {
            get => (ObservableCollection<Employee>)GetValue(ExistingEmployeesProperty);
            set => SetValue(ExistingEmployeesProperty, value);
        }

        public ExistingEmployeesPopup()
        {
            // InitializeComponent builds the compiled XAML layout.
            InitializeComponent();
        }
    }
}
