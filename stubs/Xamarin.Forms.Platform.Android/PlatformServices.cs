// Stand-in for Xamarin.Forms.Platform.Android's platform services (AndroidPlatformServices, ticker, device info, system
// resources): BeginInvokeOnMainThread, timers and animation ticks run on Android's main looper.
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Device services for Xamarin.Forms, routed to the main looper.</summary>
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// Always Light in this stub, whatever the system is set to, unlike Xamarin.Forms on
        /// Android, which reads the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(global::Android.App.Application.Context.FilesDir.AbsolutePath);

        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            void Tick()
            {
                if (callback())
                {
                    handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
                }
            }
            handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => AndroidDevice.CurrentActivity?.Finish();

        /// <summary>
        /// Every native view measures 100 by 40 here (narrower if the width constraint is smaller),
        /// unlike Xamarin.Forms on Android, which measures the view's native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : Math.Min(100, widthConstraint), 40));
    }

    /// <summary>Animation ticks every 16 ms on the main looper.</summary>
    sealed class LooperTicker : Ticker
    {
        int _generation;

        protected override void EnableTimer()
        {
            int generation = ++_generation;
            var handler = new Handler(Looper.MainLooper);
            void Tick()
            {
                if (generation == _generation)
                {
                    SendSignals();
                    handler.PostDelayed(Tick, 16);
                }
            }
            handler.PostDelayed(Tick, 16);
        }

        protected override void DisableTimer() => _generation++;
    }

    /// <summary>A landscape 1280x800 dp tablet.</summary>
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Landscape;
        }

        /// <summary>
        /// The screen size and scale are fixed in this stub, unlike Xamarin.Forms on Android, which
        /// reads them from the device's display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1920, 1200);

        public override Size ScaledScreenSize => new Size(1280, 800);

        public override double ScalingFactor => 1.5;
    }

    /// <summary>The Device.Styles the Android platform provides.</summary>
    sealed class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                dictionary[key] = style;
            }
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    /// <summary>The app's isolated storage: a folder in its files directory.</summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStorage(string root)
        {
            _root = root;
        }

        string P(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(P(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
    }

    /// <summary>Counts HTTP requests in flight (from the runtime's System.Net.Http events), so the console screen
    /// can wait for the app's calls to come back before it prints.</summary>
    public sealed class NetworkActivity : EventListener
    {
        static int s_inFlight;
        static NetworkActivity s_listener;

        /// <summary>HTTP requests started and not yet finished.</summary>
        public static int InFlight => Math.Max(0, Volatile.Read(ref s_inFlight));

        internal static void Start() => s_listener ??= new NetworkActivity();

        /// <summary>Listens to System.Net.Http.</summary>
        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            if (eventSource.Name == "System.Net.Http")
            {
                EnableEvents(eventSource, EventLevel.Informational);
            }
        }

        /// <summary>Counts RequestStart and RequestStop.</summary>
        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (eventData.EventName == "RequestStart")
            {
                Interlocked.Increment(ref s_inFlight);
            }
            else if (eventData.EventName == "RequestStop")
            {
                Interlocked.Decrement(ref s_inFlight);
            }
        }
    }
}
