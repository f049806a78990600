// Stand-in for Xamarin.Forms' Android platform start-up (Xamarin.Forms.Platform.Android):
// Forms.Init installs the platform services Xamarin.Forms needs on this host, and
// FormsAppCompatActivity.LoadApplication hosts the application on the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            Screen screen = Screen.Current;
            Device.PlatformServices = new AndroidPlatformServices(screen);
            Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics);
            // Always a phone here, where Xamarin.Forms picks Tablet when the screen's smallest
            // width is 600dp or more; the flow direction below is fixed too, where Xamarin.Forms
            // reads the device's layout direction.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient s_http = new HttpClient();
            private readonly Screen _screen;

            public AndroidPlatformServices(Screen screen) => _screen = screen;

            public bool IsInvokeRequired => !_screen.Looper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light, where Xamarin.Forms reads the device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _screen.Looper.Post(_ => action(), null);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => _screen.Looper.StartTimer(interval, callback);

            /// <summary>Nothing is opened here: the screen shows one line instead.</summary>
            public void OpenUriAction(Uri uri) => _screen.Notify("Opened " + uri);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// Fixed sizes that ignore targetElementType and useOldSizes, both of which change the
            /// result in Xamarin.Forms.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>A text screen draws nothing, so every native view asks for the same small box.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));

            /// <summary>Animations have nothing to draw here, so they finish at once (as with animations off).</summary>
            public Ticker CreateTicker() => new NoAnimationTicker();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_http.GetStreamAsync(uri, cancellationToken);

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => GetHash(input);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            public void QuitApplication() => _screen.Quit();
        }

        /// <summary>The app's private files (UriImageSource's cache), under $CYRETO_DATA_DIR/files.</summary>
        private sealed class AppStorage : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(Screen.DataFolder, "files", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private sealed class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            private readonly Android.Util.DisplayMetrics _metrics;

            public AndroidDeviceInfo(Android.Util.DisplayMetrics metrics) => _metrics = metrics;

            public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);

            public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);

            public override double ScalingFactor => _metrics.Density;
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Empty, whereas Xamarin.Forms fills it with the Device.Styles entries (TitleStyle,
            /// BodyStyle and the rest), so those keys find no value here.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties, kept in $CYRETO_DATA_DIR/properties.json.</summary>
        private sealed class PropertiesDeserializer : IDeserializer
        {
            private static string FilePath => Path.Combine(Screen.DataFolder, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var properties = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    // Only strings, booleans and numbers come back; a whole number returns as long
                    // (an int 5 reads back as long 5), and arrays and objects as null, where
                    // Xamarin.Forms keeps each value's type.
                    foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                    {
                        properties[pair.Key] = pair.Value.ValueKind switch
                        {
                            JsonValueKind.String => pair.Value.GetString(),
                            JsonValueKind.True => true,
                            JsonValueKind.False => false,
                            JsonValueKind.Number => pair.Value.TryGetInt64(out long l) ? l : pair.Value.GetDouble(),
                            _ => null
                        };
                    }
                }
                return Task.FromResult<IDictionary<string, object>>(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Screen.DataFolder);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
                return Task.CompletedTask;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Screen.Current.Host(application);
        }

        /// <summary>
        /// No Resume is sent when the activity returns, where Xamarin.Forms raises the
        /// application's OnResume after a sleep.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        /// <summary>The page gets the back key first (as Xamarin.Forms' platform hands it on).</summary>
        public override void OnBackPressed()
        {
            if (!Screen.Current.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }
}
