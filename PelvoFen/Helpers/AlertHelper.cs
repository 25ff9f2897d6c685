/*
 * Shows an action sheet on the current main page and returns the chosen button's text; passing
 * null means no destructive button appears.
 */
using Microsoft.Win32;
using System;
using System.Threading.Tasks;

namespace PelvoFen.Helpers
{
    public class AlertHelper
    {
        public async Task<string> DisplayActionSheet(string title, string cancelText, params string[] options)
        {
            return await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(title, cancelText, null, options);
        }
    }
}
