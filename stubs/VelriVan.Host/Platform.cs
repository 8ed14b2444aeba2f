// Stand-in for the phone platform's part of Xamarin.Forms: one UI thread with its queue and
// timers, and the IPlatformServices the app needs off a device.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelriVan.Host
{
    /// <summary>
    /// The UI thread: runs queued actions in order and the timers at their interval.
    /// </summary>
    public class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<(DateTime due, TimeSpan interval, Func<bool> callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly Thread thread;
        volatile bool stopped;
        int running;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>How many timers are running; read it on this thread.</summary>
        public int TimerCount => timers.Count;

        /// <summary>True while an action is queued or running; timers do not count.</summary>
        public bool Busy => queue.Count > 0 || Volatile.Read(ref running) > 0;

        public Action<Exception> OnError { get; set; }
        public Action AfterEach { get; set; }

        public override void Post(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public void Invoke(Action action)
        {
            if (!stopped)
                queue.Add(action);
        }

        public void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            Invoke(() => timers.Add((DateTime.UtcNow + interval, interval, callback)));
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public T Run<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Invoke(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception ex) { result.SetException(ex); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void Run(Action action) => Run(() => { action(); return true; });

        void Loop()
        {
            SetSynchronizationContext(this);
            while (!stopped)
            {
                var now = DateTime.UtcNow;
                var wait = timers.Count == 0 ? 50 : Math.Clamp((int)(timers.Min(t => t.due) - now).TotalMilliseconds, 0, 50);
                if (queue.TryTake(out var action, wait))
                {
                    Interlocked.Increment(ref running);
                    Execute(action);
                    Interlocked.Decrement(ref running);
                    continue;
                }
                now = DateTime.UtcNow;
                for (int i = 0; i < timers.Count && !stopped; i++)
                {
                    var timer = timers[i];
                    if (timer.due > now)
                        continue;
                    bool again = false;
                    Execute(() => again = timer.callback());
                    if (again)
                        timers[i] = (now + timer.interval, timer.interval, timer.callback);
                    else
                        timers.RemoveAt(i--);
                }
            }
        }

        void Execute(Action action)
        {
            try
            {
                action();
                AfterEach?.Invoke();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void Dispose()
        {
            stopped = true;
            queue.CompleteAdding();
            if (!IsCurrent)
                thread.Join(2000);
        }
    }

    /// <summary>
    /// What an Android device supplies to Xamarin.Forms, as far as the app uses it.
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        readonly UiThread ui;

        public HostPlatformServices(UiThread ui)
        {
            this.ui = ui;
        }

        public bool IsInvokeRequired => !ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here, while on Android it follows the device's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Invoke(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.AddTimer(interval, callback);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 22,
            _ => 14
        };

        /// <summary>
        /// Every view measures 0 by 0 here, unlike Android, which measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("the host loads no remote streams");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("the app keeps no files");

        /// <summary>
        /// This does nothing with the URI, whereas Android hands it to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication()
        {
        }

        class HostTicker : Ticker
        {
            /// <summary>
            /// The ticker's EnableTimer and DisableTimer do nothing, so it never sends signals and
            /// Forms animations never advance, whereas Android drives them from its frame
            /// callbacks.
            /// </summary>
            protected override void DisableTimer()
            {
            }

            protected override void EnableTimer()
            {
            }
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
