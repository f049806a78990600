/*
 * Builds the item detail page in code and binds every control by property path to the page's
 * binding context, which the paths show to be the item detail view model. The item detail controls
 * go into mainLayout, the quantity and add-to-cart controls for SolutionItem go into a popup whose
 * visibility follows SolutionPopupIsOpened, and a cart button goes on the toolbar. The back button
 * closes that popup before it leaves the page. InitializeLayoutBindings only adds views and never
 * clears them, so it should run once per page instance.
 */
using Com.OneSignal;
using CyreTo.ViewModels;
using CyreTo.Views;
using PanCardView;
using System.Collections.Generic;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using CarouselView = PanCardView.CarouselView;

namespace CyreTo.Views
{
    public partial class ItemDetailView : ContentPage
    {
        /// <summary>
        /// Base is called once here with its result discarded.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning true consumes the back press so the page stays put while only the popup
            // closes; returning false lets the platform navigate back as usual.
            if (viewModel.SolutionPopupIsOpened)
            {
                // Setting the flag closes the popup, because IsOpen is bound to this property in
                // InitializeLayoutBindings.
                viewModel.SolutionPopupIsOpened = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// None of these bindings names a source, so each path resolves against the BindingContext
        /// inherited from the page; until a context is set, the controls show default values.
        /// </summary>
        private void InitializeLayoutBindings()
        {
            // Solution popup
            popup.SetBinding(RadPopup.IsOpenProperty, "SolutionPopupIsOpened");

            // The popup's fields all read from SolutionItem, so changing that object on the view
            // model refills the whole popup.
            var solutionImage = new Image();
            solutionImage.SetBinding(Image.SourceProperty, "SolutionItem.Image");

            var solutionNameLabel = new Label();
            solutionNameLabel.SetBinding(Label.TextProperty, "SolutionItem.Name");

            var solutionShortDescriptionLabel = new Label();
            solutionShortDescriptionLabel.SetBinding(Label.TextProperty, "SolutionItem.ShortDescription");

            var solutionPriceLabel = new Label();
            solutionPriceLabel.SetBinding(Label.TextProperty, "SolutionItem.PriceFormatted");

            var solutionMinusButton = new Button { Text = "-" };
            // The unqualified IsEnabledProperty is the VisualElement property inherited by
            // ContentPage, so the same property is bound here on a Button.
            solutionMinusButton.SetBinding(IsEnabledProperty, "IsEnabled");
            solutionMinusButton.SetBinding(Button.CommandProperty, "SolutionMinusCommand");
            // The "." path passes the whole binding context itself as the command parameter, not a
            // single field.
            solutionMinusButton.SetBinding(Button.CommandParameterProperty, ".");

            var solutionQuantityLabel = new Label();
            solutionQuantityLabel.SetBinding(Label.TextProperty, "SolutionItem.QuantityToAddToCart");

            var solutionPlusButton = new Button { Text = "+" };
            solutionPlusButton.SetBinding(IsEnabledProperty, "IsEnabled");
            solutionPlusButton.SetBinding(Button.CommandProperty, "SolutionPlusCommand");
            solutionPlusButton.SetBinding(Button.CommandParameterProperty, ".");

            // The button's text comes from the localized resources, so it matches the cart tab
            // label.
            var solutionAddToCartButton = new Button { ImageSource = "add_to_cart2", Text = AppResources.Resources.TabTextCart };
            solutionAddToCartButton.SetBinding(Button.CommandProperty, "SolutionAddToCartCommand");

            var solutionCloseButton = new Button { Text = AppResources.Resources.ContinueShopping };
            solutionCloseButton.SetBinding(Button.CommandProperty, "SolutionCloseCommand");

            // Assigning Content replaces whatever the popup held before; the children stack in the
            // order listed, with the quantity row between the price and the add-to-cart button.
            popup.Content = new StackLayout
            {
                Children =
                {
                    solutionImage,
                    solutionNameLabel,
                    solutionShortDescriptionLabel,
                    solutionPriceLabel,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { solutionMinusButton, solutionQuantityLabel, solutionPlusButton }
                    },
                    solutionAddToCartButton,
                    solutionCloseButton
                }
            };

            // Item details
            mainLayout.SetBinding(IsEnabledProperty, "IsEnabled");

            // CarouselView here is PanCardView's type because of the alias in the using list; the
            // Xamarin.Forms type with the same name is not used.
            var imageRotator = new CarouselView { ItemTemplate = CreateImageTemplate(), HeightRequest = 300 };
            imageRotator.SetBinding(CardsView.ItemsSourceProperty, "SelectedItem.ImageCollection");
            // The shown index is bound to RotatorSelectedIndex, so the view model can read or set
            // which image is on screen.
            imageRotator.SetBinding(CardsView.SelectedIndexProperty, "RotatorSelectedIndex");
            // A tap on the images shows them full screen.
            var imageTap = new TapGestureRecognizer();
            imageTap.SetBinding(TapGestureRecognizer.CommandProperty, "ZoomCommand");
            imageRotator.GestureRecognizers.Add(imageTap);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "SelectedItem.Name");

