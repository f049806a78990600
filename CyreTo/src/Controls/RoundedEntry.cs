/*
 * Declares the bindable settings of a rounded Entry. Each property is a thin wrapper that reads
 * and writes its BindableProperty, so XAML, styles and bindings can set it and the platform
 * renderer can read the value back. By default there is no alignment string, curved corners are
 * on, and there is no border, the default colour and a zero radius.
 */
using Xamarin.Forms;

namespace CyreTo.Controls
{
    /// <summary>
    /// An Entry that the Android RoundedEntryRenderer draws with rounded corners and a border;
    /// TextAlignment is "Start", "End" or "Center".
    /// </summary>
    public class RoundedEntry : Entry
    {
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(string), typeof(RoundedEntry), null);

        /// <summary>
        /// Defaults to true, so corners are curved unless a page turns them off.
        /// </summary>
        public static readonly BindableProperty IsCurvedCornersEnabledProperty =
            BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(RoundedEntry), true);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(RoundedEntry), 0);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedEntry), Color.Default);

        /// <summary>
        /// The default must be the double 0.0, not the int 0, because the getter unboxes it with a
        /// (double) cast, which fails on a boxed int.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(RoundedEntry), 0.0);

        public string TextAlignment
        {
            get => (string)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
