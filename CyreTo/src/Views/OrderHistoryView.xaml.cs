/*
 * Order history page that loads its XAML layout and keeps the view model the XAML assigns as its
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CyreTo.Services;
using CyreTo.ViewModels;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderHistoryView : ContentPage
    {
        OrderHistoryViewModel viewModel;
        public OrderHistoryView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets BindingContext; the cast throws if the
            // context is another type.
            viewModel = (OrderHistoryViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing(); 
        }
    }
}
