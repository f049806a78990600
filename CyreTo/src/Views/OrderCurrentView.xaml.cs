/*
 * Compiled XAML page that, once built, keeps its binding context as an OrderCurrentViewModel;
 * appearing only runs the base behavior.
 */
using CyreTo.Controls;
using CyreTo.Services;
using CyreTo.Utility;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderCurrentView : ContentPage
    {
        private OrderCurrentViewModel viewModel;

        public OrderCurrentView()
        {
            InitializeComponent();

            // Runs after InitializeComponent so any context set in XAML is already assigned; a
            // context of another type makes the cast throw.
            viewModel = (OrderCurrentViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }        
    }
}
