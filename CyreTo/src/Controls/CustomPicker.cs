using Xamarin.Forms;

namespace CyreTo.Controls
{
    /// <summary>
    /// A Picker that the Android CustomPickerRenderer aligns ("Center", "Left" or "Right") and
    /// draws without a background when BorderWidth is 0.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(string), typeof(CustomPicker), null);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomPicker), 0);

        public string TextAlignment
        {
            get => (string)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
