// Stand-in for the AndroidX bindings (AndroidX.Core.Content.FileProvider, AndroidX.Core.App.NotificationCompat and
// NotificationManagerCompat): FileProvider maps files to content:// URIs from the manifest's provider and its
// file_paths resource; the compat notification classes build and post Android.App notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Host;

namespace AndroidX.Core.Content
{
    /// <summary>Shares app files through content:// URIs.</summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>The content URI of a file under one of the provider's configured roots.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Only normalizes the path, while AndroidX canonicalizes it (File.getCanonicalPath),
            // so a file reached through a symbolic link is matched here by the link's path, not by
            // its target's.
            string path = Path.GetFullPath(file.AbsolutePath);
            var roots = Roots(authority);
            var root = roots.Where(r => path == r.Dir || path.StartsWith(r.Dir.TrimEnd('/') + "/", StringComparison.Ordinal))
                .OrderByDescending(r => r.Dir.Length).FirstOrDefault();
            if (root.Name == null)
            {
                throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
            }
            string rel = path.Substring(root.Dir.TrimEnd('/').Length).TrimStart('/');
            // Uri.EscapeDataString, used for these segments and for the root name on the next
            // line, also escapes !'()*, which Android's Uri.encode leaves as they are: a file
            // named a(1).txt gives a%281%29.txt here and a(1).txt on a device.
            string encoded = string.Join("/", rel.Split('/').Select(Uri.EscapeDataString));
            return Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(root.Name) + "/" + encoded);
        }

        /// <summary>The file a content URI of a FileProvider stands for, or null.</summary>
        internal static string GetFileForUri(Android.Net.Uri uri)
        {
            if (uri?.Scheme != "content" || uri.Path == null)
            {
                return null;
            }
            string[] segments = uri.Path.TrimStart('/').Split('/');
            string name = Uri.UnescapeDataString(segments[0]);
            var root = Roots(uri.Authority).FirstOrDefault(r => r.Name == name);
            if (root.Name == null)
            {
                return null;
            }
            return Path.Combine(new[] { root.Dir }.Concat(segments.Skip(1).Select(Uri.UnescapeDataString)).ToArray());
        }

        /// <summary>
        /// Ignores the context given to GetUriForFile and reads the provider from the booted
        /// manifest, where AndroidX asks the context's package manager; with no manifest booted,
        /// every authority fails with IllegalArgumentException.
        /// </summary>
        static List<(string Name, string Dir)> Roots(string authority)
        {
            var provider = AndroidDevice.Manifest?.Providers.FirstOrDefault(p => p.Authorities.Contains(authority));
            if (provider == null)
            {
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            string resource = provider.MetaData.TryGetValue("android.support.FILE_PROVIDER_PATHS", out string r) ? r : null;
            string file = resource == null ? null : AndroidDevice.Manifest.ResourceFile(resource);
            if (file == null || !File.Exists(file))
            {
                throw new Java.Lang.IllegalArgumentException("Missing android.support.FILE_PROVIDER_PATHS meta-data for " + authority);
            }
            var list = new List<(string, string)>();
            foreach (XElement e in XDocument.Load(file).Root.Elements())
            {
                string baseDir = e.Name.LocalName switch
                {
                    "root-path" => "/",
                    "files-path" => AndroidDevice.FilesPath,
                    "cache-path" => AndroidDevice.CachePath,
                    "external-path" => AndroidDevice.ExternalStoragePath,
                    "external-files-path" => AndroidDevice.ExternalFilesPath,
                    "external-cache-path" => AndroidDevice.ExternalCachePath,
                    _ => null,
                };
                string name = (string)e.Attribute("name");
                if (baseDir != null && name != null)
                {
                    string sub = ((string)e.Attribute("path") ?? "").Trim('/');
                    list.Add((name, Path.GetFullPath(sub.Length == 0 || sub == "." ? baseDir : Path.Combine(baseDir, sub))));
                }
            }
            return list;
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>Builds notifications.</summary>
    public class NotificationCompat : Java.Lang.Object
    {
        /// <summary>A notification style.</summary>
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        /// <summary>A notification with long expandable text.</summary>
        public class BigTextStyle : Style
        {
            string _text;

            /// <summary>Sets the expanded text.</summary>
            public BigTextStyle BigText(string text)
            {
                _text = text;
                return this;
            }

            internal override void Apply(Notification notification) => notification.BigText = _text;
        }

        /// <summary>Fluent notification builder.</summary>
        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            Style _style;

            /// <summary>Creates a builder for a channel.</summary>
            public Builder(Context context, string channelId)
            {
                _n.ChannelId = channelId;
            }

            /// <summary>Sets the title.</summary>
            public Builder SetContentTitle(string title)
            {
                _n.ContentTitle = title;
                return this;
            }

            /// <summary>Sets the text.</summary>
            public Builder SetContentText(string text)
            {
                _n.ContentText = text;
                return this;
            }

            /// <summary>Sets the style.</summary>
            public Builder SetStyle(Style style)
            {
                _style = style;
                return this;
            }

            /// <summary>Sets the small icon.</summary>
            public Builder SetSmallIcon(int icon)
            {
                _n.SmallIcon = icon;
                return this;
            }

            /// <summary>Alert only the first time.</summary>
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce)
            {
                _n.OnlyAlertOnce = onlyAlertOnce;
                return this;
            }

            /// <summary>Ongoing notification.</summary>
            public Builder SetOngoing(bool ongoing)
            {
                _n.Ongoing = ongoing;
                return this;
            }

            /// <summary>What a tap opens.</summary>
            public Builder SetContentIntent(PendingIntent intent)
            {
                _n.ContentIntent = intent;
                return this;
            }

            /// <summary>Builds the notification.</summary>
            public Notification Build()
            {
                _style?.Apply(_n);
                return new Notification
                {
                    ChannelId = _n.ChannelId,
                    ContentTitle = _n.ContentTitle,
                    ContentText = _n.ContentText,
                    BigText = _n.BigText,
                    SmallIcon = _n.SmallIcon,
                    Ongoing = _n.Ongoing,
                    OnlyAlertOnce = _n.OnlyAlertOnce,
                    ContentIntent = _n.ContentIntent,
                };
            }
        }
    }

    /// <summary>Posts notifications through the device's NotificationManager.</summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager _manager;

        NotificationManagerCompat(NotificationManager manager)
        {
            _manager = manager;
        }

        /// <summary>The manager for a context.</summary>
        public static NotificationManagerCompat From(Context context) =>
            new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));

        /// <summary>Posts or updates a notification.</summary>
        public void Notify(int id, Notification notification) => _manager.Notify(id, notification);

        /// <summary>Removes a notification.</summary>
        public void Cancel(int id) => _manager.Cancel(id);
    }
}
