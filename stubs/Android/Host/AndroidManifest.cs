// Stand-in for the Android package manager's view of AndroidManifest.xml: package, permissions, application,
// activities, services and providers, merged with the [Activity]/[Service] attributes of the app assembly as the
// Xamarin build does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Host
{
    /// <summary>An activity or service entry of the manifest.</summary>
    public sealed class ManifestComponent
    {
        /// <summary>The android:name.</summary>
        public string Name { get; set; }
        /// <summary>The .NET class, once resolved against the app assembly.</summary>
        public Type Type { get; set; }
        /// <summary>An activity with the MAIN/LAUNCHER intent filter.</summary>
        public bool MainLauncher { get; set; }
        /// <summary>The label.</summary>
        public string Label { get; set; }
    }

    /// <summary>A provider entry of the manifest.</summary>
    public sealed class ManifestProvider
    {
        /// <summary>The android:name.</summary>
        public string Name { get; set; }
        /// <summary>The authorities.</summary>
        public List<string> Authorities { get; } = new List<string>();
        /// <summary>meta-data name to resource (or value).</summary>
        public Dictionary<string, string> MetaData { get; } = new Dictionary<string, string>();
    }

    /// <summary>The parsed AndroidManifest.xml.</summary>
    public sealed class AndroidManifest
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        /// <summary>The manifest file.</summary>
        public string FilePath { get; private set; }
        /// <summary>The Resources folder the manifest's @xml/... references point into.</summary>
        public string ResourceDirectory { get; set; }
        /// <summary>The package name.</summary>
        public string PackageName { get; set; }
        /// <summary>The application's label.</summary>
        public string ApplicationLabel { get; set; }
        /// <summary>The application's class name, if any.</summary>
        public string ApplicationName { get; set; }
        /// <summary>The uses-permission names.</summary>
        public HashSet<string> Permissions { get; } = new HashSet<string>();
        /// <summary>The activities.</summary>
        public List<ManifestComponent> Activities { get; } = new List<ManifestComponent>();
        /// <summary>The services.</summary>
        public List<ManifestComponent> Services { get; } = new List<ManifestComponent>();
        /// <summary>The providers.</summary>
        public List<ManifestProvider> Providers { get; } = new List<ManifestProvider>();

        /// <summary>Reads a manifest file; Resources is looked for beside it and one folder up.</summary>
        public static AndroidManifest Load(string path)
        {
            var doc = XDocument.Load(path);
            var root = doc.Root;
            var m = new AndroidManifest { FilePath = Path.GetFullPath(path), PackageName = (string)root.Attribute("package") };
            string dir = Path.GetDirectoryName(m.FilePath);
            m.ResourceDirectory = new[] { Path.Combine(dir, "Resources"), Path.Combine(dir, "..", "Resources") }
                .Select(Path.GetFullPath).FirstOrDefault(Directory.Exists);
            foreach (var p in root.Elements("uses-permission"))
            {
                m.Permissions.Add((string)p.Attribute(A + "name"));
            }
            var app = root.Element("application");
            if (app != null)
            {
                m.ApplicationLabel = (string)app.Attribute(A + "label");
                m.ApplicationName = (string)app.Attribute(A + "name");
                foreach (var a in app.Elements("activity"))
                {
                    bool launcher = a.Elements("intent-filter").Any(f =>
                        f.Elements("action").Any(x => (string)x.Attribute(A + "name") == "android.intent.action.MAIN") &&
                        f.Elements("category").Any(x => (string)x.Attribute(A + "name") == "android.intent.category.LAUNCHER"));
                    m.Activities.Add(new ManifestComponent { Name = (string)a.Attribute(A + "name"), Label = (string)a.Attribute(A + "label"), MainLauncher = launcher });
                }
                foreach (var s in app.Elements("service"))
                {
                    m.Services.Add(new ManifestComponent { Name = (string)s.Attribute(A + "name") });
                }
                foreach (var p in app.Elements("provider"))
                {
                    var provider = new ManifestProvider { Name = (string)p.Attribute(A + "name") };
                    provider.Authorities.AddRange(((string)p.Attribute(A + "authorities") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries));
                    foreach (var md in p.Elements("meta-data"))
                    {
                        provider.MetaData[(string)md.Attribute(A + "name")] = (string)md.Attribute(A + "resource") ?? (string)md.Attribute(A + "value");
                    }
                    m.Providers.Add(provider);
                }
            }
            return m;
        }

        /// <summary>Resolves entries to classes of the app assembly and adds the classes declared by
        /// [Activity]/[Service] attributes that the file doesn't list.</summary>
        public void AddComponentsFrom(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (Type t in types)
            {
                if (t.GetCustomAttribute<ActivityAttribute>() is ActivityAttribute aa)
                {
                    var entry = Activities.FirstOrDefault(c => Names(c.Name, t, aa.Name));
                    if (entry == null)
                    {
                        Activities.Add(entry = new ManifestComponent { Name = aa.Name ?? t.FullName });
                    }
                    entry.Type = t;
                    entry.MainLauncher |= aa.MainLauncher;
                    entry.Label ??= aa.Label;
                }
                if (t.GetCustomAttribute<ServiceAttribute>() is ServiceAttribute sa)
                {
                    var entry = Services.FirstOrDefault(c => Names(c.Name, t, sa.Name));
                    if (entry == null)
                    {
                        Services.Add(entry = new ManifestComponent { Name = sa.Name ?? t.FullName });
                    }
                    entry.Type = t;
                }
            }
        }

        /// <summary>The file of a resource reference such as "@xml/file_paths", or null.</summary>
        public string ResourceFile(string reference)
        {
            if (ResourceDirectory == null || reference == null || !reference.StartsWith("@", StringComparison.Ordinal))
            {
                return null;
            }
            string[] parts = reference.Substring(1).Split('/');
            string dir = Path.Combine(ResourceDirectory, parts[0]);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == parts[1])
                : null;
        }

        // A manifest name matches a class by its .NET name, its Java-style name (lower-case namespace) or the
        // attribute's Name; a leading "." means the package.
        bool Names(string name, Type t, string attributeName)
        {
            if (name == null)
            {
                return false;
            }
            if (name.StartsWith(".", StringComparison.Ordinal))
            {
                name = PackageName + name;
            }
            return string.Equals(name, t.FullName, StringComparison.OrdinalIgnoreCase) ||
                   (attributeName != null && name == attributeName) ||
                   name == (t.Namespace ?? "").ToLowerInvariant() + "." + t.Name;
        }
    }
}
