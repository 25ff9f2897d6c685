/*
 * A compiled-XAML content view that stores a callback taking an object and a bool in a bindable
 * property, so a page can supply it through binding.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternetStatusAlert : ContentView
    {
        /// <summary>
        /// The default is null and the binding is one way, so the value flows only from source to
        /// view; check for null before invoking it.
        /// </summary>
        public static readonly BindableProperty ShowControlProperty = BindableProperty.Create("ShowControl", typeof(Action<object, bool>), typeof(InternetStatusAlert), null, BindingMode.OneWay);
        public Action<object, bool> ShowControl { get => (Action<object, bool>)GetValue(ShowControlProperty); set => SetValue(ShowControlProperty, value); }
        public InternetStatusAlert()
        {
            // Builds the XAML-defined children, which must exist before any named element is used.
            InitializeComponent();            
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
