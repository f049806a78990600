using System;
using CyreTo.Services;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterItemsView : ContentPage
    {
        FilterItemsViewModel viewModel;

        public FilterItemsView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The exception is written to the console, then rethrown so that construction
                // still fails.
                Console.WriteLine(e);
                throw;
            }

            // This runs after InitializeComponent so that any BindingContext set in the XAML is
            // already in place; the cast throws if the context is some other type.
            viewModel = (FilterItemsViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
