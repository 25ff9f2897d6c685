// Stand-in for the device's screen and finger: prints the page in front after each step and reads one command a line
// from standard input (type, tap, pick, select, toggle, answer, back, flyout, go, wait, print, quit, plus the commands
// registered through ScreenRegistry, e.g. scan, camera, network, notify). Commands run on the main looper; after each
// one the screen waits until the app is quiet (no due looper work, no async void handler running, no HTTP request in
// flight) before it prints.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Host;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The console screen.</summary>
    public sealed class ConsoleScreen
    {
        const string Help =
            "commands (names match x:Name, then a key such as a ControlKey, then visible text, then the kind (e.g. SfDatePicker);\n" +
            "quote a name with spaces; name@N takes the match in list/grid row N, else the N-th match):\n" +
            "  type <name> <text>        type into an Entry/Editor/SearchBar and press Enter\n" +
            "  tap <name or text>        tap a button, tappable view, toolbar/menu/swipe item, list row, or the open dialog's button\n" +
            "  doubletap <name or text>  double-tap a view (its gestures that need two taps)\n" +
            "  pick <name> <value>       Picker item (text or index), (Sf)DatePicker date, (Sf)TimePicker time, Slider/Stepper value;\n" +
            "                            an open SfDatePicker/SfTimePicker also takes `ok` or `cancel`\n" +
            "  select <list> <row>       select row N of a ListView/CollectionView/SfDataGrid\n" +
            "  toggle <name>             flip a Switch/CheckBox\n" +
            "  answer <button or text>   answer the open alert/action sheet (a prompt takes its text)\n" +
            "  back                      the back button\n" +
            "  flyout                    open the flyout\n" +
            "  go <flyout item>          choose a flyout item or menu item\n" +
            "  wait <ms>                 let the app run, printing changes\n" +
            "  print                     print the screen and the notifications\n" +
            "  quit                      end";

        static readonly object s_out = new object();
        static TextWriter s_writer = Console.Out;

        readonly TextReader _input;
        readonly bool _echo;
        volatile bool _busy = true;
        string _lastScreen;
        string _lastSignature;

        ConsoleScreen(TextReader input, bool echo)
        {
            _input = input;
            _echo = echo;
        }

        /// <summary>The running screen.</summary>
        public static ConsoleScreen Current { get; private set; }

        /// <summary>Longest wait, after a command, for the app to become quiet before printing.</summary>
        public int SettleTimeoutMs { get; set; } = 10000;

        /// <summary>Starts the screen: it prints the first screen, then reads commands on its own thread, and quits the
        /// main looper at `quit` or the end of input.</summary>
        public static ConsoleScreen Start(TextReader input, TextWriter output, bool echo)
        {
            s_writer = output;
            var screen = new ConsoleScreen(input, echo);
            Current = screen;
            AndroidDevice.Reported += line => Say("[device] " + line);
            Xamarin.Essentials.StandIn.DeviceHost.Activity += line => Say("[device] " + line);
            AndroidDevice.NotificationManager.Posted += (id, n, isNew) =>
            {
                if (isNew)
                {
                    Say("[notification " + id + "] " + n);
                }
            };
            AndroidDevice.NotificationManager.Cancelled += id => Say("[notification " + id + " removed]");
            Looper.UncaughtException += Crashed;
            new Handler(Looper.MainLooper).Post(screen.Watch);
            new Thread(screen.Drive) { IsBackground = true, Name = "console-screen" }.Start();
            return screen;
        }

        // An exception that escapes the app's code on the main thread: the line goes to the screen, the trace to stderr.
        static void Crashed(Exception ex)
        {
            Say("!! FATAL EXCEPTION in main (on a device the app would stop): " + ex.GetType().FullName + ": " + ex.Message);
            Console.Error.WriteLine(ex);
        }

        /// <summary>Prints a line.</summary>
        public static void Say(string line)
        {
            lock (s_out)
            {
                s_writer.WriteLine(line);
                s_writer.Flush();
            }
        }

        void Drive()
        {
            try
            {
                Settle();
                Print(PrintMode.Always);
                _busy = false;
                string line;
                while ((line = _input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    _busy = true;
                    if (_echo)
                    {
                        Say("> " + line);
                    }
                    string verb = First(line, out string rest).ToLowerInvariant();
                    if (verb == "quit")
                    {
                        break;
                    }
                    if (verb == "wait")
                    {
                        Wait(int.TryParse(rest, out int ms) ? ms : 1000);
                    }
                    else if (verb == "print")
                    {
                        Print(PrintMode.Always);
                        Notifications();
                    }
                    else
                    {
                        OnLooper(() => Execute(verb, rest));
                        Settle();
                        Print(PrintMode.AfterCommand);
                    }
                    _busy = false;
                }
            }
            catch (Exception ex)
            {
                Say("!! console screen: " + ex);
            }
            Looper.MainLooper.Quit();
        }

        // The app is quiet when, three checks in a row, the looper has nothing due, no HTTP request is in flight and
        // no async void handler is running (one waiting on an open dialog counts as done).
        void Settle()
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < 3 && clock.ElapsedMilliseconds < SettleTimeoutMs)
            {
                Thread.Sleep(50);
                bool idle = !Looper.MainLooper.IsBusy && NetworkActivity.InFlight == 0 &&
                            (Looper.MainLooper.PendingOperations <= 0 || HeadlessPlatform.Dialogs.Count > 0);
                quiet = idle ? quiet + 1 : 0;
            }
        }

        void Wait(int ms)
        {
            var clock = Stopwatch.StartNew();
            long lastPrint = 0;
            while (clock.ElapsedMilliseconds < ms)
            {
                Thread.Sleep((int)Math.Max(1, Math.Min(250, ms - clock.ElapsedMilliseconds)));
                if (clock.ElapsedMilliseconds - lastPrint >= 1000 && Print(PrintMode.IfChanged))
                {
                    lastPrint = clock.ElapsedMilliseconds;
                }
            }
            Settle();
            Print(PrintMode.AfterCommand);
        }

        // Prints the screen when the page in front, the dialogs or the flyout changed while no command runs.
        void Watch()
        {
            if (!_busy && Signature() != _lastSignature)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    if (!_busy)
                    {
                        Print(PrintMode.IfChanged);
                    }
                });
            }
            new Handler(Looper.MainLooper).PostDelayed(Watch, 250);
        }

        static string Signature()
        {
            Page page = HeadlessPlatform.CurrentPage;
            var dialogs = HeadlessPlatform.Dialogs;
            bool flyout = HeadlessPlatform.VisiblePages.OfType<Shell>().Any(s => s.FlyoutIsPresented) ||
                          HeadlessPlatform.VisiblePages.OfType<FlyoutPage>().Any(f => f.IsPresented);
            return (page == null ? 0 : RuntimeHelpers.GetHashCode(page)) + "/" + dialogs.Count + "/" + flyout;
        }

        enum PrintMode
        {
            Always,
            AfterCommand,
            IfChanged,
        }

        bool Print(PrintMode mode)
        {
            string screen = null;
            string signature = null;
            OnLooper(() =>
            {
                screen = ScreenBuilder.Build().Text;
                signature = Signature();
            });
            if (screen == null)
            {
                return false;
            }
            lock (s_out)
            {
                _lastSignature = signature;
                if (screen == _lastScreen && mode != PrintMode.Always)
                {
                    if (mode == PrintMode.AfterCommand)
                    {
                        s_writer.WriteLine("(screen unchanged)");
                    }
                    return false;
                }
                _lastScreen = screen;
                s_writer.Write(screen);
                s_writer.Flush();
                return true;
            }
        }

        static void Notifications()
        {
            var active = AndroidDevice.NotificationManager.ActiveNotifications;
            Say(active.Count == 0 ? "Notifications: none" : "Notifications:");
            foreach (var n in active)
            {
                Say("  [" + n.Id + "] " + n.Notification + (n.Foreground ? " (foreground service)" : ""));
            }
        }

        static void OnLooper(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                bool posted = new Handler(Looper.MainLooper).Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Crashed(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                if (posted)
                {
                    done.Wait();
                }
            }
        }

        // Runs a command on the main looper.
        static void Execute(string verb, string rest)
        {
            if (ScreenRegistry.TryGetCommand(verb, out var command))
            {
                if (!command.Run(rest))
                {
                    Say("usage: " + command.Usage);
                }
                return;
            }
            bool dialogOpen = HeadlessPlatform.Dialogs.Count > 0;
            switch (verb)
            {
                case "answer":
                    if (!HeadlessPlatform.Answer(Unquote(rest)))
                    {
                        Say(dialogOpen ? "! no button " + ScreenKinds.Quote(rest) + " in the open dialog" : "! no dialog is open");
                    }
                    return;
                case "tap":
                case "doubletap":
                    if (dialogOpen)
                    {
                        if (!HeadlessPlatform.Answer(Unquote(rest)))
                        {
                            Say("! a dialog is open: tap one of its buttons or `answer` it");
                        }
                        return;
                    }
                    Tap(rest, verb == "doubletap" ? 2 : 1);
                    return;
                case "type":
                case "pick":
                case "select":
                case "toggle":
                case "back":
                case "flyout":
                case "go":
                    if (dialogOpen)
                    {
                        Say("! a dialog is open: answer it first");
                        return;
                    }
                    break;
                default:
                    Say(Help + string.Concat(ScreenRegistry.CommandUsages.Select(u => "\n  " + u)));
                    return;
            }
            string name = First(rest, out string value);
            switch (verb)
            {
                case "type":
                    Act(name, n => n.Kind?.Type, (k, e) => k.Type(e, Unquote(value)), "type into");
                    break;
                case "pick":
                    Act(name, n => n.Kind?.Pick, (k, e) => k.Pick(e, Unquote(value)), "pick in");
                    break;
                case "select":
                    Act(name, n => n.Kind?.Select, (k, e) => k.Select(e, value), "select in");
                    break;
                case "toggle":
                    Act(name, n => n.Kind?.Toggle, (k, e) => k.Toggle(e), "toggle");
                    break;
                case "back":
                    Back();
                    break;
                case "flyout":
                    OpenFlyout();
                    break;
                case "go":
                    Go(Unquote(rest));
                    break;
            }
        }

        static void Act(string query, Func<ScreenNode, Delegate> handler, Func<ScreenKind, object, bool> run, string what)
        {
            var screen = ScreenBuilder.Build();
            ScreenNode node = Find(screen.Nodes, query, n => handler(n) != null);
            if (node == null)
            {
                Say("! nothing to " + what + " matches " + ScreenKinds.Quote(query));
            }
            else if (!run(node.Kind, node.Element))
            {
                Say("! can't " + what + " " + ScreenBuilder.TypeName(node.Element));
            }
        }

        static void Tap(string query, int taps)
        {
            var screen = ScreenBuilder.Build();
            ScreenNode node = Find(screen.Nodes, Unquote(query), null);
            if (node == null)
            {
                Say("! nothing matches " + ScreenKinds.Quote(query));
                return;
            }
            for (ScreenNode n = node; n != null; n = n.Parent)
            {
                if (n.RowIndex >= 0 && n.List?.Kind?.Select != null)
                {
                    n.List.Kind.Select(n.List.Element, n.RowIndex.ToString());
                    return;
                }
                if (n.Kind?.Tap != null)
                {
                    n.Kind.Tap(n.Element);
                    return;
                }
                if (ScreenBuilder.HasTaps(n.Element))
                {
                    var view = (View)n.Element;
                    if (!view.IsEnabled)
                    {
                        Say("! " + ScreenBuilder.TypeName(view) + " is disabled");
                        return;
                    }
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => Math.Max(1, t.NumberOfTapsRequired) == taps).ToList())
                    {
                        tap.SendTapped(view);
                    }
                    return;
                }
            }
            Say("! nothing happens: " + ScreenBuilder.TypeName(node.Element) + " isn't tappable");
        }

        static void Back()
        {
            foreach (Page page in HeadlessPlatform.VisiblePages)
            {
                if (page is Shell shell && shell.FlyoutIsPresented)
                {
                    shell.FlyoutIsPresented = false;
                    return;
                }
                if (page is FlyoutPage flyout && flyout.IsPresented)
                {
                    flyout.IsPresented = false;
                    return;
                }
            }
            if (AndroidDevice.CurrentActivity is global::Android.App.Activity activity)
            {
                activity.OnBackPressed();
            }
        }

        static void OpenFlyout()
        {
            foreach (Page page in HeadlessPlatform.VisiblePages)
            {
                if (page is Shell shell)
                {
                    shell.FlyoutIsPresented = true;
                    return;
                }
                if (page is FlyoutPage flyout)
                {
                    flyout.IsPresented = true;
                    return;
                }
            }
            Say("! this page has no flyout");
        }

        static void Go(string title)
        {
            var items = ScreenBuilder.Build().FlyoutItems;
            ScreenNode node = items.FirstOrDefault(n => string.Equals(n.Text, title, StringComparison.OrdinalIgnoreCase)) ??
                              items.FirstOrDefault(n => n.Text != null && n.Text.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0);
            if (node == null)
            {
                Say(items.Count == 0 ? "! no flyout items" : "! no flyout item " + ScreenKinds.Quote(title) + "; items: " + string.Join(" | ", items.Select(n => n.Text)));
                return;
            }
            node.Kind.Tap(node.Element);
        }

        // x:Name (exact, then ignoring case), then visible text (equal, then contained, ignoring case). A node that
        // can't do the action stands for the first node inside it that can. "name@N" takes the N-th match.
        static ScreenNode Find(List<ScreenNode> nodes, string query, Func<ScreenNode, bool> can)
        {
            int nth = 0;
            Match m = Regex.Match(query, @"^(.*)@(\d+)$");
            if (m.Success)
            {
                query = m.Groups[1].Value.Trim();
                nth = int.Parse(m.Groups[2].Value);
            }
            var levels = new Func<ScreenNode, bool>[]
            {
                n => n.Name == query,
                n => string.Equals(n.Name, query, StringComparison.OrdinalIgnoreCase),
                n => string.Equals(n.Key, query, StringComparison.OrdinalIgnoreCase),
                n => string.Equals(n.Text?.Trim(), query, StringComparison.OrdinalIgnoreCase),
                n => n.Text != null && n.Text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0,
                n => n.Element != null && string.Equals(ScreenBuilder.TypeName(n.Element), query, StringComparison.OrdinalIgnoreCase),
            };
            foreach (var level in levels)
            {
                var found = nodes.Where(level).Select(n => Resolve(nodes, n, can)).Where(n => n != null).Distinct().ToList();
                if (found.Count > 0)
                {
                    ScreenNode inRow = m.Success ? found.FirstOrDefault(n => RowOf(n) == nth) : null;
                    if (inRow != null)
                    {
                        return inRow;
                    }
                    if (nth >= found.Count)
                    {
                        Say("! only " + found.Count + " match(es) for " + ScreenKinds.Quote(query) + "; using the last");
                    }
                    return found[Math.Min(nth, found.Count - 1)];
                }
            }
            return null;
        }

        static ScreenNode Resolve(List<ScreenNode> nodes, ScreenNode node, Func<ScreenNode, bool> can)
        {
            if (can == null || can(node))
            {
                return node;
            }
            return nodes.Skip(nodes.IndexOf(node) + 1).FirstOrDefault(n => can(n) && IsInside(n, node));
        }

        static int RowOf(ScreenNode node)
        {
            for (ScreenNode n = node; n != null; n = n.Parent)
            {
                if (n.RowIndex >= 0)
                {
                    return n.RowIndex;
                }
            }
            return -1;
        }

        static bool IsInside(ScreenNode node, ScreenNode ancestor)
        {
            for (ScreenNode p = node.Parent; p != null; p = p.Parent)
            {
                if (p == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        static string First(string text, out string rest)
        {
            text = text.Trim();
            if (text.StartsWith("\"", StringComparison.Ordinal))
            {
                int end = text.IndexOf('"', 1);
                if (end > 0)
                {
                    rest = text.Substring(end + 1).Trim();
                    return text.Substring(1, end - 1);
                }
            }
            int space = text.IndexOfAny(new[] { ' ', '\t' });
            rest = space < 0 ? "" : text.Substring(space + 1).Trim();
            return space < 0 ? text : text.Substring(0, space);
        }

        internal static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
