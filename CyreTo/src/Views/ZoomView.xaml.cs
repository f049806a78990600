using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomView : ContentPage
    {
        /// <summary>
        /// A product's images full screen, with a button that closes them.
        /// </summary>
        public ZoomView()
        {
            InitializeComponent();
        }
    }
}
