/*
 * A content view whose contents are built from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabPromotionView : ContentView
	{
		public TabPromotionView()
		{
			// Loads the XAML-declared layout into this view.
			InitializeComponent();
		}
	}
}
