/*
 * Xamarin.Forms page whose content is built from its XAML markup.
 */
using Xamarin.Forms;

namespace CyreTo
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Builds the XAML-defined controls; named elements are null before this.
            InitializeComponent();
        }
    }
}
