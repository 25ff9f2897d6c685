/*
 * Builds the flyout menu and sends each tapped entry to its page. The constructor fills the menu
 * list before the view is set as its own binding context. Taps reach one of two handlers. The
 * command handler sorts targets by the runtime type name of the stored page. The event handler
 * always pushes the stored page.
 */
using System;
using System.Collections.Generic;
using PelvoFen.Models;
using PelvoFen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutContent : ContentView
    {
        public Command MenuItemCommand { get; set; }
        public List<MenuObject> MenuItems { get; set; }

        public FlyoutContent()
        {
            // The command receives the tapped MenuObject as its parameter, so it resolves to the
            // single-argument overload.
            MenuItemCommand = new Command(MenuItemTapped);
            // Every page except Home is created once here, and that same instance is reused on
            // every tap.
            MenuItems = new List<MenuObject>
            {
                new MenuObject{icon ="icon_about.png" , menuText = "Home" , formName = App.HomePage },
                new MenuObject{icon ="account.png" , menuText = "Supervisor Entry" ,  formName = new SupervisorListPage() },
                new MenuObject{icon ="editblack" , menuText = "Google Update" ,  formName = new GoogleUpdate() },
                new MenuObject{icon ="editblack" , menuText = "Update App" ,  formName = new LaunchInstaller() },
                new MenuObject{icon ="editblack" , menuText = "Update Installer" ,  formName = new UpdateInstaller() },
                new MenuObject{icon ="logout" , menuText = "Logout" ,  formName = new LogOut() }
            };
            InitializeComponent();
            // This is set after the list is filled. A plain List sends no change notices, so later
            // edits to MenuItems would not reach the view.
            this.BindingContext = this;
        }

        private void MenuItemTapped(object obj)
        {
            var item = (MenuObject)obj;
            // The ?. turns a null formName into the null case. Otherwise the page's full type name
            // picks the branch.
            switch (item.formName?.GetType().ToString())
            {
                // The Home entry took App.HomePage when the flyout was built, before this login's
                // Home page existed, so it holds null or an earlier login's page: Home goes to the
                // shell's Home route instead.
                case null:
                case "PelvoFen.Views.HomePage":
                    Shell.Current.GoToAsync("//HomePage");
                    break;
                case "VelveRia-Time-Study.Views.Logout":
                    Application.Current.MainPage = new LogOut();
                    break;
                default:
                    Application.Current.MainPage.Navigation.PushAsync(item.formName);
                    break;
            }
            
            // The flyout closes on every branch, including Home and logout.
            Shell.Current.FlyoutIsPresented = false;
        }

        private void MenuItemTapped(object sender, EventArgs e)
        {
            // If e is not a TappedEventArgs, this throws an InvalidCastException.
            TappedEventArgs tappedEventArgs = (TappedEventArgs)e;
            var item = (MenuObject)tappedEventArgs.Parameter;
            Application.Current.MainPage.Navigation.PushAsync(item.formName);
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
