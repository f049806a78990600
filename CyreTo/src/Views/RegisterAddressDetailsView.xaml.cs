/*
 * Builds an address entry form in code: the constructor runs a hand-written InitializeComponent
 * that binds entries, pickers, a switch and buttons to a view-model wired in automatically.
 * Changing the country casts BindingContext to CartAddressEditViewModel and runs its country
 * command, and a progress popup sits over the scrolling form.
 */
namespace CyreTo.Views
{
	using System.Runtime.CompilerServices;
	using Akavache;
	using CyreTo.Controls;
	using CyreTo.Services;
	using CyreTo.Utility;
	using CyreTo.ViewModels;
	using CyreTo.Views.Shared;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterAddressDetailsView : ContentPage
	{
		/// <summary>
		/// The root draws the progress popup above the full-size page layout, because it is added
		/// after it and later children are drawn on top.
		/// </summary>
		private AbsoluteLayout rootLayout;
		private StackLayout mainLayout;

		public RegisterAddressDetailsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the page in code; binding paths are plain strings resolved against the
		/// BindingContext at runtime, so a misspelled path silently shows nothing.
		/// </summary>
		private void InitializeComponent()
		{
			SetBinding(VisualElement.FlowDirectionProperty, new Binding(".", source: Helper.FlowDirection));
			SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
			SetValue(NavigationPage.HasNavigationBarProperty, false);

			mainLayout = new StackLayout { Padding = new Thickness(20), Spacing = 10 };

			mainLayout.Children.Add(CreateEntry("First name", "addressDetails.FirstName", Keyboard.Text));
			mainLayout.Children.Add(CreateEntry("Last name", "addressDetails.LastName", Keyboard.Text));

			var countryCodeLabel = new Label { VerticalOptions = LayoutOptions.Center };
			countryCodeLabel.SetBinding(Label.TextProperty, "CountryCode");
			var telephoneEntry = CreateEntry("Telephone", "addressDetails.Telephone", Keyboard.Telephone);
			telephoneEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
			var telephoneLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			telephoneLayout.Children.Add(countryCodeLabel);
			telephoneLayout.Children.Add(telephoneEntry);
			mainLayout.Children.Add(telephoneLayout);

			// Only a guest enters an e-mail; a signed-in user's comes from the profile.
			var inverse = (IValueConverter)Application.Current.Resources["InverseBooleanConverter"];
			var emailLabel = new Label { Text = "Email" };
			emailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUserLoggedIn", converter: inverse));
			mainLayout.Children.Add(emailLabel);
			var emailEntry = new Entry { Placeholder = "Email", Keyboard = Keyboard.Email };
			emailEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUserLoggedIn", converter: inverse));
			emailEntry.SetBinding(Entry.TextProperty, "addressDetails.Email");
			mainLayout.Children.Add(emailEntry);

			// Picking a country loads its zones and calling code.
			var countryPicker = new CustomPicker { Title = "Country", ItemDisplayBinding = new Binding("Name"), TextAlignment = Helper.RightOrLeft };
			countryPicker.SetBinding(Picker.ItemsSourceProperty, "CountryDataCollection");
			countryPicker.SetBinding(Picker.SelectedItemProperty, "SelectedCountryItemData", BindingMode.TwoWay);
			countryPicker.SelectedIndexChanged += (sender, e) => ((CartAddressEditViewModel)BindingContext).CountrySelectedCommand.Execute(null);
			mainLayout.Children.Add(countryPicker);

			var zoneLabel = new Label { Text = "Zone" };
			zoneLabel.SetBinding(VisualElement.IsVisibleProperty, "IsZoneDataCollectionHaveItems");
			mainLayout.Children.Add(zoneLabel);
			var zonePicker = new CustomPicker { Title = "Zone", ItemDisplayBinding = new Binding("Name"), TextAlignment = Helper.RightOrLeft };
			zonePicker.SetBinding(Picker.ItemsSourceProperty, "ZoneDataCollection");
			zonePicker.SetBinding(Picker.SelectedItemProperty, "SelectedZoneItemData", BindingMode.TwoWay);
			zonePicker.SetBinding(VisualElement.IsVisibleProperty, "IsZoneDataCollectionHaveItems");
			mainLayout.Children.Add(zonePicker);

			mainLayout.Children.Add(CreateEntry("Street", "addressDetails.Street", Keyboard.Text));
			mainLayout.Children.Add(CreateEntry("City", "addressDetails.City", Keyboard.Text));
			mainLayout.Children.Add(CreateEntry("Postcode", "addressDetails.Postcode", Keyboard.Text));

			var defaultAddressLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			defaultAddressLayout.SetBinding(VisualElement.IsVisibleProperty, "MakeDefaultAddress");
			defaultAddressLayout.Children.Add(new Label
			{
				Text = "Make default address",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			});
			var defaultAddressSwitch = new Switch();
			defaultAddressSwitch.SetBinding(Switch.IsToggledProperty, "addressDetails.IsDefaultAddressChecked");
			defaultAddressLayout.Children.Add(defaultAddressSwitch);
			mainLayout.Children.Add(defaultAddressLayout);

			var backButton = new Button { Text = "Back", HorizontalOptions = LayoutOptions.FillAndExpand };
			backButton.SetBinding(Button.CommandProperty, "BackCommand");
			var updateButton = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
			updateButton.SetBinding(Button.TextProperty, "UpdateButtonTitle");
			updateButton.SetBinding(Button.CommandProperty, "UpdateCommand");
			var buttonsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
			buttonsLayout.Children.Add(backButton);
			buttonsLayout.Children.Add(updateButton);
			mainLayout.Children.Add(buttonsLayout);

			var pageLayout = new StackLayout();
			pageLayout.Children.Add(new CustomNavigationBarDetailPage());
			pageLayout.Children.Add(new ScrollView { Content = mainLayout });

			rootLayout = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(pageLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);
			rootLayout.Children.Add(pageLayout);
			rootLayout.Children.Add(new ProgressPopup());

			Content = rootLayout;
		}

		/// <summary>
		/// Entries bind only Text, one way from the path's default mode.
		/// </summary>
		private static Entry CreateEntry(string placeholder, string path, Keyboard keyboard)
		{
			var entry = new Entry { Placeholder = placeholder, Keyboard = keyboard };
			entry.SetBinding(Entry.TextProperty, path);
			return entry;
		}
	}
}
