// Stand-in for Mono.Android (Android.Net.Uri, Android.Provider.Settings): URI parsing as Android splits a URI.
using System;

namespace Android.Net
{
    /// <summary>An immutable URI.</summary>
    public sealed class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
            int colon = text.IndexOf(':');
            int slash = text.IndexOf('/');
            bool hasScheme = colon > 0 && (slash < 0 || colon < slash);
            Scheme = hasScheme ? text.Substring(0, colon) : null;
            SchemeSpecificPart = hasScheme ? text.Substring(colon + 1) : text;
            if (SchemeSpecificPart.StartsWith("//", StringComparison.Ordinal))
            {
                string rest = SchemeSpecificPart.Substring(2);
                int end = rest.IndexOfAny(new[] { '/', '?', '#' });
                Authority = end < 0 ? rest : rest.Substring(0, end);
                Path = end < 0 ? "" : rest.Substring(end).Split('?', '#')[0];
            }
            else if (SchemeSpecificPart.StartsWith("/", StringComparison.Ordinal))
            {
                Path = SchemeSpecificPart.Split('?', '#')[0];
            }
        }

        /// <summary>The scheme ("content", "package", "https"), or null.</summary>
        public string Scheme { get; }

        /// <summary>What follows the scheme's colon ("com.example.app" for "package:com.example.app").</summary>
        public string SchemeSpecificPart { get; }

        /// <summary>The authority of a hierarchical URI, or null.</summary>
        public string Authority { get; }

        /// <summary>The path of a hierarchical URI (still encoded), or null.</summary>
        public string Path { get; }

        /// <summary>Parses a URI string.</summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        /// <summary>A file:// URI for a file.</summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        /// <inheritdoc/>
        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    /// <summary>Settings screens.</summary>
    public sealed class Settings
    {
        /// <summary>The "install unknown apps" screen of a package.</summary>
        public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";

        /// <summary>The app details screen.</summary>
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}
