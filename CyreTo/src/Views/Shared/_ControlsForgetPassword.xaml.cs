/*
 * Code-behind for a reusable Xamarin.Forms view whose XAML layout is compiled at build time.
 */
namespace CyreTo.Views.Shared {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _ControlsForgetPassword : ContentView {
        
        public _ControlsForgetPassword() {
            // Builds the controls declared in the paired XAML markup.
            this.InitializeComponent();
        }
    }
}
