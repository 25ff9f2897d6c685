/*
 * Gives every view model change notices for bound views, a busy flag for loading indicators and
 * the message service, which is resolved once per instance.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelvoFen.Services;
using Xamarin.Forms;

namespace PelvoFen.ViewModels
{
    /// <summary>
    /// Base of the view models: change notices, a busy flag and the message service.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isRunning;

        protected IMessageService _messageService;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel()
        {
            // The message service is resolved from the Xamarin.Forms dependency service when the
            // view model is built, so derived classes can show messages from any method.
            _messageService = DependencyService.Get<IMessageService>();
        }

        public bool IsRunning
        {
            get => isRunning;
            set
            {
                isRunning = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
