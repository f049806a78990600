using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        public LoginView()
        {
            // The XAML sets ViewModelLocator.AutoWireViewModel, which wires LoginViewModel.
            InitializeComponent();
        }
    }
}
