/*
 * Content view built from its own compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotatorView : ContentView
    {
        public RotatorView()
        {
            // Builds the XAML child tree; code touching named elements must follow it.
            InitializeComponent();
        }
    }
}
