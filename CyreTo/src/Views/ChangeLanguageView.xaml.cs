/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from its XAML; the shown members
 * load that layout and leave appearance handling to the base page.
 */
using CyreTo.Extensions;
using CyreTo.Services;
using CyreTo.Utility;
using CyreTo.ViewModels;
using CyreTo.Views.Shared;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PanCardView;
using PanCardView.Controls;
using PanCardView.Processors;
using CyreTo.Models;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangeLanguageView : ContentPage
	{
		public ChangeLanguageView()
		{
			// Builds the controls declared in the XAML, so named elements are only usable after
			// this call.
			InitializeComponent();
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
