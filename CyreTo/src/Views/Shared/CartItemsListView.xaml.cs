/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartItemsListView : ContentView{
        public CartItemsListView() {
            // Builds the XAML-declared content for this view.
            InitializeComponent();
        }

    }
}