            var stockLabel = new Label();
            stockLabel.SetBinding(Label.TextProperty, "SelectedItem.AvailableInStock");

            var stockStatusLabel = new Label();
            // Helper fills either AvailableInStock or OutOfStock and leaves the other empty, so
            // one of the two stock labels shows.
            stockStatusLabel.SetBinding(Label.TextProperty, "SelectedItem.OutOfStock");

            var shortDescriptionLabel = new Label();
            shortDescriptionLabel.SetBinding(Label.TextProperty, "SelectedItem.ShortDescription");

            var priceLabel = new Label();
            priceLabel.SetBinding(Label.TextProperty, "SelectedItem.PriceFormatted");

            var bundleLayout = new StackLayout();
            // The bundle section picks the left and right lens options, the configurable section
            // the product's variant.
            bundleLayout.SetBinding(IsVisibleProperty, "IsBundleItem");
            // Each entry in ProductLinksLeft is shown by its sku property; the title shows the
            // left prescription text.
            var leftPicker = new Picker { ItemDisplayBinding = new Binding("sku") };
            leftPicker.SetBinding(Picker.TitleProperty, "SelectedItem.LeftPrescription");
            leftPicker.SetBinding(Picker.ItemsSourceProperty, "SelectedItem.ProductLinksLeft");
            // TwoWay writes the user's choice back to ProductLinksLeftIndex; an index of -1 means
            // nothing is selected.
            leftPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedItem.ProductLinksLeftIndex", BindingMode.TwoWay);
            var rightPicker = new Picker { ItemDisplayBinding = new Binding("sku") };
            rightPicker.SetBinding(Picker.TitleProperty, "SelectedItem.RightPrescription");
            rightPicker.SetBinding(Picker.ItemsSourceProperty, "SelectedItem.ProductLinksRight");
            // The right picker mirrors the left one and keeps its own index, so the two sides are
            // chosen separately.
            rightPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedItem.ProductLinksRightIndex", BindingMode.TwoWay);
            bundleLayout.Children.Add(leftPicker);
            bundleLayout.Children.Add(rightPicker);

            var configurableImagesLayout = new StackLayout();
            configurableImagesLayout.SetBinding(IsVisibleProperty, "IsConfigurableImagesVisible");
            // Variants are listed by their name property.
            var variantPicker = new Picker { ItemDisplayBinding = new Binding("name") };
            variantPicker.SetBinding(Picker.ItemsSourceProperty, "ConfigurableChildren");
            // Unlike the bundle pickers, this binds the selected object rather than an index, so
            // SelectedConfigurableChild receives the chosen child itself.
            variantPicker.SetBinding(Picker.SelectedItemProperty, "SelectedConfigurableChild", BindingMode.TwoWay);
            configurableImagesLayout.Children.Add(variantPicker);

            var minusButton = new Button { Text = "-" };
            minusButton.SetBinding(IsEnabledProperty, "IsEnabled");
            minusButton.SetBinding(Button.CommandProperty, "MinusCommand");
            // As in the popup, "." passes the binding context; MinusCommand and PlusCommand change
            // SelectedItem.QuantityToAddToCart, which the label between the buttons shows.
            minusButton.SetBinding(Button.CommandParameterProperty, ".");

            var quantityLabel = new Label();
            quantityLabel.SetBinding(Label.TextProperty, "SelectedItem.QuantityToAddToCart");

            var plusButton = new Button { Text = "+" };
            plusButton.SetBinding(IsEnabledProperty, "IsEnabled");
            plusButton.SetBinding(Button.CommandProperty, "PlusCommand");
            plusButton.SetBinding(Button.CommandParameterProperty, ".");

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "SelectedItem.Description");

            var addToCartButton = new Button { ImageSource = "add_to_cart2", Text = AppResources.Resources.TabTextCart };
            addToCartButton.SetBinding(Button.CommandProperty, "AddToCartCommand");

            // Each view is appended after whatever mainLayout already holds, so this sequence sets
            // the on-screen order from the images down to the add-to-cart button.
            mainLayout.Children.Add(imageRotator);
            mainLayout.Children.Add(nameLabel);
            mainLayout.Children.Add(stockLabel);
            mainLayout.Children.Add(stockStatusLabel);
            mainLayout.Children.Add(shortDescriptionLabel);
            mainLayout.Children.Add(priceLabel);
            mainLayout.Children.Add(bundleLayout);
            mainLayout.Children.Add(configurableImagesLayout);
            // The quantity row is built inline because nothing else needs a reference to it.
            mainLayout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { minusButton, quantityLabel, plusButton }
            });
            mainLayout.Children.Add(descriptionLabel);
            mainLayout.Children.Add(addToCartButton);

            // Top bar
            var cartToolbarItem = new ToolbarItem { IconImageSource = "icon_top_bar_cart" };
            // The toolbar item is bound like the controls, so tapping it runs
            // GoToCartTopBarCommand on the view model.
            cartToolbarItem.SetBinding(MenuItem.CommandProperty, "GoToCartTopBarCommand");
            // Because ToolbarItems is appended, a second call would show a second cart icon.
            ToolbarItems.Add(cartToolbarItem);
        }
    }
}
