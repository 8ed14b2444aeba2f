// Stand-in for the phone platform (part of stubs/VelriVan.Host): starts the app, sends the page
// lifecycle a phone sends, draws the top page as text and carries out typed taps. The tests drive
// the app through this class too. It holds no app logic.
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Acr.UserDialogs;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;

namespace VelriVan.Host
{
    public class Driver : IDisposable
    {
        static readonly FieldInfo hasAppeared = typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic);
        static int httpInFlight;

        readonly UiThread ui = new UiThread();
        readonly Dictionary<View, object> itemOf = new Dictionary<View, object>();
        // A switch with no x:Name goes by the text shown just before it, such as "with VAT?".
        readonly Dictionary<Switch, string> switchNames = new Dictionary<Switch, string>();
        string lastText;
        Page top;
        bool topIsModal;

        public App App { get; private set; }
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>The timers the app has running.</summary>
        public int Timers => ui.Run(() => ui.TimerCount);

        /// <summary>
        /// Starts a fresh app whose two service hosts both point at the given address.
        /// </summary>
        public Driver(string serverAddress)
        {
            WatchHttp();
            // The app's timers and requests run on the thread pool; a blocked caller must not starve them.
            ThreadPool.SetMinThreads(32, 32);
            ui.OnError = ex => { lock (Errors) Errors.Add(ex); };
            ui.Run(() =>
            {
                Device.PlatformServices = new HostPlatformServices(ui);
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                SecureStorage.RemoveAll();
                UserDialogs.Instance.Reset();
                VelriVan.App.MobilePortHost = serverAddress;
                VelriVan.App.BillingHost = serverAddress;
                App = new App();
                SyncLifecycle();
            });
            ui.AfterEach = SyncLifecycle;
            Settle();
        }

        /// <summary>The page on top: the last modal, else the navigation page's current page.</summary>
        Page TopPage(out bool modal)
        {
            var modals = App.MainPage.Navigation.ModalStack;
            modal = modals.Count > 0;
            if (modal)
                return modals[modals.Count - 1];
            return App.MainPage is NavigationPage navigation ? navigation.CurrentPage : App.MainPage;
        }

        /// <summary>
        /// As a phone does: the page that leaves the top gets Disappearing unless a modal was pushed
        /// over it, and the page that comes to the top gets Appearing.
        /// </summary>
        void SyncLifecycle()
        {
            if (App == null)
                return;
            var now = TopPage(out bool modal);
            if (now == top)
                return;
            var before = top;
            bool coveredByModal = before != null && !topIsModal && modal;
            top = now;
            topIsModal = modal;
            if (before != null && !coveredByModal)
                before.SendDisappearing();
            if (now is IMenuContainerPage container && container.ShowMenuAction == null)
            {
                container.ShowMenuAction = () =>
                {
                    container.SlideMenu.Parent = now;
                    container.SlideMenu.IsShown = true;
                };
                container.HideMenuAction = () => container.SlideMenu.IsShown = false;
            }
            hasAppeared.SetValue(now, false);
            now.SendAppearing();
        }

