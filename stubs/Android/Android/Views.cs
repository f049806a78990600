// Stand-in for Android's views, widgets, colours, drawables and display units (Mono.Android):
// plain objects that keep what the renderers set on them, so the screen and tests can read it.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Left = 3,
        Right = 5
    }

    public enum TextAlignment
    {
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4
    }

    /// <summary>A context that gives the views made with it the theme (style) named by its id.</summary>
    public class ContextThemeWrapper : Context
    {
        /// <summary>
        /// The base context is only stored: Resources, PackageName and the rest still come from the
        /// application context, whereas Android's wrapper forwards them to the base context.
        /// </summary>
        public ContextThemeWrapper(Context baseContext, int themeResId)
        {
            BaseContext = baseContext;
            ThemeResId = themeResId;
        }

        public Context BaseContext { get; }

        public int ThemeResId { get; }
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; }

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;

        public void SetBackground(Drawable background) => Background = background;
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public Views.GravityFlags Gravity { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Switch : TextView
    {
        public Switch(Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType
    {
        Rectangle = 0
    }

    public abstract class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }

        public Color Color { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetColor(Color color) => Color = color;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1
    }

    public class DisplayMetrics
    {
        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : value;
    }
}
