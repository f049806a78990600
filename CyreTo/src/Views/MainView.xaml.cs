using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
        /// <summary>
        /// The start page: it shows the logo while MainViewModel opens the home page.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
