using System;
using Acr.UserDialogs;
using CyreTo.ViewModels;
using Plugin.Messaging;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemDetailView : ContentPage
	{
		/// <summary>
		/// The view model.
		/// </summary>
		ItemDetailViewModel viewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemDetailView"/> class.
		/// </summary>
		public ItemDetailView()
		{
			// If InitializeComponent fails, the exception is only written to the console, so
			// construction continues and the popup lines below may then fail on missing fields.
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}

			// The cast assumes the XAML set the BindingContext. If it is null, OnAppearing will
			// throw.
			viewModel = (ItemDetailViewModel)BindingContext;

			popup.PlacementTarget = this;
			popup.OutsideBackgroundColor = Color.FromRgba(235, 235, 234, 230);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// This runs on every appearance, so the cart title refreshes after returning from
			// other pages.
			viewModel.UpdateCartTitle();
		}
	}
}
