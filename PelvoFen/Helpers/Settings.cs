/*
 * Builds the base service address from a fixed scheme and port plus App.Host, and reads the stored
 * JWT.
 */
using System;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public static class Settings
    {
        const string Scheme = "http";
        /// <summary>
        /// This is copied once when the class initializes, so later changes to App.Host are not
        /// picked up.
        /// </summary>
        static string Host = App.Host;
        const int Port = 80;

        public static UriBuilder builder => new UriBuilder(Scheme, Host, Port);

        public static object GetAuthToken()
        {
            return Application.Current.Properties.ContainsKey("JWT") ? Application.Current.Properties["JWT"] : string.Empty;
        }
    }
}
