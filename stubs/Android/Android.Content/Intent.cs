// Stand-in for Mono.Android (Android.Content.Intent, IntentFilter, ActivityFlags): action, data, type, flags,
// package, component and extras, printed as Android prints an intent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    /// <summary>A request to start a component or a broadcast.</summary>
    public class Intent : Java.Lang.Object
    {
        /// <summary>Show the data to the user.</summary>
        public const string ActionView = "android.intent.action.VIEW";
        /// <summary>The main entry point of an app.</summary>
        public const string ActionMain = "android.intent.action.MAIN";
        /// <summary>Broadcast: a package was installed.</summary>
        public const string ActionPackageAdded = "android.intent.action.PACKAGE_ADDED";
        /// <summary>Broadcast: a package was reinstalled over an older one.</summary>
        public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
        /// <summary>Broadcast: a package changed.</summary>
        public const string ActionPackageChanged = "android.intent.action.PACKAGE_CHANGED";
        /// <summary>Broadcast: a package download should be installed (unused by Android).</summary>
        public const string ActionPackageInstall = "android.intent.action.PACKAGE_INSTALL";
        /// <summary>Category of a launcher entry.</summary>
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        readonly List<string> _categories = new List<string>();

        /// <summary>Creates an empty intent.</summary>
        public Intent()
        {
        }

        /// <summary>Creates an intent for an action.</summary>
        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>Creates an explicit intent for a component class of the app.</summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type ?? throw new ArgumentNullException(nameof(type));
            Component = new ComponentName(packageContext?.PackageName, type.FullName);
        }

        /// <summary>The action.</summary>
        public string Action { get; set; }

        /// <summary>The data URI.</summary>
        public Android.Net.Uri Data { get; private set; }

        /// <summary>The MIME type.</summary>
        public string Type { get; private set; }

        /// <summary>The flags.</summary>
        public ActivityFlags Flags { get; set; }

        /// <summary>The package the intent is limited to.</summary>
        public string Package { get; set; }

        /// <summary>The explicit component.</summary>
        public ComponentName Component { get; set; }

        /// <summary>Stand-in: the .NET class of an explicit component of the app.</summary>
        public Type ComponentType { get; set; }

        /// <summary>The categories.</summary>
        public ICollection<string> Categories => _categories;

        /// <summary>Adds flags.</summary>
        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>Adds a category.</summary>
        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        /// <summary>Limits the intent to a package.</summary>
        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        /// <summary>Sets the data and clears the type.</summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        /// <summary>Sets the type and clears the data.</summary>
        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        /// <summary>Sets data and type.</summary>
        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        /// <summary>Adds a string extra.</summary>
        public Intent PutExtra(string name, string value) => Put(name, value);

        /// <summary>Adds an int extra.</summary>
        public Intent PutExtra(string name, int value) => Put(name, value);

        /// <summary>Adds a long extra.</summary>
        public Intent PutExtra(string name, long value) => Put(name, value);

        /// <summary>Adds a bool extra.</summary>
        public Intent PutExtra(string name, bool value) => Put(name, value);

        /// <summary>True when the extra exists.</summary>
        public bool HasExtra(string name) => _extras.ContainsKey(name);

        /// <summary>A string extra, or null.</summary>
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out object v) ? v as string : null;

        /// <summary>An int extra, or the default.</summary>
        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out object v) && v is int i ? i : defaultValue;

        /// <summary>A long extra, or the default.</summary>
        public long GetLongExtra(string name, long defaultValue) => _extras.TryGetValue(name, out object v) && v is long l ? l : defaultValue;

        /// <summary>A bool extra, or the default.</summary>
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out object v) && v is bool b ? b : defaultValue;

        Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_categories.Count > 0) parts.Add("cat=[" + string.Join(",", _categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Package != null) parts.Add("pkg=" + Package);
            if (Component != null) parts.Add("cmp=" + Component);
            if (_extras.Count > 0) parts.Add("extras={" + string.Join(", ", _extras.Select(e => e.Key + "=" + e.Value)) + "}");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    /// <summary>Which broadcasts a receiver wants.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        readonly List<string> _schemes = new List<string>();

        /// <summary>Creates an empty filter.</summary>
        public IntentFilter()
        {
        }

        /// <summary>Creates a filter for one action.</summary>
        public IntentFilter(string action)
        {
            AddAction(action);
        }

        /// <summary>Adds an action.</summary>
        public void AddAction(string action) => _actions.Add(action);

        /// <summary>Adds a data scheme; with schemes, only intents whose data has one of them match.</summary>
        public void AddDataScheme(string scheme) => _schemes.Add(scheme);

        /// <summary>True when the action is in the filter.</summary>
        public bool HasAction(string action) => _actions.Contains(action);

        internal bool Matches(Intent intent)
        {
            if (intent?.Action == null || !_actions.Contains(intent.Action))
            {
                return false;
            }
            if (_schemes.Count == 0)
            {
                return intent.Data == null;
            }
            return intent.Data != null && _schemes.Contains(intent.Data.Scheme);
        }
    }

    /// <summary>Intent flags.</summary>
    [Flags]
    public enum ActivityFlags
    {
        /// <summary>Grant read access to the data URI.</summary>
        GrantReadUriPermission = 0x1,
        /// <summary>Grant write access to the data URI.</summary>
        GrantWriteUriPermission = 0x2,
        /// <summary>Clear the task before starting.</summary>
        ClearTask = 0x8000,
        /// <summary>Bring an existing instance to the top.</summary>
        ClearTop = 0x4000000,
        /// <summary>Start in a new task.</summary>
        NewTask = 0x10000000,
        /// <summary>Don't start again when on top.</summary>
        SingleTop = 0x20000000,
    }
}
