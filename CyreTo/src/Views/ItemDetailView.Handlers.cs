/*
 * Part of the item detail page: a tap on a list item runs the view model's zoom command, and a
 * static factory builds the template that shows one bound image per item.
 */
namespace CyreTo.Views
{
	using CyreTo.ViewModels;
	using CyreTo.Utility;
	using CyreTo.Services;
	using Telerik.XamarinForms.Input;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using FFImageLoading.Forms;

	public partial class ItemDetailView : ContentPage
	{
		async void HandleCheckOutBtnClicked(object sender, System.EventArgs e)
		{

		}

		async void HandleAddtoCartBtnClicked(object sender, System.EventArgs e)
		{
			
		}

		void HandleContentViewTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
		{
			// The tap zooms only when the selected item has two or more images; a missing view
			// model, item or collection, or a single image, does nothing.
			if (viewModel != null && viewModel.SelectedItem?.ImageCollection != null && viewModel.SelectedItem.ImageCollection.Count  > 1)
				viewModel.ZoomCommand.Execute(null);
		}

		static DataTemplate CreateImageTemplate()
		{
			return new DataTemplate(() =>
			{
				// DownsampleToViewSize decodes each image at its view's size, not full resolution.
				var image = new CachedImage
				{
					Aspect = Aspect.AspectFit,
					DownsampleToViewSize = true,
					LoadingPlaceholder = "loading_image.gif"
				};
				// Each item in the bound data must expose an Image property.
				image.SetBinding(CachedImage.SourceProperty, "Image");
				return new ContentView { Content = image };
			});
		}
	}
}
