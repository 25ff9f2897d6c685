// Stand-in for the device's screen and touch input (part of the console screen): the registration point through which
// every element kind and command the console screen knows is added; the built-in Forms kinds use it too.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>One row of a list as the screen shows it.</summary>
    public sealed class ScreenRow
    {
        /// <summary>Creates a row.</summary>
        public ScreenRow(int index, object item, object view, bool selected)
        {
            Index = index;
            Item = item;
            View = view;
            Selected = selected;
        }

        /// <summary>The row index that `select` takes; -1 for a group header.</summary>
        public int Index { get; }
        /// <summary>The item the row shows.</summary>
        public object Item { get; }
        /// <summary>The row's element (a Cell or View), walked for its texts; null shows the item's ToString().</summary>
        public object View { get; }
        /// <summary>True when the row is selected.</summary>
        public bool Selected { get; }
    }

    /// <summary>How the screen shows and operates one kind of element. Every member is optional.</summary>
    public sealed class ScreenKind
    {
        /// <summary>Prints no line of its own unless named or tappable (layouts and plain containers).</summary>
        public bool Quiet { get; set; }
        /// <summary>Never shown, nor its children.</summary>
        public bool Hidden { get; set; }
        /// <summary>False hides the element for now (e.g. an ActivityIndicator that isn't running).</summary>
        public Func<object, bool> IsShown { get; set; }
        /// <summary>Another name commands find the element by, after its x:Name (e.g. a localization key).</summary>
        public Func<object, string> Key { get; set; }
        /// <summary>The visible text commands find the element by (after its x:Name and Key).</summary>
        public Func<object, string> Text { get; set; }
        /// <summary>The value printed after kind and name; by default the Text in quotes.</summary>
        public Func<object, string> Describe { get; set; }
        /// <summary>The elements inside, in order; by default the logical children.</summary>
        public Func<object, IEnumerable<object>> Children { get; set; }
        /// <summary>List rows, one line each, selectable by index.</summary>
        public Func<object, IEnumerable<ScreenRow>> Rows { get; set; }
        /// <summary>`tap`: true when handled.</summary>
        public Func<object, bool> Tap { get; set; }
        /// <summary>`type &lt;name&gt; &lt;text&gt;`.</summary>
        public Func<object, string, bool> Type { get; set; }
        /// <summary>`pick &lt;name&gt; &lt;value&gt;`.</summary>
        public Func<object, string, bool> Pick { get; set; }
        /// <summary>`select &lt;name&gt; &lt;row&gt;`.</summary>
        public Func<object, string, bool> Select { get; set; }
        /// <summary>`toggle &lt;name&gt;`.</summary>
        public Func<object, bool> Toggle { get; set; }
    }

    /// <summary>Registration point of the console screen: element kinds by type name, and extra commands.</summary>
    public static class ScreenRegistry
    {
        static readonly Dictionary<string, ScreenKind> s_kinds = new Dictionary<string, ScreenKind>();
        static readonly Dictionary<Type, ScreenKind> s_cache = new Dictionary<Type, ScreenKind>();
        static readonly Dictionary<string, (string Usage, Func<string, bool> Run)> s_commands = new Dictionary<string, (string, Func<string, bool>)>();
        static readonly List<Func<IEnumerable<object>>> s_overlays = new List<Func<IEnumerable<object>>>();

        static ScreenRegistry()
        {
            ScreenKinds.RegisterBuiltIns();
            SyncfusionScreen.Register();
            DeviceScreen.Register();
            LocalControlsScreen.Register();
        }

        /// <summary>Registers (or replaces) the kind for a type, by simple or full type name. An element uses the kind
        /// of its own type or of its nearest registered base type.</summary>
        public static void Register(string typeName, ScreenKind kind)
        {
            lock (s_kinds)
            {
                s_kinds[typeName] = kind;
                s_cache.Clear();
            }
        }

        /// <summary>Registers a command: `verb rest-of-line`, run on the main looper; return false to print the usage.</summary>
        public static void RegisterCommand(string verb, string usage, Func<string, bool> run)
        {
            lock (s_commands)
            {
                s_commands[verb.ToLowerInvariant()] = (usage, run);
            }
        }

        /// <summary>Registers a source of elements shown over the page (e.g. open popups), printed and searched first.</summary>
        public static void RegisterOverlay(Func<IEnumerable<object>> elements)
        {
            lock (s_overlays)
            {
                s_overlays.Add(elements);
            }
        }

        /// <summary>Prints a message line on the console screen.</summary>
        public static void Say(string line) => ConsoleScreen.Say(line);

        /// <summary>The kind for a type, or null.</summary>
        public static ScreenKind Find(Type type)
        {
            lock (s_kinds)
            {
                if (s_cache.TryGetValue(type, out ScreenKind cached))
                {
                    return cached;
                }
                ScreenKind kind = null;
                for (Type t = type; t != null && kind == null; t = t.BaseType)
                {
                    string name = t.IsGenericType ? t.Name.Split('`')[0] : t.Name;
                    if (!s_kinds.TryGetValue(t.FullName ?? name, out kind))
                    {
                        s_kinds.TryGetValue(name, out kind);
                    }
                }
                s_cache[type] = kind;
                return kind;
            }
        }

        internal static bool TryGetCommand(string verb, out (string Usage, Func<string, bool> Run) command)
        {
            lock (s_commands)
            {
                return s_commands.TryGetValue(verb, out command);
            }
        }

        internal static IEnumerable<string> CommandUsages
        {
            get
            {
                lock (s_commands)
                {
                    return s_commands.Values.Select(c => c.Usage).ToList();
                }
            }
        }

        internal static IEnumerable<object> Overlays
        {
            get
            {
                List<Func<IEnumerable<object>>> sources;
                lock (s_overlays)
                {
                    sources = s_overlays.ToList();
                }
                return sources.SelectMany(s => s() ?? Enumerable.Empty<object>()).ToList();
            }
        }
    }
}
