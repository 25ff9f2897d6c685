// Stand-in for OneSignalSDK.DotNet (OneSignal, DebugManager, LogLevel, NotificationsManager): keeps what it is given
// and never delivers a push; notification permission is refused because there is no push service here.
using System.Threading.Tasks;
using OneSignalSDK.DotNet.Core.Debug;
using OneSignalSDK.DotNet.Core.Notifications;

namespace OneSignalSDK.DotNet.Core.Debug
{
    /// <summary>
    /// How much the SDK logs.
    /// </summary>
    public enum LogLevel
    {
        None,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        Verbose
    }

    /// <summary>
    /// The SDK's logging settings.
    /// </summary>
    public class DebugManager
    {
        /// <summary>
        /// How much the SDK logs.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Warn;
    }
}

namespace OneSignalSDK.DotNet.Core.Notifications
{
    /// <summary>
    /// Push notification settings.
    /// </summary>
    public class NotificationsManager
    {
        /// <summary>
        /// Asks to show push notifications; false, as there is no push service here.
        /// </summary>
        public Task<bool> RequestPermissionAsync(bool fallbackToSettings)
        {
            return Task.FromResult(false);
        }
    }
}

namespace OneSignalSDK.DotNet
{
    /// <summary>
    /// The push service client.
    /// </summary>
    public static class OneSignal
    {
        /// <summary>
        /// Logging settings.
        /// </summary>
        public static DebugManager Debug { get; } = new DebugManager();

        /// <summary>
        /// Push notification settings.
        /// </summary>
        public static NotificationsManager Notifications { get; } = new NotificationsManager();

        /// <summary>
        /// The app id given to Initialize, or null.
        /// </summary>
        public static string AppId { get; private set; }

        /// <summary>
        /// Starts the client for the app id.
        /// </summary>
        public static void Initialize(string appId)
        {
            AppId = appId;
        }
    }
}
