/*
 * Serves as the launcher activity and immediately starts MainActivity, passing on any extras it
 * was launched with.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

using Xamarin.Forms;

namespace CyreTo.Droid
{
    /// <summary>
    /// NoHistory keeps this activity off the back stack, so pressing back in MainActivity does not
    /// return here.
    /// </summary>
    [Activity(Label = "CysaVo", Icon = "@drawable/Icon", Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CallMainActivity();
        }

        private void CallMainActivity()
        {
            Intent newActivity = new Intent(this, typeof(MainActivity));

            // Extras are copied only when present; otherwise MainActivity starts with a bare
            // intent.
            if (Intent.Extras != null)
            {
                newActivity.PutExtras(Intent.Extras);
            }

            StartActivity(newActivity);
        }
    }
}
