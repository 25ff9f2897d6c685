using System;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Helpers;
using Xamarin.Forms;

namespace PelvoFen.Classes
{
    /// <summary>
    /// An action sheet whose title, cancel and options are control keys, shown in the user's
    /// language; it returns the key of the option picked.
    /// </summary>
    public class LocalizedActionSheet
    {
        private readonly string titleKey;
        private readonly string cancelKey;
        private readonly string[] optionKeys;

        public LocalizedActionSheet(string titleKey, string cancelKey, string[] optionKeys)
        {
            this.titleKey = titleKey;
            this.cancelKey = cancelKey;
            this.optionKeys = optionKeys;
        }

        public async Task<string> DisplayActionSheet()
        {
            var texts = new LocalizationHelper();
            var options = optionKeys.Select(texts.LocalizationText).ToArray();
            var cancel = texts.LocalizationText(cancelKey);
            var picked = await Application.Current.MainPage.DisplayActionSheet(texts.LocalizationText(titleKey), cancel, null, options);
            int index = Array.IndexOf(options, picked);
            return index >= 0 ? optionKeys[index] : cancelKey;
        }
    }
}
