// Stand-in for Mono.Android (Android.App.Notification, NotificationChannel, NotificationManager, PendingIntent): the
// notification manager keeps the posted notifications, readable by the console screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
    /// <summary>A built notification.</summary>
    public class Notification : Java.Lang.Object
    {
        /// <summary>The channel id.</summary>
        public string ChannelId { get; internal set; }
        /// <summary>The title.</summary>
        public string ContentTitle { get; internal set; }
        /// <summary>The text.</summary>
        public string ContentText { get; internal set; }
        /// <summary>The expanded text.</summary>
        public string BigText { get; internal set; }
        /// <summary>The small icon resource id.</summary>
        public int SmallIcon { get; internal set; }
        /// <summary>Ongoing (not dismissible).</summary>
        public bool Ongoing { get; internal set; }
        /// <summary>Alert only the first time.</summary>
        public bool OnlyAlertOnce { get; internal set; }
        /// <summary>What a tap opens.</summary>
        public PendingIntent ContentIntent { get; internal set; }

        /// <inheritdoc/>
        public override string ToString() => (ContentTitle ?? "") + ": " + (BigText ?? ContentText ?? "");
    }

    /// <summary>How loud a channel is.</summary>
    public enum NotificationImportance
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Min.</summary>
        Min = 1,
        /// <summary>Low.</summary>
        Low = 2,
        /// <summary>Default.</summary>
        Default = 3,
        /// <summary>High.</summary>
        High = 4,
    }

    /// <summary>A notification channel.</summary>
    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>Creates a channel.</summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        /// <summary>The id.</summary>
        public string Id { get; }
        /// <summary>The name.</summary>
        public string Name { get; }
        /// <summary>The importance.</summary>
        public NotificationImportance Importance { get; }
        /// <summary>The description.</summary>
        public string Description { get; set; }
    }

    /// <summary>The device's status bar: channels and posted notifications.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly object _lock = new object();
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly List<(int Id, Notification Notification, bool Foreground)> _posted = new List<(int, Notification, bool)>();

        /// <summary>Stand-in: raised (on the posting thread) with id, notification and whether the id is new.</summary>
        public event Action<int, Notification, bool> Posted;

        /// <summary>Stand-in: raised with the id of a removed notification.</summary>
        public event Action<int> Cancelled;

        /// <summary>Stand-in: the notifications on the status bar, oldest first.</summary>
        public IReadOnlyList<(int Id, Notification Notification, bool Foreground)> ActiveNotifications
        {
            get
            {
                lock (_lock)
                {
                    return _posted.ToList();
                }
            }
        }

        /// <summary>Creates or updates a channel.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_lock)
            {
                _channels[channel.Id] = channel;
            }
        }

        /// <summary>A channel by id, or null.</summary>
        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_lock)
            {
                return _channels.TryGetValue(channelId, out NotificationChannel c) ? c : null;
            }
        }

        /// <summary>Posts or updates a notification.</summary>
        public void Notify(int id, Notification notification) => Post(id, notification, false);

        /// <summary>Removes a notification.</summary>
        public void Cancel(int id)
        {
            bool removed;
            lock (_lock)
            {
                removed = _posted.RemoveAll(p => p.Id == id) > 0;
            }
            if (removed)
            {
                Cancelled?.Invoke(id);
            }
        }

        internal void Post(int id, Notification notification, bool foreground)
        {
            bool isNew;
            lock (_lock)
            {
                int i = _posted.FindIndex(p => p.Id == id);
                isNew = i < 0;
                if (isNew)
                {
                    _posted.Add((id, notification, foreground));
                }
                else
                {
                    _posted[i] = (id, notification, foreground || _posted[i].Foreground);
                }
            }
            Posted?.Invoke(id, notification, isNew);
        }
    }

    /// <summary>An intent to be started later on the app's behalf.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, int requestCode)
        {
            Intent = intent;
            RequestCode = requestCode;
        }

        /// <summary>Stand-in: the wrapped intent.</summary>
        public Intent Intent { get; }

        /// <summary>Stand-in: the request code.</summary>
        public int RequestCode { get; }

        /// <summary>A pending intent that starts an activity.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(intent, requestCode);
    }

    /// <summary>Pending intent flags.</summary>
    [Flags]
    public enum PendingIntentFlags
    {
        /// <summary>Mutable.</summary>
        Mutable = 0x2000000,
        /// <summary>Immutable.</summary>
        Immutable = 0x4000000,
        /// <summary>Update the extras of an existing one.</summary>
        UpdateCurrent = 0x8000000,
        /// <summary>Cancel an existing one.</summary>
        CancelCurrent = 0x10000000,
        /// <summary>Only return an existing one.</summary>
        NoCreate = 0x20000000,
        /// <summary>Use once.</summary>
        OneShot = 0x40000000,
    }
}
