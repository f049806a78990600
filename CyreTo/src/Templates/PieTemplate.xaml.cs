/*
 * Code-behind for a content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieTemplate : ContentView
    {
        public PieTemplate()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
