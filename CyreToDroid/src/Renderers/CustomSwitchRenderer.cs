/*
 * Builds the native Switch for CustomSwitch under a ContextThemeWrapper of SwitchStyle, so that
 * style's theme attributes apply instead of the activity's defaults.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CyreTo.Controls.CustomSwitch), typeof(CyreTo.Droid.Renderers.CustomSwitchRenderer))]


namespace CyreTo.Droid.Renderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {
        public CustomSwitchRenderer(Context context) : base(context)
        {
        }

        protected override Switch CreateNativeControl()
        {
            return new Switch(new ContextThemeWrapper(Context, Resource.Style.SwitchStyle));
        }
    }
}
