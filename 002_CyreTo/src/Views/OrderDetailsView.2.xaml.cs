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
        /// <summary>
        /// Code-behind only loads the XAML; the view model is wired there by
        /// ViewModelLocator.AutoWireViewModel.
        /// </summary>
        public OrderDetailsView()
        {
            // Must run first so the compiled XAML builds the named layouts and bindings.
            InitializeComponent();
        }        
    }
}
