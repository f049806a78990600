// Stand-in for Android's application model (Mono.Android): Context, Activity and its lifecycle,
// Intent and Bundle extras, Application.Context, PackageManager (reads the AndroidManifest.xml
// embedded in the head assembly) and the attributes the head uses. Activities run on the screen's
// UI thread (Android.Host.Screen), which plays the part of the activity manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        public virtual Resources Resources => App.Application.Context.Resources;

        public virtual string PackageName => App.Application.Context.PackageName;

        public virtual PackageManager PackageManager => App.Application.Context.PackageManager;

        public virtual void StartActivity(Intent intent) => Screen.Current.StartActivity(intent);
    }

    public class Intent
    {
        private Bundle _extras;

        /// <summary>
        /// The context argument is ignored and only the activity type is kept, whereas Android also
        /// records the package the context belongs to.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        /// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent PutExtras(Bundle extras)
        {
            _extras ??= new Bundle();
            _extras.PutAll(extras);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    /// <summary>Answers for the one installed package, from its AndroidManifest.xml.</summary>
    public class PackageManager
    {
        private static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
        private readonly PackageInfo _info;
        private readonly string _packageName;

        internal PackageManager(Assembly apk)
        {
            using Stream stream = apk.GetManifestResourceStream("AndroidManifest.xml")
                ?? throw new InvalidOperationException(apk.GetName().Name + " has no embedded AndroidManifest.xml");
            XElement manifest = XDocument.Load(stream).Root;
            _packageName = (string)manifest.Attribute("package");
            _info = new PackageInfo
            {
                VersionName = (string)manifest.Attribute(Ns + "versionName"),
                VersionCode = (int?)manifest.Attribute(Ns + "versionCode") ?? 0
            };
        }

        internal string PackageName => _packageName;

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Android throws PackageManager.NameNotFoundException for a package that is not
            // installed, while this stub throws InvalidOperationException.
            if (packageName != _packageName)
            {
                throw new InvalidOperationException("Package not installed: " + packageName);
            }
            return _info;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal Resources(Util.DisplayMetrics metrics)
        {
            DisplayMetrics = metrics;
        }

        public Util.DisplayMetrics DisplayMetrics { get; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out object value) ? value as string : null;

        public void PutAll(Bundle other)
        {
            foreach (KeyValuePair<string, object> pair in other._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }
    }
}

namespace Android.App
{
    /// <summary>The installed application: package, display and the static Context.</summary>
    public class Application : Content.Context
    {
        private readonly Resources _resources;
        private readonly PackageManager _packageManager;

        internal Application(Assembly apk, Util.DisplayMetrics metrics)
        {
            _resources = new Resources(metrics);
            _packageManager = new PackageManager(apk);
        }

        public static Content.Context Context { get; internal set; }

        public override Resources Resources => _resources;

        public override PackageManager PackageManager => _packageManager;

        public override string PackageName => _packageManager.PackageName;
    }

    public class Activity : Views.ContextThemeWrapper
    {
        public Activity() : base(null, 0)
        {
        }

        public Content.Intent Intent { get; internal set; }

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// OnCreate always gets a null saved state here, whereas Android passes the saved Bundle
        /// when it recreates an activity.
        /// </summary>
        internal void Create() => OnCreate(null);

        internal void Start() => OnStart();

        internal void Resume() => OnResume();

        internal void Pause() => OnPause();

        internal void Stop() => OnStop();

        internal void Destroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>The hardware back key; by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Pause, Stop and Destroy run at once on the calling thread, whereas on Android finish()
        /// only asks for this and the callbacks come later.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            Screen.Current.FinishActivity(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this re-bases the resource ids of library projects; an application alone,
        /// as here, keeps the ids it was built with.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
