// Stand-in for Mono.Android (Android.OS.Bundle, Build, BuildVersionCodes, IBinder): the device is an API 33 tablet.
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Saved instance state; the launcher starts activities without one.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Stores a string.</summary>
        public void PutString(string key, string value) => _values[key] = value;

        /// <summary>Reads a string, or null.</summary>
        public string GetString(string key) => _values.TryGetValue(key, out object v) ? v as string : null;
    }

    /// <summary>Facts about the device build.</summary>
    public static class Build
    {
        /// <summary>The device model.</summary>
        public static string Model => "Headless Tablet";

        /// <summary>The device maker.</summary>
        public static string Manufacturer => "Stand-in";

        /// <summary>The Android version.</summary>
        public static class VERSION
        {
            /// <summary>The API level of the device (33).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;

            /// <summary>The release name.</summary>
            public static string Release => "13";
        }
    }

    /// <summary>API levels.</summary>
    public enum BuildVersionCodes
    {
        /// <summary>Android 6.</summary>
        M = 23,
        /// <summary>Android 7.</summary>
        N = 24,
        /// <summary>Android 8.</summary>
        O = 26,
        /// <summary>Android 9.</summary>
        P = 28,
        /// <summary>Android 10.</summary>
        Q = 29,
        /// <summary>Android 11.</summary>
        R = 30,
        /// <summary>Android 12.</summary>
        S = 31,
        /// <summary>Android 13.</summary>
        Tiramisu = 33,
    }

    /// <summary>A bound-service channel; nothing binds here.</summary>
    public interface IBinder
    {
    }
}
