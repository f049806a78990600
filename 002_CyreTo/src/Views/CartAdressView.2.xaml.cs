using CyreTo.Models;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartAddressView : ContentPage
    {
        public CartAddressView()
        {
            InitializeComponent();
            // InitializeComponent must run first so rootLayout exists before being passed to the
            // view model.
            BindingContext = new CartAddressViewModel(Navigation,rootLayout);
        }
    }
}
