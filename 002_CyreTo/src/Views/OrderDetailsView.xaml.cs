using CyreTo.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailsView : ContentPage
    {

        private OrderDetailsViewModel viewModel;

        public OrderDetailsView()
        {
            InitializeComponent();
            // Cast after InitializeComponent so the layout's view model is set; a BindingContext
            // of another type throws InvalidCastException.
            viewModel = (OrderDetailsViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
