using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchView : ContentPage
    {
        /// <summary>
        /// Search by product name: the text, the search button and the product grid of the result.
        /// </summary>
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
