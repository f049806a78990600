// Stand-in for Telerik UI for Xamarin's RadButton: a plain Xamarin.Forms Button.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadButton : Button
    {
    }
}
