/*
 * A modal page that collects a first and last name, sends an add-user request through ApiClient
 * and reports how it closed. SaveEmployee awaits AddUser, which shows an alert and returns null on
 * failure. Only a non-null result raises OnFormClosed with Saved and the username, then pops the
 * modal. Cancel raises the event with Cancel and pops regardless.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEmployee : ContentPage
    {
        public AddEmployee()
        {
            InitializeComponent();
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Joins the names with one space, so "Ana" and "Ruiz" give "Ana Ruiz"; a null name
        /// concatenates as empty, giving " Ruiz".
        /// </summary>
        public string UserName { get { return FirstName + " " + LastName; } }

        private async void SaveEmployee(object sender, EventArgs e)
        {
            IsBusy = true;
            var result = await AddUser(FirstName, LastName, UserName);
            // A null result means AddUser has already shown an alert; the page then stays open.
            if(result != null)
            {
                // Raised before the pop, so subscribers get the username while this page is still
                // on the modal stack.
                OnFormClosed?.Invoke(this, new FormClosedEventArgs { FormState = FormState.Saved, Username = UserName });
                IsBusy = false;
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        private async void Cancel(object sender, EventArgs e)
        {
            if(OnFormClosed != null)
            {
                // Cancel arguments set no Username, so it stays null.
                OnFormClosed(this, new FormClosedEventArgs()
                {
                    FormState = FormState.Cancel
                });
            }
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async Task<StatusResponse<AddUserResponse>> AddUser(string firstName, string lastName, string userName)
        {
            var request = new AddUserRequest()
            {
                username = userName,
                firstName = firstName,
                lastName = lastName,
                password = "<DEFAULT_PASSWORD>",
                IsActive = true
            };

            try
            {
                var response = await ApiClient.Dispatch(request);
                // Any status other than 200, including other 2xx codes, is treated as failure.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", response.Message, "Ok");
                    return null;
                }

                return response;
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, is shown to the user.
                await Application.Current.MainPage.DisplayAlert("Error", e.ToString(), "Ok");
                return null;
            }

        }

        public event FormClosed OnFormClosed;
        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        public enum FormState
        {
            Completed,
            Saved,
            Cancel
        }

        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public string Username { get; set; }
        }


    }
}
