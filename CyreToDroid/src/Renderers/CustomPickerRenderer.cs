/*
 * Styles the native control of a CustomPicker on Android, using the mapping that the
 * ExportRenderer attribute registers. Each time a new element attaches, OnElementChanged does
 * three things in order. It sets the control's horizontal gravity from the TextAlignment string.
 * It then swaps the default background for a plain rectangle drawable. It drops that background
 * when BorderWidth is zero. DpToPixels converts density-independent units to pixels.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using CyreTo.Controls;
using Xamarin.Forms.Platform.Android;
using Picker = Xamarin.Forms.Picker;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CyreTo.Controls.CustomPicker), typeof(CyreTo.Droid.Renderers.CustomPickerRenderer))]

namespace CyreTo.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The cast assumes the element is a CustomPicker; any other Picker given to this
                // renderer would throw InvalidCastException.
                var customPicker = (CustomPicker)Element;

                if (Control != null)
                {
                    // Matching is exact and case-sensitive, so values such as "center", "Start" or
                    // null leave the gravity the base renderer set.
                    if (customPicker.TextAlignment == "Center")
                    {
                        Control.Gravity = Android.Views.GravityFlags.CenterHorizontal;
                    }
                    else if (customPicker.TextAlignment == "Left")
                    {
                        Control.Gravity = Android.Views.GravityFlags.Left;
                    }
                    else if (customPicker.TextAlignment == "Right")
                    {
                        Control.Gravity = Android.Views.GravityFlags.Right;
                    }

                    // The rectangle has no color or stroke set; it replaces whatever background
                    // the base renderer gave the control.
                    GradientDrawable gd = new GradientDrawable();
                    gd.SetShape(ShapeType.Rectangle);
                    Control.SetBackground(gd);

                    // A zero border width removes the background altogether instead of keeping the
                    // empty rectangle.
                    if (customPicker.BorderWidth == 0)
                    {
                        Control.Background = null;
                    }
                }
            }
        }

        /// <summary>
        /// For example, 10 dp on a screen with density 2.0 gives 20 px.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            var px = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
            return px;
        }
    }
}
