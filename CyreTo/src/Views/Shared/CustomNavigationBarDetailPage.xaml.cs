/*
 * Code-behind for a compiled XAML content view with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationBarDetailPage : ContentView
    {
        public CustomNavigationBarDetailPage()
        {
            // Builds the XAML-declared elements; named children exist only afterwards.
            InitializeComponent();
        }
    }
}
