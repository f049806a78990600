/*
 * Compiled XAML page that takes its view model from the binding context its markup supplies and
 * asks that view model to load data each time the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CyreTo.ViewModels;
using CyreTo.Services;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterAddressListView : ContentPage
    {
        private RegisterAddressListViewModel viewModel;

        #region Constructors

        public RegisterAddressListView()
        {
            InitializeComponent();

            // The cast relies on BindingContext already holding this view model type, so it must
            // come after InitializeComponent loads the XAML.
            viewModel = (RegisterAddressListViewModel)BindingContext;
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the data reloads when the user navigates back to this
            // page.
            viewModel.LoadData();
        }
    }
}
