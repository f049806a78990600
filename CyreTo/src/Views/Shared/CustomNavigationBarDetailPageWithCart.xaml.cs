/*
 * Code-behind for a Xamarin.Forms content view whose layout is compiled from its paired XAML.
 */
namespace CyreTo.Views.Shared {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CustomNavigationBarDetailPageWithCart : global::Xamarin.Forms.ContentView {
        
        public CustomNavigationBarDetailPageWithCart() {
            // Builds the XAML-declared child controls, so the view is empty until this runs.
            this.InitializeComponent();
        }
    }
}
