/*
 * Code-behind for an order details page that loads its XAML layout and keeps its binding context
 * as a typed view model.
 */
using CyreTo.Extensions;
using CyreTo.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailsView : ContentPage
    {

        private OrderDetailsViewModel viewModel;

        public OrderDetailsView()
        {
            InitializeComponent();
            // Read after InitializeComponent so a context set by the XAML is present; a different
            // type throws InvalidCastException, while null stays null.
            viewModel = (OrderDetailsViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
