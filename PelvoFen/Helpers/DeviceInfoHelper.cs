/*
 * Identifies this device and app build and stores a JSON blob of device data on the server under
 * the device id. DeviceId comes from the DeviceInfo plugin and AppVersion from Xamarin.Essentials,
 * and every request is keyed on DeviceId. Add and update serialize a DeviceInfoData with
 * Newtonsoft.Json into the request's Data string. All three calls show an alert and return null
 * when the dispatch throws.
 */
using System;
using System.Threading.Tasks;
using PelvoFen.API.Requests;
using PelvoFen.Api;
using PelvoFen.Models;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
    public class DeviceInfoHelper
    {
        public string DeviceId
        {
            get { return CrossDeviceInfo.Current.Id; }
        }

        public string AppVersion
        {
            get { return Xamarin.Essentials.AppInfo.VersionString; }
        }

        public string AppVersionAndDeviceId
        {
            get { return AppVersion + " - "; }
        }


        /// <summary>
        /// Fetches the record stored on the server for this device id.
        /// </summary>
        public async Task<DeviceInfo> GetDeviceInfo()
        {
            var req = new GetDeviceInfoRequest
            {
                DeviceId = DeviceId
            };

            try
            {
                var resp = await ApiClient.Dispatch<DeviceInfo>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - GetDeviceInfo", e.ToString(), "Ok");
                return null;
            }
        }

        public async Task<DeviceInfo> AddDeviceInfo(DeviceInfoData data)
        {
            var json = JsonConvert.SerializeObject(data);

            var req = new AddDeviceInfoRequest
            {
                DeviceId = DeviceId,
                Data = json,
            };

            try
            {
                var resp = await ApiClient.Dispatch<DeviceInfo>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - AddDeviceInfo", e.ToString(), "Ok");
                return null;
            }

        }


        /// <summary>
        /// Stamps the caller's data object in place before serializing it. Version always becomes
        /// the current app version. LastUpdated is set from App.TORRONIXServerTime only once
        /// App.HomePage exists; otherwise it keeps its prior value.
        /// </summary>
        public async Task<DeviceInfo> UpdateDeviceInfo(DeviceInfoData data)
        {
            data.Version = AppVersion;

            if (App.HomePage != null)
            {
                data.LastUpdated = App.TORRONIXServerTime.CurrentDateTime;
            }

            var json = JsonConvert.SerializeObject(data);

            var req = new UpdateDeviceInfoRequest
            {
                DeviceId = DeviceId,
                Data = json,
            };

            try
            {
                var resp = await ApiClient.Dispatch<DeviceInfo>(req);
                return resp.Content;
            }
            catch (Exception e)
            {
                await App.Current.MainPage.DisplayAlert("Error - UpdateDeviceInfo", e.ToString(), "Ok");
                return null;
            }
        }
    }
}
