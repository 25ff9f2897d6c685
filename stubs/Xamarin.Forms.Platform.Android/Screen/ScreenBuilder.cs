// Stand-in for the device's screen (part of the console screen): walks what is shown (flyout, overlays, the page in
// front, toolbar, dialogs) and writes it as plain lines, keeping a node per element for the commands to find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An element on the screen.</summary>
    sealed class ScreenNode
    {
        public object Element;
        public ScreenKind Kind;
        public string Name;
        public string Text;
        public string Key;
        public ScreenNode Parent;
        public ScreenNode List;
        public int RowIndex = -1;
    }

    /// <summary>Builds the screen text and nodes (main looper only).</summary>
    sealed class ScreenBuilder
    {
        const int MaxRows = 50;
        static readonly FieldInfo s_names = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly ScreenKind s_unknown = new ScreenKind { Describe = o => "" };

        readonly StringBuilder _text = new StringBuilder();
        readonly Dictionary<object, string> _names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        readonly HashSet<object> _scopes = new HashSet<object>(ReferenceEqualityComparer.Instance);
        List<string> _rowParts;

        public List<ScreenNode> Nodes { get; } = new List<ScreenNode>();

        public string Text => _text.ToString();

        /// <summary>Nodes of the flyout items and menu items (for `go`), whether or not the flyout is open.</summary>
        public List<ScreenNode> FlyoutItems { get; } = new List<ScreenNode>();

        public static ScreenBuilder Build()
        {
            HeadlessPlatform.Update();
            var b = new ScreenBuilder();
            b.BuildScreen();
            return b;
        }

        void BuildScreen()
        {
            var chain = HeadlessPlatform.VisiblePages;
            Page page = chain.LastOrDefault();
            if (page == null)
            {
                Line(0, "=== (no page) ===");
                Dialogs();
                return;
            }
            Line(0, "=== " + (string.IsNullOrEmpty(page.Title) ? "(no title)" : page.Title) + " (" + TypeName(page) + ")" + Tags(chain) + " ===");
            Flyout(chain);
            var overlays = ScreenRegistry.Overlays.ToList();
            foreach (object overlay in overlays)
            {
                for (Element p = (overlay as Element)?.Parent; p != null; p = p.Parent)
                {
                    CollectNames(p);
                }
                Line(0, "--- over the page ---");
                Walk(overlay, 1, null);
            }
            if (overlays.Count > 0)
            {
                Line(0, "--- page ---");
            }
            CollectNames(page);
            foreach (object child in Children(page, s_unknown))
            {
                Walk(child, 0, null);
            }
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (toolbar.Count > 0)
            {
                var parts = new List<string>();
                foreach (ToolbarItem item in toolbar)
                {
                    var kind = ScreenRegistry.Find(item.GetType());
                    Nodes.Add(new ScreenNode { Element = item, Kind = kind, Text = item.Text });
                    parts.Add("[" + item.Text + "]" + (item.IsEnabled ? "" : " (disabled)"));
                }
                Line(0, "Toolbar: " + string.Join(" ", parts));
            }
            Dialogs();
        }

        void Dialogs()
        {
            foreach (PendingDialog d in HeadlessPlatform.Dialogs)
            {
                Line(0, "!! " + d.Kind + (string.IsNullOrEmpty(d.Title) ? "" : " " + ScreenKinds.Quote(d.Title)) + (string.IsNullOrEmpty(d.Message) ? "" : ": " + d.Message));
                Line(1, "answer: " + string.Join(" ", d.Buttons.Select(x => "[" + x + "]")));
            }
        }

        static string Tags(IReadOnlyList<Page> chain)
        {
            var tags = new List<string>();
            Page main = HeadlessPlatform.Application?.MainPage;
            int modals = main?.Navigation.ModalStack.Count ?? 0;
            if (modals > 0)
            {
                tags.Add("modal " + modals);
            }
            foreach (Page p in chain)
            {
                switch (p)
                {
                    case NavigationPage nav:
                        tags.Add("nav " + nav.Navigation.NavigationStack.Count);
                        break;
                    case Shell shell:
                        tags.Add("shell " + shell.CurrentState?.Location);
                        break;
                    case MultiPage<Page> multi:
                        tags.Add("tab " + (multi.Children.IndexOf(multi.CurrentPage) + 1) + "/" + multi.Children.Count);
                        break;
                }
            }
            if (chain.Any(p => p.IsBusy))
            {
                tags.Add("busy");
            }
            return tags.Count == 0 ? "" : " [" + string.Join(", ", tags) + "]";
        }

        void Flyout(IReadOnlyList<Page> chain)
        {
            if (chain.OfType<Shell>().FirstOrDefault() is Shell shell)
            {
                bool open = shell.FlyoutIsPresented;
                if (open)
                {
                    Line(0, "--- flyout (open; `back` closes it) ---");
                    if (shell.FlyoutHeader is View header)
                    {
                        Walk(header, 1, null);
                    }
                    if (shell.FlyoutContent is View content)
                    {
                        Walk(content, 1, null);
                    }
                }
                foreach (Element element in ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g))
                {
                    bool menu = element is MenuItem || element.GetType().Name == "MenuShellItem";
                    string title = element is MenuItem mi ? mi.Text : ((BaseShellItem)element).Title;
                    bool current = element == shell.CurrentItem || element == shell.CurrentItem?.CurrentItem || element == shell.CurrentItem?.CurrentItem?.CurrentItem;
                    var node = new ScreenNode
                    {
                        Element = element,
                        Text = title,
                        Kind = new ScreenKind { Tap = o => Select(shell, (Element)o) },
                    };
                    FlyoutItems.Add(node);
                    if (open)
                    {
                        Nodes.Add(node);
                        Line(1, (current ? "*" : "") + (menu ? "menu " : "item ") + ScreenKinds.Quote(title));
                    }
                }
                if (open)
                {
                    Line(0, "--- page ---");
                }
            }
            else if (chain.OfType<FlyoutPage>().FirstOrDefault() is FlyoutPage flyoutPage && flyoutPage.IsPresented)
            {
                Line(0, "--- flyout (open; `back` closes it) ---");
                CollectNames(flyoutPage.Flyout);
                foreach (object child in Children(flyoutPage.Flyout, s_unknown))
                {
                    Walk(child, 1, null);
                }
                Line(0, "--- page ---");
            }
        }

        static bool Select(Shell shell, Element element)
        {
            ((IShellController)shell).OnFlyoutItemSelected(element);
            shell.FlyoutIsPresented = false;
            return true;
        }

        void Line(int depth, string text)
        {
            if (_rowParts != null)
            {
                _rowParts.Add(text);
                return;
            }
            _text.Append(' ', depth * 2).Append(text).Append('\n');
        }

        void Walk(object element, int depth, ScreenNode parent)
        {
            if (element == null || (element is VisualElement ve && !ve.IsVisible))
            {
                return;
            }
            ScreenKind kind = ScreenRegistry.Find(element.GetType()) ?? s_unknown;
            if (kind.Hidden || (kind.IsShown != null && !Safe(() => kind.IsShown(element), true)))
            {
                return;
            }
            if (element is Element el)
            {
                CollectNames(el);
            }
            var node = new ScreenNode { Element = element, Kind = kind, Parent = parent, Name = _names.TryGetValue(element, out string n) ? n : null };
            node.Text = kind.Text == null ? null : Safe(() => kind.Text(element), null);
            node.Key = kind.Key == null ? null : Safe(() => kind.Key(element), null);
            Nodes.Add(node);
            bool tappable = HasTaps(element);
            int childDepth = depth;
            // A picture loaded from a URL (a photo being viewed) is content, not decoration: it gets its line.
            if (!kind.Quiet || node.Name != null || tappable || (element is Image image && image.Source is UriImageSource))
            {
                Line(depth, _rowParts != null ? Part(node, tappable) : Format(node, tappable));
                childDepth++;
            }
            if (kind.Rows != null)
            {
                Rows(node, childDepth);
            }
            foreach (object child in Children(element, kind))
            {
                Walk(child, childDepth, node);
            }
        }

        void Rows(ScreenNode list, int depth)
        {
            var rows = Safe(() => list.Kind.Rows(list.Element).ToList(), new List<ScreenRow>());
            int shown = 0;
            foreach (ScreenRow row in rows)
            {
                // Rows after the fiftieth get neither a line nor a node here, only a count of how
                // many are left, whereas a device shows every row of the list as it is scrolled
                // into view.
                if (shown++ == MaxRows)
                {
                    Line(depth, "... " + (rows.Count - MaxRows) + " more rows");
                    break;
                }
                var node = new ScreenNode { Element = row.View ?? row.Item, Parent = list, List = list, RowIndex = row.Index };
                Nodes.Add(node);
                var saved = _rowParts;
                _rowParts = new List<string>();
                if (row.View != null)
                {
                    Walk(row.View, 0, node);
                }
                string summary = _rowParts.Count > 0 ? string.Join("  ", _rowParts) : ScreenKinds.Quote(row.Item?.ToString());
                _rowParts = saved;
                Line(depth, row.Index < 0 ? "-- " + summary : (row.Selected ? "*" : " ") + "[" + row.Index + "] " + summary);
            }
        }

        static IEnumerable<object> Children(object element, ScreenKind kind)
        {
            if (kind.Children != null)
            {
                return Safe(() => kind.Children(element).ToList(), new List<object>());
            }
            return element is IElementController ec ? ec.LogicalChildren.Cast<object>().ToList() : new List<object>();
        }

        static string Format(ScreenNode node, bool tappable)
        {
            string describe = Describe(node);
            return TypeName(node.Element) + (node.Name == null ? "" : " #" + node.Name) + (describe.Length == 0 ? "" : " " + describe) +
                   (tappable ? " [tap]" : "") + (node.Element is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "");
        }

        // Inside a list row: just the values, so each row stays one line.
        static string Part(ScreenNode node, bool tappable)
        {
            string describe = Describe(node);
            if (describe.Length == 0)
            {
                describe = node.Kind.Quiet ? "" : TypeName(node.Element);
            }
            return (describe + (tappable ? " [tap]" : "")).Trim();
        }

        static string Describe(ScreenNode node)
        {
            if (node.Kind.Describe != null)
            {
                return Safe(() => node.Kind.Describe(node.Element), "(error)") ?? "";
            }
            return node.Kind.Text != null ? ScreenKinds.Quote(node.Text) : "";
        }

        internal static bool HasTaps(object element) => element is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        internal static string TypeName(object o)
        {
            string name = o.GetType().Name;
            int tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        // x:Name: from each XAML root's NameScope, then from the fields of pages and XAML roots (code-built views).
        void CollectNames(Element element)
        {
            var scope = NameScope.GetNameScope(element) as NameScope;
            if ((scope == null && !(element is Page)) || !_scopes.Add(element))
            {
                return;
            }
            if (scope != null && s_names?.GetValue(scope) is Dictionary<string, object> names)
            {
                foreach (var pair in names)
                {
                    if (pair.Value != null && pair.Value != element)
                    {
                        _names.TryAdd(pair.Value, pair.Key);
                    }
                }
            }
            for (Type t = element.GetType(); t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<') && f.GetValue(element) is Element value && value != element)
                    {
                        _names.TryAdd(value, f.Name);
                    }
                }
            }
        }

        /// <summary>x:Name of an element, from the name scopes and fields of its ancestors; null when unnamed.</summary>
        internal static string NameOf(Element element)
        {
            var b = new ScreenBuilder();
            for (Element p = element.Parent; p != null; p = p.Parent)
            {
                b.CollectNames(p);
            }
            return b._names.TryGetValue(element, out string name) ? name : null;
        }

        static T Safe<T>(Func<T> f, T fallback)
        {
            try
            {
                return f();
            }
            catch (Exception ex)
            {
                ConsoleScreen.Say("! screen: " + ex.GetType().Name + ": " + ex.Message);
                return fallback;
            }
        }
    }
}
