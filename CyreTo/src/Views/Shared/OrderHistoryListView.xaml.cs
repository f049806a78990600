using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderHistoryListView : ContentView
    {
        public OrderHistoryListView()
        {
            // Rows bind to Item; commands use the host's BindingContext through the view's name.
            InitializeComponent();
        }
    }
}
