using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            // The XAML sets ViewModelLocator.AutoWireViewModel, which wires SettingsViewModel.
            InitializeComponent();
        }
    }
}
