/*
 * Code-behind for a page whose layout comes from its XAML, compiled at build time; the constructor
 * only builds that markup.
 */
using CyreTo.ViewModels;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BackgroundImage = FFImageLoading.Forms.CachedImage;
using CyreTo.Utility;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartPaymentSuccessView : ContentPage
    {
        public CartPaymentSuccessView()
        {
            // Named elements from the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
