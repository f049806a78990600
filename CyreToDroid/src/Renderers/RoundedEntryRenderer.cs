/*
 * Rounds and colors the native control of a RoundedEntry, but only when IsCurvedCornersEnabled is
 * set. The background is a rectangle drawable filled with the entry's BackgroundColor, stroked
 * with BorderWidth and BorderColor, and given a corner radius converted from dp to pixels by
 * DpToPixels. Text alignment is applied inside the same branch, so it is ignored for entries
 * without curved corners.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using CyreTo.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CyreTo.Controls.RoundedEntry), typeof(CyreTo.Droid.Renderers.RoundedEntryRenderer))]

namespace CyreTo.Droid.Renderers
{
    public class RoundedEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var customEntry = (RoundedEntry)Element;
                if (customEntry.IsCurvedCornersEnabled)
                {
                    GradientDrawable gd = new GradientDrawable();
                    gd.SetShape(ShapeType.Rectangle);
                    // This clears the renderer view's own background, so only the rounded drawable
                    // on the native control shows.
                    Background = new ColorDrawable(Android.Graphics.Color.Transparent);
                    gd.SetColor(customEntry.BackgroundColor.ToAndroid());
                    gd.SetStroke(customEntry.BorderWidth, customEntry.BorderColor.ToAndroid());
                    // For example, a CornerRadius of 8 on a density 3.0 screen gives a 24 px
                    // radius.
                    gd.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(customEntry.CornerRadius)));
                    Control.SetBackground(gd);

                    // These strings are Start, End and Center, unlike the picker's Left and Right;
                    // any other value keeps the current alignment.
                    if (customEntry.TextAlignment == "Start")
                    {
                        Control.TextAlignment = Android.Views.TextAlignment.TextStart;
                    }
                    else if (customEntry.TextAlignment == "End")
                    {
                        Control.TextAlignment = Android.Views.TextAlignment.TextEnd;
                    }
                    else if (customEntry.TextAlignment == "Center")
                    {
                        Control.TextAlignment = Android.Views.TextAlignment.Center;
                    }
                }
            }
        }

        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            float px = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
            return px;
        }
    }
}
