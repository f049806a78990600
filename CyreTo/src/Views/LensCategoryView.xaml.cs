/*
 * Code-behind for the lens category page, keeping the XAML-set binding context as its typed view
 * model.
 */
namespace CyreTo.Views
{
	using CyreTo.ViewModels;
	using CyreTo.Utility;
	using CyreTo.Services;
	using Telerik.XamarinForms.Input;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LensCategoryView : ContentPage
	{
		LensCategoryViewModel viewModel;
		public LensCategoryView()
		{
			// Load errors are logged, then rethrown.
			try
			{
				InitializeComponent();
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine(ex);
				throw;
			}
			// The cast throws on a context of another type.
			viewModel = (LensCategoryViewModel)BindingContext;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
