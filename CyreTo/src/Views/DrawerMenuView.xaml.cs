/*
 * Supplies the code side of a reusable view whose content is declared in build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerMenuView : ContentView
    {
        public DrawerMenuView()
        {
            // Loads the XAML-declared content; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
