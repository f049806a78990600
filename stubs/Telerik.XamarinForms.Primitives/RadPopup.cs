// Stand-in for Telerik UI for Xamarin's RadPopup: a ContentView that becomes the Content of the
// ContentView it is attached to through RadPopup.Popup (a child when attached to a layout) and is
// visible while IsOpen, over OutsideBackgroundColor.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum PopupAnimationType
    {
        Fade,
        Zoom
    }

    public enum PlacementMode
    {
        Center
    }

    public class RadPopup : ContentView
    {
        public static readonly BindableProperty PopupProperty =
            BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null, propertyChanged: OnPopupChanged);

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadPopup)bindable).IsVisible = (bool)newValue);

        public static readonly BindableProperty VerticalOffsetProperty =
            BindableProperty.Create(nameof(VerticalOffset), typeof(double), typeof(RadPopup), 0.0);

        public RadPopup()
        {
            IsVisible = false;
        }

        public static RadPopup GetPopup(BindableObject host) => (RadPopup)host.GetValue(PopupProperty);

        public static void SetPopup(BindableObject host, RadPopup popup) => host.SetValue(PopupProperty, popup);

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// The animation, modal and placement settings are only stored here. The popup never
        /// animates, never closes on an outside tap, and is never placed next to PlacementTarget as
        /// Telerik's RadPopup is.
        /// </summary>
        public int AnimationDuration { get; set; }

        public PopupAnimationType AnimationType { get; set; }

        public bool IsModal { get; set; }

        public PlacementMode Placement { get; set; }

        public VisualElement PlacementTarget { get; set; }

        public Color OutsideBackgroundColor
        {
            get => BackgroundColor;
            set => BackgroundColor = value;
        }

        static void OnPopupChanged(BindableObject host, object oldValue, object newValue)
        {
            if (host is ContentView contentView)
            {
                contentView.Content = (RadPopup)newValue;
            }
            else if (host is Layout<View> layout)
            {
                layout.Children.Add((RadPopup)newValue);
            }
        }
    }
}
