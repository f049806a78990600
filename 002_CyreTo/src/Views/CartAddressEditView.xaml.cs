using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartAddressEditView : ContentPage
    {
        /// <summary>
        /// Code-behind for the cart page where the customer edits the delivery address.
        /// </summary>
        public CartAddressEditView()
        {
            // Loads the markup; rootLayout and mainLayout are null before this call.
            InitializeComponent();
        }
    }
}
