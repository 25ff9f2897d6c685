// Stand-in for the back end's settings, localization, device-info and apps routes.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace ApiServer
{
    /// <summary>An app setting (values are strings; JSON lists are kept as their text).</summary>
    public class Setting
    {
        public int Id;
        public string Name;
        public string Value;
    }

    /// <summary>One screen text in English and Spanish.</summary>
    public class Localization
    {
        public string key;
        public string type;
        public string description;
        public string englishText;
        public string spanishText;
    }

    /// <summary>A tablet's stored profile (data is opaque JSON text).</summary>
    public class DeviceInfo
    {
        public int id;
        public string deviceId;
        public string data;
    }

    /// <summary>An app entry with its AWS settings.</summary>
    public class AppEntry
    {
        public int id;
        public int appId;
        public string awsRegion;
        public string awsAccessKey;
        public string awsSecretKey;
        public string appBucket;
        public string appPackage;
        public AppInfo app;
    }

    /// <summary>The app's name and version.</summary>
    public class AppInfo
    {
        public int id;
        public string appName;
        public string versionNumber;
    }

    /// <summary>A file already in an app bucket (e.g. an APK the tablet downloads), put into S3 at load.</summary>
    public class S3Seed
    {
        public string bucket;
        public string key;
        public string text;
    }

    public partial class Db
    {
        public List<Setting> Settings = new List<Setting>();
        public List<Localization> Localizations = new List<Localization>();
        public List<DeviceInfo> DeviceInfos = new List<DeviceInfo>();
        public List<AppEntry> Apps = new List<AppEntry>();
        public List<S3Seed> S3Objects = new List<S3Seed>();

        /// <summary>A setting's value, or the fallback.</summary>
        public string SettingValue(string name, string fallback = null)
        {
            return Settings.FirstOrDefault(s => Api.Same(s.Name, name))?.Value ?? fallback;
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class SettingsApi
    {
        public class NameReq { public string Name; }
        public class DeviceReq { public int Id; public string DeviceId; public string Data; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On<NameReq>("POST", "api/account/setting", r =>
            {
                var s = Db.Settings.FirstOrDefault(x => Api.Same(x.Name, r.Name));
                return s == null ? Api.NotFound($"Setting {r.Name} not found") : new { Id = (int?)s.Id, s.Name, s.Value };
            });

            app.On("GET", "api/Billing/localization", () => Db.Localizations);

            app.On<DeviceReq>("GET", "api/account/device-info", r =>
            {
                var d = Db.DeviceInfos.FirstOrDefault(x => x.deviceId == r.DeviceId);
                return d == null ? Api.NotFound("Device not found") : d;
            });

            // POST creates; PUT upserts by DeviceId (the app never sets Id).
            app.On<DeviceReq>("POST,PUT", "api/account/device-info", r =>
            {
                if (string.IsNullOrEmpty(r.DeviceId))
                {
                    throw new ApiError("DeviceId is required");
                }
                var d = Db.DeviceInfos.FirstOrDefault(x => x.deviceId == r.DeviceId);
                if (d == null)
                {
                    d = new DeviceInfo { id = Api.NextId(Db.DeviceInfos, x => x.id), deviceId = r.DeviceId };
                    Db.DeviceInfos.Add(d);
                }
                d.data = r.Data;
                return d;
            });

            app.On("GET", "api/app", () => Db.Apps);
        }
    }
}
