/*
 * Builds the home page, publishes its tab view and view model through Global, and in right-to-left
 * layouts reverses the order of the four tabs. On each appearance it republishes both values and
 * asks the view model to refresh the cart title and check for a newer app version.
 */
using System;
using CyreTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        private HomeViewModel viewModel;

        public HomeView()
        {
            try{
                try{
                    InitializeComponent();
                    // Published before the RTL reordering, so Global points at the same tab view
                    // that gets reordered.
                    Constants.Global.tabMain = tabMain;
                }
                catch(Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
                // Each tab is removed and reinserted at its mirrored position: [Home, Promotion,
                // Cart, Profile] becomes [Promotion, Cart, Profile, Home], then [Cart, Profile,
                // Promotion, Home], then [Profile, Cart, Promotion, Home], and stays there once
                // Profile is put back at 0. Fewer than four items would throw here, and the outer
                // catch would skip the rest of the reordering.
                if (Services.Helper.IsRtl)
                {
                    var tabHomeSection = tabMain.Items[0];
                    var tabPromotionSection = tabMain.Items[1];
                    var tabCartSection = tabMain.Items[2];
                    var TabProfileSection = tabMain.Items[3];

                    tabMain.Items.Remove(tabHomeSection);
                    tabMain.Items.Insert(3, tabHomeSection);
                    tabMain.Items.Remove(tabPromotionSection);
                    tabMain.Items.Insert(2, tabPromotionSection);
                    tabMain.Items.Remove(tabCartSection);
                    tabMain.Items.Insert(1, tabCartSection);
                    tabMain.Items.Remove(TabProfileSection);
                    tabMain.Items.Insert(0, TabProfileSection);
                }
            }
            catch(Exception ex)
            {
                System.Console.Write(ex.Message);
            }
            // Runs after both catches, so the view model is still stored even if setup or
            // reordering failed.
            viewModel = (HomeViewModel)BindingContext;
            Constants.Global.homeViewModel = viewModel;
        }


        protected override void OnAppearing()
        {
			base.OnAppearing();
			Constants.Global.tabMain = tabMain;
            // Reassigned on every appearance, but the calls below use the viewModel field stored
            // by the constructor.
            Constants.Global.homeViewModel = (HomeViewModel) this.BindingContext;
            viewModel.UpdateCartTitle();
            viewModel.CheckForNewAppVersion();
        }
    }
}
