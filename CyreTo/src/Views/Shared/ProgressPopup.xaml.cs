/*
 * Content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressPopup : ContentView
    {
        public ProgressPopup()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
