using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategopryListView : ContentView
    {
        /// <summary>
        /// Category tiles: the host supplies ListViewItems (Image, Name) and MainBoxCommand, which
        /// takes the tapped item.
        /// </summary>
        public CategopryListView()
        {
            InitializeComponent();
        }
    }
}
