/*
 * Builds a profile tab in code: a login panel for anonymous users and, for signed-in users, a grid
 * of command tiles with editable name, email and newsletter fields and an update button. The bound
 * IsUserAuthenticated value decides what shows: an inverse converter shows loginButton when it is
 * false, and profileGrid shows when it is true. Every control binds by path to the view's
 * BindingContext, which supplies the commands and field values. Text comes from TranslateExtension
 * and styles from application resources, so every key must exist before construction.
 */
using System;
using CyreTo.Controls;
using CyreTo.Extensions;
using CyreTo.Services;
using CyreTo.Services.Data;
using CyreTo.Views.Shared;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabProfileView : ContentView
    {
        /// <summary>
        /// Assigned only by InitializeComponent; the constructor reads these after it runs, so they
        /// stay null if building the tree throws.
        /// </summary>
        private AbsoluteLayout rootLayout;
        /// <summary>
        /// Fills rootLayout through proportional bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All,
        /// so it takes the layout's full width and height.
        /// </summary>
        private StackLayout mainLayout;

        public TabProfileView()
        {
            try
            {
                InitializeComponent();
                // Pushes the view's BindingContext down to the built tree; skipped while it is
                // null, so a context set later reaches the children by normal inheritance.
                if (rootLayout != null && BindingContext != null)
                {
                    rootLayout.BindingContext = BindingContext;
                }

                if (mainLayout != null && BindingContext != null)
                {
                    mainLayout.BindingContext = BindingContext;
                }
            }
            catch (Exception e)
            {
                // Any failure while building the view is reported here instead of escaping the
                // constructor, leaving the view with whatever Content was set.
                CyreTo.Services.Helper.ShowInnerError(e, "EXCEPTIONOCCURED");
            }

        }

        /// <summary>
        /// The tree is built in code; controls in contentGrid share row 0, so loginPanel draws over
        /// updatePasswordControl.
        /// </summary>
        private void InitializeComponent()
        {
            var updatePasswordControl = new _ControlsUpdatePassword();

            // Greeting and login prompt
            var helloLabel = new Label
            {
                Text = Translate("Hello"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = GetResource<Style>("RegularStyle")
            };

            var fullNameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = GetResource<Style>("RegularStyle"),
                TextColor = GetResource<Color>("BrownColor")
            };
            fullNameLabel.SetBinding(Label.TextProperty, "FullName");

            var loginButton = new Button
            {
                Text = Translate("LoginHereOrCreateNewAccount"),
                Style = GetResource<Style>("LoginLinkStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = GetResource<double>("MediumFontSize")
            };
            loginButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsUserAuthenticated", converter: GetResource<IValueConverter>("InverseBooleanConverter")));
            loginButton.SetBinding(Button.CommandProperty, "LoginCommand");

            var loginPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5)
            };
            loginPanel.Children.Add(helloLabel);
            loginPanel.Children.Add(fullNameLabel);
            loginPanel.Children.Add(loginButton);

            // Profile area for signed-in users
            var profileGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5, 5, 5, 0),
                Margin = new Thickness(0, 5, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            profileGrid.SetBinding(VisualElement.IsVisibleProperty, "IsUserAuthenticated");

            profileGrid.Children.Add(CreateTile("CurrentOrderCommand", "icon_profile_currentorder", "CurrentOrder", 3), 0, 0);
            profileGrid.Children.Add(CreateTile("HistoryCommand", "icon_profile_history", "History", 3), 1, 0);
            profileGrid.Children.Add(CreateTile("AddressesCommand", "icon_profile_addresses", "Addresses", 3), 0, 1);
            profileGrid.Children.Add(CreateTile("UpdatePasswordCommand", "icon_profile_changepassword", "ChangePassword", 5), 1, 1);

            // First and last name
            var firstNameTitleGrid = new Grid { Margin = new Thickness(0, 5, 0, -5) };
            firstNameTitleGrid.Children.Add(new Label
            {
                Text = Translate("FirstNameTitle"),
                Style = GetResource<Style>("RegisterTextStyle")
            });

            var firstNameEntry = new RoundedEntry
            {
                Placeholder = Translate("FirstName"),
                Style = GetResource<Style>("RegisterRoundedEntryStyle")
            };
            firstNameEntry.SetBinding(Entry.TextProperty, "FirstName", BindingMode.TwoWay);
            firstNameEntry.SetBinding(RoundedEntry.TextAlignmentProperty,
                new Binding(".", source: CyreTo.Services.Helper.EndOrStartReverse));
            var firstNameEntryGrid = new Grid();
            firstNameEntryGrid.Children.Add(firstNameEntry);

            var lastNameTitleGrid = new Grid { Margin = new Thickness(0, 5, 0, -5) };
            lastNameTitleGrid.Children.Add(new Label
            {
                Text = Translate("LastNameTitle"),
                Style = GetResource<Style>("RegisterTextStyle")
            });

            var lastNameEntry = new RoundedEntry
            {
                Placeholder = Translate("LastName"),
                Style = GetResource<Style>("RegisterRoundedEntryStyle")
            };
            lastNameEntry.SetBinding(Entry.TextProperty, "LastName", BindingMode.TwoWay);
            lastNameEntry.SetBinding(RoundedEntry.TextAlignmentProperty,
                new Binding(".", source: CyreTo.Services.Helper.EndOrStartReverse));
            var lastNameEntryGrid = new Grid();
            lastNameEntryGrid.Children.Add(lastNameEntry);

            var nameGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            Grid.SetRow(nameGrid, 2);
            nameGrid.Children.Add(firstNameTitleGrid, 0, 0);
            nameGrid.Children.Add(firstNameEntryGrid, 0, 1);
            nameGrid.Children.Add(lastNameTitleGrid, 1, 0);
            nameGrid.Children.Add(lastNameEntryGrid, 1, 1);

            var nameSection = new StackLayout
            {
                Margin = new Thickness(5, 0),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            nameSection.Children.Add(nameGrid);
            profileGrid.Children.Add(nameSection, 0, 2);
            Grid.SetColumnSpan(nameSection, 2);

            // Email
            var emailTitleGrid = new Grid { Margin = new Thickness(5, 5, 5, -5) };
            emailTitleGrid.Children.Add(new Label
            {
                Text = Translate("EmailTitle"),
                Style = GetResource<Style>("RegisterTextStyle")
            });
            profileGrid.Children.Add(emailTitleGrid, 0, 3);
            Grid.SetColumnSpan(emailTitleGrid, 2);

            var emailEntry = new RoundedEntry
            {
                Placeholder = Translate("Email"),
                Style = GetResource<Style>("RegisterRoundedEntryStyle")
            };
            emailEntry.SetBinding(Entry.TextProperty, "Email", BindingMode.TwoWay);
            var emailGrid = new Grid { Margin = new Thickness(5, 0) };
            emailGrid.Children.Add(emailEntry);
            profileGrid.Children.Add(emailGrid, 0, 4);
            Grid.SetColumnSpan(emailGrid, 2);

            // Newsletter and update
            var newsletterSwitch = new CustomSwitch { Margin = new Thickness(5) };
            newsletterSwitch.SetBinding(Switch.IsToggledProperty, "IsNewsletterChecked", BindingMode.TwoWay);

            var newsletterLabel = new Label
            {
                Text = Translate("SignUpforNewsletter"),
                Margin = new Thickness(5),
                Style = GetResource<Style>("RegisterTextStyle")
            };

            var updateButton = new RadButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = GetResource<Style>("RoundButtonStyle"),
                FontSize = GetResource<double>("ButtonFontSize"),
                BackgroundColor = Color.FromRgb(192, 146, 132),
                Text = Translate("Update")
            };
            updateButton.SetBinding(Button.CommandProperty, "UpdateCommand");

            var footer = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            footer.Children.Add(newsletterSwitch);
            footer.Children.Add(newsletterLabel);
            footer.Children.Add(updateButton);
            profileGrid.Children.Add(footer, 0, 5);
            Grid.SetColumnSpan(footer, 2);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            contentGrid.Children.Add(updatePasswordControl, 0, 0);
            contentGrid.Children.Add(loginPanel, 0, 0);
            contentGrid.Children.Add(profileGrid, 0, 1);

            mainLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            mainLayout.Children.Add(contentGrid);

            rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(mainLayout);

            Content = rootLayout;
        }

        /// <summary>
        /// The margin is applied on all four sides of the tile; the password tile passes 5 where
        /// the others pass 3.
        /// </summary>
        private static RadBorder CreateTile(string commandPath, string icon, string titleKey, double margin)
        {
            var tapGesture = new TapGestureRecognizer();
            // The path resolves against the tile's inherited BindingContext, so a tap on the
            // CurrentOrder tile runs CurrentOrderCommand on the view's context; a missing property
            // leaves Command unset and the tap does nothing.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);

            var tileContent = new StackLayout();
            // Taps are caught on the stack that holds the icon and label, not on the border around
            // it.
            tileContent.GestureRecognizers.Add(tapGesture);
            // The icon string converts implicitly to an ImageSource, and the width stays fixed at
            // 50 while the height follows the layout.
            tileContent.Children.Add(new Image
            {
                Source = icon,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            tileContent.Children.Add(new Label
            {
                Text = Translate(titleKey),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("RegularStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            });

            // A single value in Thickness(8) rounds all four corners equally.
            return new RadBorder
            {
                CornerRadius = new Thickness(8),
                BackgroundColor = Color.White,
                BorderColor = Color.FromRgb(184, 184, 183),
                Padding = new Thickness(0),
                Margin = new Thickness(margin),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = tileContent
            };
        }

        /// <summary>
        /// Text is read once, when the view is built, so a later language change does not update
        /// labels already created.
        /// </summary>
        private static string Translate(string key)
        {
            // Calls the markup extension directly with no service provider, so TranslateExtension
            // must not need one.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Value-type resources are unboxed, so a font size stored as an int instead of a double
        /// fails the cast and is not converted.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            // Throws KeyNotFoundException for a missing key and InvalidCastException when the
            // stored type is not T.
            return (T)Application.Current.Resources[key];
        }

    }
}
