// Stand-in for the Telerik UI for Xamarin side drawer enums the app sets.
namespace Telerik.XamarinForms.Primitives.SideDrawer
{
    public enum SideDrawerLocation
    {
        Left,
        Right
    }

    public enum SideDrawerTransitionType
    {
        Push
    }
}