        static void WatchHttp()
        {
            Interlocked.Exchange(ref httpInFlight, 0);
            if (watching)
                return;
            watching = true;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref httpInFlight);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref httpInFlight);
                    }));
            }));
        }

        static bool watching;

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => next(value);
        }

        /// <summary>
        /// Waits until the app settles: no loading shown, no request out and the UI queue quiet
        /// (timers aside) for a moment; at most the given time.
        /// </summary>
        public void Settle(int maxMilliseconds = 20000)
        {
            var limit = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (limit.ElapsedMilliseconds < maxMilliseconds)
            {
                if (ui.Busy || Volatile.Read(ref httpInFlight) > 0 || UserDialogs.Instance.LoadingMessage != null)
                    quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 250)
                    return;
                Thread.Sleep(10);
            }
        }

        /// <summary>Carries out one command line and returns the screen after the app settles.</summary>
        public string Do(string line)
        {
            line = line.Trim();
            string verb = line.Split(' ', 2)[0];
            string rest = line.Length > verb.Length ? line.Substring(verb.Length + 1).Trim() : "";
            string answer = verb switch
            {
                "tap" => ui.Run(() => Tap(rest)),
                "type" => ui.Run(() => Assign(rest, (name, value) => Find<Entry>(e => e.Placeholder == name || e.StyleId == name, name, e => e.Text = value))),
                "enter" => ui.Run(() => Find<Entry>(e => e.Placeholder == rest || e.StyleId == rest, rest, e => e.SendCompleted())),
                "toggle" => ui.Run(() => Find<Switch>(s => switchNames[s] == rest, rest, s => s.IsToggled = !s.IsToggled)),
                "date" => ui.Run(() => Assign(rest, (name, value) => Find<DatePicker>(d => d.StyleId == name, name, d => d.Date = DateTime.Parse(value)))),
                "screen" => null,
                _ => "unknown command: " + verb
            };
            if (answer != null)
                return answer;
            Settle();
            return Screen();
        }

        static string Assign(string rest, Func<string, string, string> assign)
        {
            int eq = rest.IndexOf('=');
            if (eq < 0)
                return "expected NAME = VALUE";
            return assign(rest.Substring(0, eq).Trim(), rest.Substring(eq + 1).Trim());
        }

        string Find<T>(Func<T, bool> match, string name, Action<T> act) where T : VisualElement
        {
            var found = Visible().OfType<T>().FirstOrDefault(match);
            if (found == null)
                return "no such field: " + name;
            if (!found.IsEnabled)
                return "disabled: " + name;
            act(found);
            return null;
        }

        string Tap(string text)
        {
            var dialog = UserDialogs.Instance.OpenDialogs.LastOrDefault();
            if (dialog != null)
            {
                if (text == dialog.OkText || (dialog.CancelText != null && text == dialog.CancelText))
                {
                    dialog.Answer(text == dialog.OkText);
                    return null;
                }
                return "a dialog is open: tap " + dialog.OkText + (dialog.CancelText != null ? " or " + dialog.CancelText : "");
            }
            // The open slide menu lies over the page, so it takes the tap first.
            var visible = Visible().ToList();
            var target = visible.FirstOrDefault(e => Shows(e) == text && InMenu(e)) ?? visible.FirstOrDefault(e => Shows(e) == text);
            if (target == null)
                return "nothing shows: " + text;
            for (Element e = target; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                    return "disabled: " + text;
                // Only the first TapGestureRecognizer gets the tap, and its NumberOfTapsRequired
                // is not checked; on a device a recognizer needing two taps ignores a single one.
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return null;
                }
                if (e is Button button)
                {
                    button.SendClicked();
                    return null;
                }
                // The item is selected whatever the SelectionMode, while a CollectionView with
                // SelectionMode None selects nothing on a device.
                if (e is View root && e.Parent is SelectableItemsView items && itemOf.TryGetValue(root, out var item))
                {
                    items.SelectedItem = item;
                    return null;
                }
            }
            return "nothing takes a tap on: " + text;
        }

        /// <summary>What an element shows by itself, or null.</summary>
        static string Shows(Element e) => e switch
        {
            Label label => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text,
            Button button => button.Text,
            Image image => image.Source is FileImageSource file ? file.File : null,
            _ => null
        };

        /// <summary>The visible elements of the screen, in order: the top page, then the open slide menu.</summary>
        IEnumerable<Element> Visible()
        {
            itemOf.Clear();
            switchNames.Clear();
            var page = TopPage(out _);
            var list = new List<Element>();
            Walk(page, list);
            if (page is IMenuContainerPage container && container.SlideMenu != null && container.SlideMenu.IsShown)
                Walk(container.SlideMenu, list);
            return list;
        }

        void Walk(Element element, List<Element> list)
        {
            // Only IsVisible hides an element here; one with zero opacity, clipped or off the
            // screen still counts as shown.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            list.Add(element);
            if (element is Switch toggle)
                switchNames[toggle] = toggle.StyleId ?? lastText;
            lastText = Shows(element) ?? lastText;
            if (element is ItemsView items)
            {
                // Every item gets a fresh view from its template on each walk, as if the whole
                // list fit on the screen; a device creates and reuses item views as the list
                // scrolls.
                var views = new List<View>();
                foreach (var item in items.ItemsSource ?? Array.Empty<object>())
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    if (template?.CreateContent() is View view)
                    {
                        view.BindingContext = item;
                        view.Parent = items;
                        itemOf[view] = item;
                        views.Add(view);
                    }
                }
                if (views.Count == 0 && items.EmptyView is View empty)
                {
                    empty.Parent = items;
                    empty.BindingContext = items.BindingContext;
                    views.Add(empty);
                }
                else if (views.Count == 0 && items.EmptyView is string message)
                    views.Add(new Label { Text = message });
                foreach (var view in views)
                    Walk(view, list);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, list);
        }

        /// <summary>The screen as text: a line for each thing shown, a line for each list item.</summary>
        public string Screen()
        {
            return ui.Run(() =>
            {
                var text = new StringBuilder();
                var elements = Visible().ToList();
                var itemRoots = new HashSet<Element>(itemOf.Keys);
                StringBuilder item = null;
                Element itemRoot = null;
                foreach (var e in elements)
                {
                    if (itemRoot != null && !IsInside(e, itemRoot))
                    {
                        text.AppendLine("  * " + item.ToString().TrimEnd(' ', '|'));
                        itemRoot = null;
                    }
                    if (itemRoots.Contains(e))
                    {
                        itemRoot = e;
                        item = new StringBuilder();
                    }
                    if (e is SlideMenuView)
                        text.AppendLine("[slide menu]");
                    var shown = Describe(e);
                    if (string.IsNullOrWhiteSpace(shown))
                        continue;
                    if (itemRoot != null)
                        item.Append(shown.Replace("\r\n", " / ").Replace("\n", " / ")).Append(" | ");
                    else
                        text.AppendLine(shown.Replace("\r\n", "\n"));
                }
                if (itemRoot != null)
                    text.AppendLine("  * " + item.ToString().TrimEnd(' ', '|'));
                var dialogs = UserDialogs.Instance;
                if (dialogs.LoadingMessage != null)
                    text.AppendLine("[loading] " + dialogs.LoadingMessage);
                foreach (var dialog in dialogs.OpenDialogs)
                    text.AppendLine($"[{(dialog.CancelText == null ? "alert" : "confirm")}] {dialog.Title}: {dialog.Message} ({dialog.OkText}{(dialog.CancelText == null ? "" : ") (" + dialog.CancelText)})");
                if (dialogs.CurrentToast != null)
                    text.AppendLine("[toast] " + dialogs.CurrentToast.Message);
                return text.ToString();
            });
        }

        static bool InMenu(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is SlideMenuView)
                    return true;
            return false;
        }

        static bool IsInside(Element e, Element root)
        {
            for (; e != null; e = e.Parent)
                if (e == root)
                    return true;
            return false;
        }

        string Describe(Element e)
        {
            string disabled = e is VisualElement v && !v.IsEnabled ? " disabled" : "";
            switch (e)
            {
                case Entry entry:
                    return $"[{entry.Placeholder ?? entry.StyleId}: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text)}]{disabled}";
                case Button button:
                    return $"({button.Text}){disabled}";
                case Switch toggle:
                    return $"<{switchNames[toggle]}: {(toggle.IsToggled ? "on" : "off")}>";
                case DatePicker picker:
                    return $"<{picker.StyleId}: {picker.Date:yyyy-MM-dd}>";
                case ProgressBar bar:
                    return $"<progress {bar.Progress * 100:0}%>";
                case Frame frame when frame.Content == null:
                    return "(" + ColorName(frame.BackgroundColor) + ")";
                case Image image:
                    return image.Source is FileImageSource file ? $"<{file.File}>" : null;
                default:
                    return Shows(e);
            }
        }

        static string ColorName(Color color)
        {
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(Color) && f.Name != "Default" && f.Name != "Accent")
                .FirstOrDefault(f => (Color)f.GetValue(null) == color);
            return named?.Name ?? color.ToHex();
        }

        public void Dispose()
        {
            ui.Dispose();
        }
    }
}
