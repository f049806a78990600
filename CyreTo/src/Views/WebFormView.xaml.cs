/*
 * Hosts a web view page that watches each navigation, telling the view model when a contact page
 * URL is reached and stopping loads under one fixed site prefix.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CyreTo.ViewModels;
using Autofac;
using CyreTo.Utility;
using CyreTo.Services;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebFormView : ContentPage
    {
        WebFormViewModel viewModel;

        public WebFormView()
        {
            InitializeComponent();
            // The view model comes from the BindingContext set in XAML, so this cast must run
            // after InitializeComponent.
            viewModel = (WebFormViewModel)BindingContext;


            wbBrowser2.Navigating+=(s,e)=>{
                if(e.Url.IndexOf("/contact/index",StringComparison.Ordinal)!=-1){
                    // ContactSuccess runs on a background task, so navigation goes on without
                    // waiting.
                    System.Threading.Tasks.Task.Run(async() =>
                    {
                        await viewModel.ContactSuccess();
                    });
                }else if(e.Url.StartsWith("https://www.whateverlink333333.com.sg/"))
                {
                    // Cancelling keeps the web view from loading any page under that prefix.
                    e.Cancel=true;
                }
            };
        }

        void WbBrowser_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
