using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainListView : ContentView
    {
        /// <summary>
        /// The product grid of the product list, promotion and search pages. The host supplies
        /// ListViewItems, EmptyItemsTitle, IsRefreshing and the GridItemTapped, AddToCart,
        /// AddToFavourite, LoadMoreData and Refresh commands.
        /// </summary>
        public MainListView()
        {
            InitializeComponent();
        }
    }
}
