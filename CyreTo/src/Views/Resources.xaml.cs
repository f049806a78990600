/*
 * Code-behind for a XAML resource dictionary compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Resources : ResourceDictionary
	{
		public Resources()
		{
			// Loads the resources declared in the paired XAML.
			InitializeComponent();
		}
	}
}
