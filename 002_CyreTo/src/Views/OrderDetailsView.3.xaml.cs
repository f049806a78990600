using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using CyreTo.ViewModels;

namespace CyreTo.Views
{
	public partial class OrderDetailsView : ContentPage
	{
		private static Label CreateBoundLabel(string path)
		{
			var label = new Label();
			// Path resolves against the BindingContext inherited from the page; labels stay blank
			// until one is set.
			label.SetBinding(Label.TextProperty, path);
			return label;
		}
	}
}
