/*
 * Cart address page that takes its view model from the binding context and has it load data each
 * time the page appears.
 */
using CyreTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyreTo.ViewModels;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartAddressView : ContentPage
    {
        private CartAddressViewModel viewModel;

        public CartAddressView()
        {
            InitializeComponent();
            // Read only after InitializeComponent, so any binding context the XAML assigns is in
            // place.
            viewModel = (CartAddressViewModel) this.BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including returns from other pages.
            viewModel.LoadData();
        }
    }
}
