// Stand-in for Telerik UI for Xamarin's RadBusyIndicator, built from plain Xamarin.Forms views: a
// Grid holding a ContentView with BusyContent (shown while IsBusy) and one with Content (shown
// otherwise).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum AnimationType
    {
        Animation1
    }

    [ContentProperty(nameof(Content))]
    public class RadBusyIndicator : Grid
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadBusyIndicator)bindable).ShowBusy((bool)newValue));

        readonly ContentView _contentHost = new ContentView();
        readonly ContentView _busyHost = new ContentView { IsVisible = false };

        public RadBusyIndicator()
        {
            Children.Add(_contentHost);
            Children.Add(_busyHost);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public View Content
        {
            get => _contentHost.Content;
            set => _contentHost.Content = value;
        }

        public View BusyContent
        {
            get => _busyHost.Content;
            set => _busyHost.Content = value;
        }

        /// <summary>
        /// The animation properties are only stored in this stub, and no animation is drawn, unlike
        /// Telerik's control, which draws its busy animation from them.
        /// </summary>
        public double AnimationContentHeightRequest { get; set; }

        public double AnimationContentWidthRequest { get; set; }

        public Color AnimationContentColor { get; set; }

        public AnimationType AnimationType { get; set; }

        void ShowBusy(bool busy)
        {
            _busyHost.IsVisible = busy;
            _contentHost.IsVisible = !busy;
        }
    }
}
