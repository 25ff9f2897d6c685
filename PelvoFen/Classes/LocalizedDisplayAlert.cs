using System.Threading.Tasks;
using PelvoFen.Helpers;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// An alert whose title, message and button are control keys, shown in the user's language.
    /// </summary>
    public class LocalizedDisplayAlert
    {
        private readonly string titleKey;
        private readonly string messageKey;
        private readonly string cancelKey;

        public LocalizedDisplayAlert(string titleKey, string messageKey, string cancelKey)
        {
            this.titleKey = titleKey;
            this.messageKey = messageKey;
            this.cancelKey = cancelKey;
        }

        public Task DisplayAlert()
        {
            var texts = new LocalizationHelper();
            return Application.Current.MainPage.DisplayAlert(texts.LocalizationText(titleKey), texts.LocalizationText(messageKey), texts.LocalizationText(cancelKey));
        }
    }
}
