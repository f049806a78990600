using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsListView : ContentView
    {
        public ProductsListView()
        {
            // Rows bind to Item; the list is the host's Products.
            InitializeComponent();
        }
    }
}
