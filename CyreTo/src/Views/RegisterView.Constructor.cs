/*
 * Builds the page from its compiled XAML, hides the navigation bar and sets the main layout's
 * padding from the page's height and width.
 */
using System;
using System.Linq;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Threading.Tasks;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterView : ContentPage
    {
        public RegisterView()
        {
            // Must come first, because it creates the XAML-named elements and mainLayout is null
            // until it has run.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            mainLayout.Padding = new Thickness(this.Height * 0.095, this.Width * 0.095);
        }
    }
}
