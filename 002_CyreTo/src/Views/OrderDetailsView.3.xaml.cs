using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using CyreTo.Helpers;
using CyreTo.ViewModels;

namespace CyreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderDetailsView : ContentPage
	{
		private AbsoluteLayout rootLayout;
		private StackLayout mainLayout;

		public OrderDetailsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Children order fixes on-screen order, top to bottom.
		/// </summary>
		private void InitializeComponent()
		{
			mainLayout = new StackLayout();
			mainLayout.Children.Add(CreateBoundLabel("MyAddress.fullname"));
			mainLayout.Children.Add(CreateBoundLabel("MyAddress.email"));
			mainLayout.Children.Add(CreateBoundLabel("MyAddress.address"));
			mainLayout.Children.Add(CreateBoundLabel("MyAddress.telephone"));
			mainLayout.Children.Add(CreateBoundLabel(nameof(OrderDetailsViewModel.PaymentMethod)));
			mainLayout.Children.Add(CreateBoundLabel(nameof(OrderDetailsViewModel.ShippingAmount)));
			mainLayout.Children.Add(CreateBoundLabel(nameof(OrderDetailsViewModel.SubTotal)));
			mainLayout.Children.Add(CreateBoundLabel(nameof(OrderDetailsViewModel.Total)));

			rootLayout = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
			rootLayout.Children.Add(mainLayout);

			Content = rootLayout;
		}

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
