/*
 * Builds an item detail page in code, reads its view model from BindingContext, and sets up a
 * popup over the page. The cart title is refreshed each time the page appears.
 */
using System;
using Acr.UserDialogs;
using CyreTo.Services;
using CyreTo.Utility;
using CyreTo.ViewModels;
using CyreTo.Views.Shared;
using Plugin.Messaging;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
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

		RadPopup popup;
		StackLayout mainLayout;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemDetailView"/> class.
		/// </summary>
		public ItemDetailView()
		{
			// If building the layout throws, the exception is only written to the console and
			// construction continues.
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}

			// The cast throws if BindingContext holds another type.
			viewModel = (ItemDetailViewModel)BindingContext;

			// Places the popup relative to this page and dims the area around it.
			popup.PlacementTarget = this;
			popup.OutsideBackgroundColor = Color.FromRgba(235, 235, 234, 230);
		}

		/// <summary>
		/// Builds the page in code: the top bar with the cart count, the scrolling mainLayout that
		/// InitializeLayoutBindings fills, the solution popup and the progress popup.
		/// </summary>
		private void InitializeComponent()
		{
			SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			SetBinding(VisualElement.FlowDirectionProperty, new Binding(".", source: Helper.FlowDirection));
			SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
			SetValue(NavigationPage.HasNavigationBarProperty, false);
			SetValue(NavigationPage.HasBackButtonProperty, false);
			BackgroundColor = (Color)Application.Current.Resources["MainWhiteBgColor"];

			mainLayout = new StackLayout { Margin = new Thickness(10.0) };
			popup = new RadPopup();

			var pageGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			pageGrid.Children.Add(new CustomNavigationBarDetailPageWithCart(), 0, 0);
			pageGrid.Children.Add(new ScrollView { Content = mainLayout }, 0, 1);
			AbsoluteLayout.SetLayoutBounds(pageGrid, new Rectangle(0.0, 0.0, 1.0, 1.0));
			AbsoluteLayout.SetLayoutFlags(pageGrid, AbsoluteLayoutFlags.All);

			var rootLayout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { pageGrid, new ProgressPopup() }
			};
			RadPopup.SetPopup(rootLayout, popup);
			Content = rootLayout;

			InitializeLayoutBindings();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Refreshes the cart count on every appearance.
			viewModel.UpdateCartTitle();
		}
	}
}
