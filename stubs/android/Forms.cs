// Stand-in for Xamarin.Forms.Platform.Android's start-up (Forms.Init): installs a headless
// Device.PlatformServices on the device's UI looper, with Device.Info for a phone screen, idiom
// Phone, RuntimePlatform Android, and the system resources Application wants.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            typeof(Device).GetProperty(nameof(Device.Idiom)).SetValue(null, TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These sizes are fixed to a 1080x1920 phone at scale 3, unlike Xamarin.Forms, which reads
        /// the real display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class AndroidTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            Tick();
        }

        protected override void DisableTimer() => enabled = false;

        void Tick()
        {
            if (!enabled) return;
            SendSignals();
            Looper.MainLooper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
        }
    }

    /// <summary>The app's private storage (Forms keeps its image cache there), in the temp folder.</summary>
    class AppStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "telteBex-storage");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly Dictionary<NamedSize, double> sizes = new Dictionary<NamedSize, double>
        {
            { NamedSize.Default, 14 }, { NamedSize.Micro, 10 }, { NamedSize.Small, 14 }, { NamedSize.Medium, 17 },
            { NamedSize.Large, 22 }, { NamedSize.Body, 16 }, { NamedSize.Header, 96 }, { NamedSize.Title, 24 },
            { NamedSize.Subtitle, 16 }, { NamedSize.Caption, 12 }
        };

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public OSAppTheme RequestedTheme =>
            (Context.DeviceResources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => sizes[size];

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is not passed on, so cancelling does not stop this download.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// The URI is only recorded in Platform.Opened, unlike Xamarin.Forms, which starts an
        /// activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Platform.Android.Platform.Opened.Add(uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Run()
            {
                if (callback()) Looper.MainLooper.PostDelayed(Run, interval);
            }
            Looper.MainLooper.PostDelayed(Run, interval);
        }

        /// <summary>
        /// Only a flag is set, unlike Xamarin.Forms on Android, which finishes the activity.
        /// </summary>
        public void QuitApplication() => Platform.Android.Platform.Quit = true;

        /// <summary>
        /// Every view measures 40 high and at most 360 wide, unlike Xamarin.Forms, which measures
        /// the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));
    }
}
