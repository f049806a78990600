/*
 * Builds the registration form in code: a 60-unit navigation bar row above a scrolling form grid,
 * with a ProgressPopup layered over everything. The entries and the switch push their values one
 * way to the view model's FirstName, LastName, Email, Password, PasswordConfirm and
 * IsNewsletterChecked, and the buttons bind LoginCommand and RegisterCommand. Static helpers wrap
 * each label, separator and entry in a single-child grid set on a given form row. They take text
 * from TranslateExtension and styles from application resources.
 */
using CyreTo.Controls;
using CyreTo.Extensions;
using CyreTo.Services;
using CyreTo.Utility;
using CyreTo.Views.Shared;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CyreTo.Views
{
	public partial class RegisterView : ContentPage
	{
		/// <summary>
		/// mainLayout fills this layout through proportional bounds (0, 0, 1, 1 with
		/// AbsoluteLayoutFlags.All), and the ProgressPopup added after it draws on top.
		/// </summary>
		private AbsoluteLayout rootLayout;
		private StackLayout mainLayout;

		/// <summary>
		/// Builds the page in code; form rows 0-15 are Auto-sized and row 16, the Star row, holds
		/// the buttons so they sit at the bottom of short forms.
		/// </summary>
		private void InitializeComponent()
		{
			SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			SetBinding(VisualElement.FlowDirectionProperty, new Binding(".", source: Helper.FlowDirection));
			SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
			SetValue(NavigationPage.HasNavigationBarProperty, false);
			SetValue(NavigationPage.HasBackButtonProperty, false);
			BackgroundColor = GetResource<Color>("MainWhiteBgColor");

			rootLayout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			mainLayout = new StackLayout();
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0.0, 0.0, 1.0, 1.0));
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

			var pageGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var navigationBarGrid = new Grid();
			Grid.SetRow(navigationBarGrid, 0);
			navigationBarGrid.Children.Add(new CustomNavigationBarDetailPage());
			pageGrid.Children.Add(navigationBarGrid);

			var scrollView = new ScrollView();
			Grid.SetRow(scrollView, 1);

			var formGrid = new Grid { Margin = new Thickness(20.0, 30.0, 20.0, 20.0) };
			for (int i = 0; i < 16; i++)
			{
				formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			formGrid.Children.Add(CreateLabelRow(0, new Thickness(0.0), "PersonalInformation", "RegisterTextStyleBig"));
			formGrid.Children.Add(CreateSeparatorRow(1));
			formGrid.Children.Add(CreateLabelRow(2, new Thickness(0.0, 10.0, 0.0, 0.0), "FirstNameTitle", "RegisterTextStyle"));

			var firstNameEntry = new RoundedEntry();
			firstNameEntry.Placeholder = Translate("FirstName");
			firstNameEntry.Style = GetResource<Style>("RegisterRoundedEntryStyle");
			firstNameEntry.SetBinding(Entry.TextProperty, new Binding("FirstName", BindingMode.OneWayToSource));
			firstNameEntry.SetBinding(RoundedEntry.TextAlignmentProperty, new Binding(".", source: Helper.EndOrStartReverse));
			formGrid.Children.Add(CreateEntryRow(3, firstNameEntry));

			formGrid.Children.Add(CreateLabelRow(4, new Thickness(0.0, 10.0, 0.0, 0.0), "LastNameTitle", "RegisterTextStyle"));

			var lastNameEntry = new RoundedEntry();
			lastNameEntry.Placeholder = Translate("LastName");
			lastNameEntry.Style = GetResource<Style>("RegisterRoundedEntryStyle");
			lastNameEntry.SetBinding(Entry.TextProperty, new Binding("LastName", BindingMode.OneWayToSource));
			lastNameEntry.SetBinding(RoundedEntry.TextAlignmentProperty, new Binding(".", source: Helper.EndOrStartReverse));
			formGrid.Children.Add(CreateEntryRow(5, lastNameEntry));

			formGrid.Children.Add(CreateLabelRow(6, new Thickness(0.0, 5.0, 0.0, 0.0), "SignUpforNewsletter", "RegisterTextStyleBig"));

			var newsletterGrid = new Grid();
			Grid.SetRow(newsletterGrid, 7);
			newsletterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			newsletterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			var newsletterSwitch = new CustomSwitch();
			Grid.SetRow(newsletterSwitch, 0);
			Grid.SetColumn(newsletterSwitch, 0);
			newsletterSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsNewsletterChecked", BindingMode.OneWayToSource));
			newsletterSwitch.Margin = new Thickness(5.0);
			newsletterGrid.Children.Add(newsletterSwitch);
			var newsletterLabel = new Label { HorizontalOptions = LayoutOptions.Start };
			Grid.SetRow(newsletterLabel, 0);
			Grid.SetColumn(newsletterLabel, 1);
			newsletterLabel.Text = Translate("YesThanks");
			newsletterLabel.Margin = new Thickness(5.0);
			newsletterLabel.Style = GetResource<Style>("RegisterTextStyle");
			newsletterLabel.FontSize = GetResource<double>("SmallFontSize");
			newsletterGrid.Children.Add(newsletterLabel);
			formGrid.Children.Add(newsletterGrid);

			formGrid.Children.Add(CreateLabelRow(8, new Thickness(0.0, 30.0, 0.0, 0.0), "SignInInformation", "RegisterTextStyleBig"));
			formGrid.Children.Add(CreateSeparatorRow(9));
			formGrid.Children.Add(CreateLabelRow(10, new Thickness(0.0, 10.0, 0.0, 0.0), "EmailTitle", "RegisterTextStyle"));

			var emailEntry = new RoundedEntry();
			emailEntry.Placeholder = Translate("Email");
			emailEntry.Style = GetResource<Style>("RegisterRoundedEntryStyle");
			emailEntry.SetBinding(Entry.TextProperty, new Binding("Email", BindingMode.OneWayToSource));
			formGrid.Children.Add(CreateEntryRow(11, emailEntry));

			formGrid.Children.Add(CreateLabelRow(12, new Thickness(0.0, 10.0, 0.0, 0.0), "PasswordTitle", "RegisterTextStyle"));

			var passwordEntry = new RoundedEntry();
			passwordEntry.Placeholder = "Password";
			passwordEntry.IsPassword = true;
			passwordEntry.Style = GetResource<Style>("RegisterRoundedEntryStyle");
			passwordEntry.SetBinding(Entry.TextProperty, new Binding("Password", BindingMode.OneWayToSource));
			passwordEntry.SetBinding(RoundedEntry.TextAlignmentProperty, new Binding(".", source: Helper.EndOrStartReverse));
			formGrid.Children.Add(CreateEntryRow(13, passwordEntry));

			formGrid.Children.Add(CreateLabelRow(14, new Thickness(0.0, 10.0, 0.0, 0.0), "ConfirmPasswordTitle", "RegisterTextStyle"));

			var passwordConfirmEntry = new RoundedEntry();
			passwordConfirmEntry.Placeholder = "Confirm Password";
			passwordConfirmEntry.IsPassword = true;
			passwordConfirmEntry.Style = GetResource<Style>("RegisterRoundedEntryStyle");
			passwordConfirmEntry.SetBinding(Entry.TextProperty, new Binding("PasswordConfirm", BindingMode.OneWayToSource));
			passwordConfirmEntry.SetBinding(RoundedEntry.TextAlignmentProperty, new Binding(".", source: Helper.EndOrStartReverse));
			formGrid.Children.Add(CreateEntryRow(15, passwordConfirmEntry));

			var buttonsGrid = new Grid
			{
				Margin = new Thickness(10.0),
				VerticalOptions = LayoutOptions.End
			};
			Grid.SetRow(buttonsGrid, 16);
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var backButton = new RadButton();
			Grid.SetRow(backButton, 0);
			Grid.SetColumn(backButton, 1);
			backButton.Style = GetResource<Style>("RoundButtonStyle");
			backButton.FontSize = GetResource<double>("ButtonFontSize");
			backButton.BackgroundColor = Color.FromHex("#5F6263");
			backButton.Text = Translate("Back");
			backButton.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
			buttonsGrid.Children.Add(backButton);

			var registerButton = new RadButton();
			Grid.SetRow(registerButton, 0);
			Grid.SetColumn(registerButton, 0);
			registerButton.Style = GetResource<Style>("RoundButtonStyle");
			registerButton.FontSize = GetResource<double>("ButtonFontSize");
			registerButton.BackgroundColor = Color.FromHex("#C09284");
			registerButton.Text = Translate("Create_an_account");
			registerButton.SetBinding(Button.CommandProperty, new Binding("RegisterCommand"));
			buttonsGrid.Children.Add(registerButton);

			formGrid.Children.Add(buttonsGrid);

			scrollView.Content = formGrid;
			pageGrid.Children.Add(scrollView);
			mainLayout.Children.Add(pageGrid);
			rootLayout.Children.Add(mainLayout);
			rootLayout.Children.Add(new ProgressPopup());
			Content = rootLayout;
		}

		private static Grid CreateLabelRow(int row, Thickness margin, string textKey, string styleKey)
		{
			var grid = new Grid { Margin = margin };
			Grid.SetRow(grid, row);
			var label = new Label();
			label.Text = Translate(textKey);
			label.Style = GetResource<Style>(styleKey);
			grid.Children.Add(label);
			return grid;
		}

		private static Grid CreateSeparatorRow(int row)
		{
			var grid = new Grid { Margin = new Thickness(0.0, 10.0, 0.0, 0.0) };
			Grid.SetRow(grid, row);
			var separator = new BoxView { HeightRequest = 1.0 };
			separator.BackgroundColor = GetResource<Color>("GoldColor");
			separator.VerticalOptions = LayoutOptions.FillAndExpand;
			separator.HorizontalOptions = LayoutOptions.FillAndExpand;
			grid.Children.Add(separator);
			return grid;
		}

		private static Grid CreateEntryRow(int row, View entry)
		{
			var grid = new Grid();
			Grid.SetRow(grid, row);
			grid.Children.Add(entry);
			return grid;
		}

		private static string Translate(string key)
		{
			// ProvideValue is called with a null service provider, so TranslateExtension must not
			// depend on it.
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}

		private static T GetResource<T>(string key)
		{
			// Throws KeyNotFoundException if the key is missing from application resources, and
			// InvalidCastException if the stored value is not a T.
			return (T)Application.Current.Resources[key];
		}
	}
}
