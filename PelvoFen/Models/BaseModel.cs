using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelvoFen.Models
{
    /// <summary>
    /// Base of the bindable models: raises PropertyChanged for the name it is given.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
