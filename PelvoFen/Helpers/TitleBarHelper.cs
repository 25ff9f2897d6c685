/*
 * Exposes the device id and the app version string for display in a title bar. Each instance
 * starts its own background thread running TimerTick as soon as it is constructed, and keeps the
 * thread in a TimerThread marked as running.
 */
using PelvoFen.Api;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Views;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using PelvoFen.Models;
using System.Threading;
using PelvoFen.Api.Services;
using PelvoFen.Classes;

namespace PelvoFen.Helpers
{
    public class TitleBarHelper
    {
        public string DeviceId { get { return CrossDeviceInfo.Current.Id; } }
        public string AppVersion { get { return AppInfo.VersionString; } }
        private TimerThread TimerThread { get; set; }

        public TitleBarHelper()
        {
            TimerThread = new TimerThread();
            TimerThread.IsRunning = true;
            // The thread starts during construction, so creating several helpers starts several
            // threads.
            TimerThread.Thread = new System.Threading.Thread(() => TimerTick());
            TimerThread.Thread.Start();
        }

        private void TimerTick()
        {
            
        }
    }
}
