/*
 * Shows a message in a modal alert with a fixed title and an Ok button, and finishes once the
 * alert is dismissed.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoFen.Services
{
    public class MessageService : IMessageService
    {
        public async Task ShowAsync(string message)
        {
            await Application.Current.MainPage.DisplayAlert("VelveRia", message, "Ok");
        }
    }
}
