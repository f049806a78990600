/*
 * Reusable Xamarin.Forms view whose layout is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemTemplateMain : ContentView
    {
        public ItemTemplateMain()
        {
            // Builds the XAML layout; named child elements exist only after this call.
            InitializeComponent();
        }
    }
}
