using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Xamarin.Forms.Platform.Android;

namespace CyreTo.Droid
{
    /// <summary>
    /// Started by SplashActivity, whose launch extras arrive in Intent; it hosts the Forms App.
    /// </summary>
    [Activity(Label = "CysaVo", Icon = "@drawable/Icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // App's sizes are in device-independent units, as Forms lays pages out.
            DisplayMetrics metrics = Resources.DisplayMetrics;
            App.ScreenHeight = (int)(metrics.HeightPixels / metrics.Density);
            App.ScreenWidth = (int)(metrics.WidthPixels / metrics.Density);

            LoadApplication(new App());
        }
    }
}
