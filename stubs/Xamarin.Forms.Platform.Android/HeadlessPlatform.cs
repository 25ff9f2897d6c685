// Stand-in for the page and dialog handling of Xamarin.Forms.Platform.Android (Platform, PopupManager): it tracks the
// shown pages, marks them IsPlatformEnabled, sends Appearing/Disappearing, creates the current Shell content page,
// keeps DisplayAlert/DisplayActionSheet/DisplayPromptAsync requests until the console answers them, and handles back.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An alert, action sheet or prompt waiting for the user.</summary>
    public sealed class PendingDialog
    {
        readonly Action<string> _resolve;

        internal PendingDialog(string kind, string title, string message, IReadOnlyList<string> buttons, Action<string> resolve)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            _resolve = resolve;
        }

        /// <summary>"Alert", "Action sheet" or "Prompt".</summary>
        public string Kind { get; }
        /// <summary>The title.</summary>
        public string Title { get; }
        /// <summary>The message.</summary>
        public string Message { get; }
        /// <summary>The buttons, in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        internal void Resolve(string answer) => _resolve(answer);
    }

    /// <summary>Plays the renderer's part for pages and dialogs.</summary>
    public static class HeadlessPlatform
    {
        static readonly object s_subscriber = new object();
        static readonly List<PendingDialog> s_dialogs = new List<PendingDialog>();
        static readonly HashSet<Shell> s_shells = new HashSet<Shell>();
        static HashSet<Page> s_enabled = new HashSet<Page>();
        static List<Page> s_visible = new List<Page>();
        static bool s_scheduled;

        /// <summary>The application on screen.</summary>
        public static Application Application { get; private set; }

        /// <summary>The activity showing it.</summary>
        public static Activity Activity { get; private set; }

        /// <summary>Raised on the main looper when the shown page or the open dialogs change.</summary>
        public static event Action Changed;

        /// <summary>The shown pages, from the outermost container to the page in front.</summary>
        public static IReadOnlyList<Page> VisiblePages => s_visible;

        /// <summary>The page in front.</summary>
        public static Page CurrentPage => s_visible.LastOrDefault();

        /// <summary>The open dialogs, oldest first (the last one is on top).</summary>
        public static IReadOnlyList<PendingDialog> Dialogs
        {
            get
            {
                lock (s_dialogs)
                {
                    return s_dialogs.ToList();
                }
            }
        }

        internal static void Attach(Application application, Activity activity)
        {
            Application = application;
            Activity = activity;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Schedule();
                }
            };
            application.ModalPushed += (s, e) => Schedule();
            application.ModalPopped += (s, e) => Schedule();
            application.DescendantAdded += (s, e) => Schedule();
            application.DescendantRemoved += (s, e) => Schedule();
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, a) =>
            {
                var buttons = a.Accept != null ? new[] { a.Accept, a.Cancel } : new[] { a.Cancel };
                Open(new PendingDialog("Alert", a.Title, a.Message, buttons, answer => a.SetResult(a.Accept != null && answer == a.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = new List<string>();
                if (a.Destruction != null) buttons.Add(a.Destruction);
                buttons.AddRange(a.Buttons.Where(b => b != null));
                if (a.Cancel != null) buttons.Add(a.Cancel);
                Open(new PendingDialog("Action sheet", a.Title, null, buttons, answer => a.SetResult(answer)));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName, (page, a) =>
            {
                string message = a.Message + (string.IsNullOrEmpty(a.InitialValue) ? "" : " [" + a.InitialValue + "]") +
                                 (string.IsNullOrEmpty(a.Placeholder) ? "" : " (" + a.Placeholder + ")");
                Open(new PendingDialog("Prompt", a.Title, message, new[] { a.Accept, a.Cancel },
                    answer => a.SetResult(answer == a.Cancel ? null : answer == a.Accept ? a.InitialValue : answer)));
            });
            // Pages appear once the activity is in front, as a renderer attaches them after OnResume.
            Schedule();
        }

        /// <summary>Answers the dialog on top with a button text (a prompt takes its text or a button);
        /// false when no dialog is open or no button matches.</summary>
        public static bool Answer(string text)
        {
            PendingDialog dialog;
            lock (s_dialogs)
            {
                dialog = s_dialogs.LastOrDefault();
            }
            if (dialog == null)
            {
                return false;
            }
            string button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null && dialog.Kind != "Prompt")
            {
                return false;
            }
            lock (s_dialogs)
            {
                s_dialogs.Remove(dialog);
            }
            dialog.Resolve(button ?? text);
            Changed?.Invoke();
            return true;
        }

        /// <summary>The back button: the top modal page, else the main page, may take it; an unhandled back on a
        /// modal page pops it. False when nothing took it (the activity then finishes).</summary>
        public static bool SendBackButtonPressed()
        {
            Page main = Application?.MainPage;
            if (main == null)
            {
                return false;
            }
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                Page top = modals[modals.Count - 1];
                if (!top.SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
                return true;
            }
            return main.SendBackButtonPressed();
        }

        /// <summary>Brings the page bookkeeping up to date now (main looper only).</summary>
        public static void Update()
        {
            s_scheduled = false;
            Page main = Application?.MainPage;
            var live = new HashSet<Page>();
            var visible = new List<Page>();
            if (main != null)
            {
                Collect(main, live);
                var modals = main.Navigation.ModalStack;
                foreach (Page modal in modals)
                {
                    Collect(modal, live);
                }
                Chain(modals.Count > 0 ? modals[modals.Count - 1] : main, visible);
            }
            foreach (Page page in live.Where(p => !s_enabled.Contains(p)))
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
            }
            foreach (Page page in s_enabled.Where(p => !live.Contains(p)))
            {
                ((IVisualElementController)page).IsPlatformEnabled = false;
            }
            s_enabled = live;
            var old = s_visible;
            s_visible = visible;
            for (int i = old.Count - 1; i >= 0; i--)
            {
                if (!visible.Contains(old[i]))
                {
                    old[i].SendDisappearing();
                }
            }
            foreach (Page page in visible.Where(p => !old.Contains(p)))
            {
                page.SendAppearing();
            }
            if (!old.SequenceEqual(visible))
            {
                Changed?.Invoke();
            }
        }

        static void Schedule()
        {
            if (!s_scheduled)
            {
                s_scheduled = true;
                new Handler(Looper.MainLooper).Post(Update);
            }
        }

        static void Open(PendingDialog dialog)
        {
            lock (s_dialogs)
            {
                s_dialogs.Add(dialog);
            }
            if (Looper.MainLooper.IsCurrentThread)
            {
                Changed?.Invoke();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(() => Changed?.Invoke());
            }
        }

        // Pages that have a renderer on a device: everything in the stacks under the main page and the modals.
        static void Collect(Page page, HashSet<Page> live)
        {
            if (page == null || !live.Add(page))
            {
                return;
            }
            switch (page)
            {
                case NavigationPage nav:
                    foreach (Page p in nav.Navigation.NavigationStack)
                    {
                        Collect(p, live);
                    }
                    break;
                case Shell shell:
                    Watch(shell);
                    ShellSection section = shell.CurrentItem?.CurrentItem;
                    Collect(shell.CurrentPage, live);
                    if (section != null)
                    {
                        foreach (Page p in section.Stack.Where(p => p != null))
                        {
                            Collect(p, live);
                        }
                    }
                    break;
                case FlyoutPage flyout:
                    Collect(flyout.Flyout, live);
                    Collect(flyout.Detail, live);
                    break;
                case MultiPage<Page> multi:
                    foreach (Page p in multi.Children)
                    {
                        Collect(p, live);
                    }
                    break;
            }
        }

        // The pages in front, outermost first.
        static void Chain(Page page, List<Page> chain)
        {
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    NavigationPage nav => nav.CurrentPage,
                    Shell shell => shell.CurrentPage,
                    FlyoutPage flyout => flyout.Detail,
                    MultiPage<Page> multi => multi.CurrentPage,
                    _ => null,
                };
            }
        }

        // No renderer creates a ShellContent's page: create the current one, after which Shell.CurrentPage is set.
        static void Watch(Shell shell)
        {
            if (s_shells.Add(shell))
            {
                shell.Navigated += (s, e) => Schedule();
                shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.FlyoutIsPresented))
                    {
                        Schedule();
                    }
                };
            }
            ShellContent content = shell.CurrentItem?.CurrentItem?.CurrentItem;
            if (content != null && ((IShellContentController)content).Page == null)
            {
                ((IShellContentController)content).GetOrCreateContent();
            }
        }
    }
}
