namespace CyreTo.Views
{
	using CyreTo.ViewModels;
	using CyreTo.Utility;
	using CyreTo.Services;
	using Telerik.XamarinForms.Input;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using CyreTo.Resources;
	using FFImageLoading.Forms;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemDetailView : ContentPage
	{
		/// <summary>
		/// Set from the BindingContext after InitializeComponent; null if the XAML does not attach
		/// an ItemDetailViewModel.
		/// </summary>
		ItemDetailViewModel viewModel;
		public ItemDetailView()
		{
			InitializeComponent();

			viewModel = (ItemDetailViewModel)BindingContext;
		}

		protected override bool OnBackButtonPressed()
		{
			return Shared.OnBackButtonHandled(this.viewModel.ContinueShoppingCommand);
		}

		async void HandleCheckOutBtnClicked(object sender, System.EventArgs e)
		{

		}

		async void HandleAddtoCartBtnClicked(object sender, System.EventArgs e)
		{
			
		}

		void HandleContentViewTapped(object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
		{
			// The gallery opens only with two or more images, so taps on a single photo or before
			// images load do nothing.
			if (viewModel != null && viewModel.Images != null && viewModel.Images.Count  > 1)
				viewModel.ImagesRotatorView.OpenFullscreenGallery();
		}

		static DataTemplate CreateImageTemplate()
		{
			// Each item gets its own CachedImage bound to its Image property, downsampled to the
			// view size to limit memory.
			return new DataTemplate(() =>
			{
				var image = new CachedImage
				{
					Aspect = Aspect.AspectFit,
					DownsampleToViewSize = true,
					LoadingPlaceholder = "loading_image.gif"
				};
				image.SetBinding(CachedImage.SourceProperty, "Image");
				return new ContentView { Content = image };
			});
		}
	}
}
