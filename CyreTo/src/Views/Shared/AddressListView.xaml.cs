using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressListView : ContentView
    {
        public AddressListView()
        {
            // Rows bind to Item; commands use the host's BindingContext through the view's name.
            InitializeComponent();
        }
    }
}
