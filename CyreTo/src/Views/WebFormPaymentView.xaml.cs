/*
 * Shows a payment web form, hiding the web view during each navigation and showing it once loading
 * ends. URLs without the captured-result marker are matched by substring: one host is shown at
 * once, and a callback URL also makes the view model record a failed payment.
 */
using System;
using System.Threading.Tasks;
using CyreTo.Services;
using CyreTo.ViewModels;
using CyreTo.Views.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebFormPaymentView : ContentPage
	{
        private WebFormPaymentViewModel viewModel;
        
        public WebFormPaymentView ()
		{
			InitializeComponent ();
            viewModel = (WebFormPaymentViewModel)BindingContext;
            wbBrowser.Navigating += (s, e) =>
            {
                wbBrowser.IsVisible = false;
                if (e.Url.IndexOf("&Result=CAPTURED&PostDate=", StringComparison.Ordinal) == -1)
                {
                    if (e.Url.IndexOf("https://h.online-metrix.net", StringComparison.Ordinal) != -1)
                        wbBrowser.IsVisible = true;
                    else if (e.Url.IndexOf("//shop.example/paytabsexpress/ipn/callback/", StringComparison.Ordinal) != -1)
                    {
                        wbBrowser.IsVisible = true;
                        // Runs in the background so the navigation handler returns without
                        // waiting.
                        Task.Run(async () => { await viewModel.FailedPayment(); });
                    }
                }
            };
            // Undoes the hide from the Navigating handler after every completed load.
            wbBrowser.Navigated += (s, e) => { wbBrowser.IsVisible = true; }; // Show Webview
		}



        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
