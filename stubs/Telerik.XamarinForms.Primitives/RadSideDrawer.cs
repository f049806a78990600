// Stand-in for Telerik UI for Xamarin's RadSideDrawer, built from plain Xamarin.Forms views: a Grid
// holding a ContentView with MainContent (always shown) and one with DrawerContent (shown while
// IsOpen).
using Telerik.XamarinForms.Primitives.SideDrawer;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadSideDrawer : Grid
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadSideDrawer)bindable)._drawerHost.IsVisible = (bool)newValue);

        public static readonly BindableProperty DrawerLocationProperty =
            BindableProperty.Create(nameof(DrawerLocation), typeof(SideDrawerLocation), typeof(RadSideDrawer), SideDrawerLocation.Left,
                propertyChanged: (bindable, oldValue, newValue) => ((RadSideDrawer)bindable)._drawerHost.HorizontalOptions =
                    (SideDrawerLocation)newValue == SideDrawerLocation.Left ? LayoutOptions.Start : LayoutOptions.End);

        readonly ContentView _mainHost = new ContentView();
        readonly ContentView _drawerHost = new ContentView { IsVisible = false, HorizontalOptions = LayoutOptions.Start };

        public RadSideDrawer()
        {
            Children.Add(_mainHost);
            Children.Add(_drawerHost);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public SideDrawerLocation DrawerLocation
        {
            get => (SideDrawerLocation)GetValue(DrawerLocationProperty);
            set => SetValue(DrawerLocationProperty, value);
        }

        public double DrawerLength
        {
            get => _drawerHost.WidthRequest;
            set => _drawerHost.WidthRequest = value;
        }

        /// <summary>
        /// The transition settings are only stored in this stub. The drawer simply appears and
        /// disappears, while Telerik's RadSideDrawer animates it with the chosen transition.
        /// </summary>
        public SideDrawerTransitionType DrawerTransitionType { get; set; }

        public double DrawerTransitionFadeOpacity { get; set; }

        public View MainContent
        {
            get => _mainHost.Content;
            set => _mainHost.Content = value;
        }

        public View DrawerContent
        {
            get => _drawerHost.Content;
            set => _drawerHost.Content = value;
        }
    }
}
