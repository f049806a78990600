/*
 * Supplies the app's version to shared code as IAppVersion through DependencyService. Both methods
 * read the current package's info from the application context. GetVersion returns the version
 * name, and GetBuild returns the version code as text.
 */
using Android.App;
using Android.Content.PM;
using CyreTo.Contracts.Services.General;

[assembly: Xamarin.Forms.Dependency(typeof(CyreTo.Droid.Version_Android))]

namespace CyreTo.Droid
{
    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            var context = Application.Context;
            PackageManager manager = context.PackageManager;
            var info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }
        public string GetBuild()
        {
            var context = Application.Context;
            PackageManager manager = context.PackageManager;
            var info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode.ToString();
        }
    }
}
