/*
 * Combines the fields read from the store's product JSON with display state that the view models
 * fill in: stock text, images, lens links and prescriptions, favourite icons, and cart and order
 * ids. Members that a row shows after it is bound go through SetProperty over the private fields.
 * The rest are plain properties that raise nothing when they change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyreTo.Controls;

namespace CyreTo.Models
{
    /// <summary>
    /// A product as the store lists it (id, sku, name, price, type_id, updated_at and
    /// custom_attributes are read from the store's JSON), also used as the row of the product,
    /// cart, order and address lists. Rows are cached as JSON, so every member has a setter.
    /// </summary>
    public class Item : ObservableBase
    {
        private string _name;
        private double _price;
        private string _priceAfter;
        private int _quantity;
        private int _quantityToAddToCart;
        private string _availableInStock;
        private string _outOfStock;
        private string _favouriteIcon;
        private string _animationIcon;
        private double _iconOpacity;
        /// <summary>
        /// Initialised to true so every new row starts with its buttons enabled; TabCartSection
        /// also sets it explicitly when it builds cart rows.
        /// </summary>
        private bool _isEnabled = true;

        public int Id { get; set; }
        public string Sku { get; set; }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public double Price { get => _price; set => SetProperty(ref _price, value); }
        public List<MagentoModels.CustomAttributeChild> Custom_attributes { get; set; }
        public string Type_id { get; set; }
        public string Updated_at { get; set; }

        public string Image { get; set; }
        public string Thumnbnail { get; set; }
        public string Brand { get; set; }
        /// <summary>
        /// In a cart row this holds the line total, Helper.FormatPrice of price times quantity, not
        /// the unit price; price 25 with quantity 3 is formatted from 75.
        /// </summary>
        public string PriceFormatted { get; set; }
        public string PriceAfter { get => _priceAfter; set => SetProperty(ref _priceAfter, value); }
        public string ShortDescription { get; set; }
        /// <summary>
        /// Cart rows put the cached item's Brand here, or null when the item was not added on this
        /// device.
        /// </summary>
        public string Description { get; set; }
        public bool IsLastPage { get; set; }
        public bool HasChild { get; set; }

        public int Quantity { get => _quantity; set => SetProperty(ref _quantity, value); }
        public int QuantityToAddToCart { get => _quantityToAddToCart; set => SetProperty(ref _quantityToAddToCart, value); }
        /// <summary>
        /// CartItemID and quote_id come from the online cart's item_id and quote_id when
        /// TabCartSection rebuilds its rows.
        /// </summary>
        public int CartItemID { get; set; }
        public string quote_id { get; set; }

        public string SkuOrg { get; set; }
        public string SkuModified { get; set; }
        public string NameModified { get; set; }
        public string SizeCode { get; set; }
        public string ColorCode { get; set; }
        /// <summary>
        /// Nullable, so a row can carry no stock answer at all as well as true or false.
        /// </summary>
        public bool? IsInStock { get; set; }
        public string AvailableInStock { get => _availableInStock; set => SetProperty(ref _availableInStock, value); }
        public string OutOfStock { get => _outOfStock; set => SetProperty(ref _outOfStock, value); }
        public ObservableCollection<RotatorModel> ImageCollection { get; set; }
        public List<RotatorModel> ImageCollectionOrg { get; set; }
        public List<ProductLink> ProductLinksLeft { get; set; }
        /// <summary>
        /// Each index goes with the link list above it; nothing in this class keeps the index
        /// within the range of that list.
        /// </summary>
        public int ProductLinksLeftIndex { get; set; }
        public List<ProductLink> ProductLinksRight { get; set; }
        public int ProductLinksRightIndex { get; set; }
        public string LeftPrescription { get; set; }
        public string RightPrescription { get; set; }

        public string FavouriteIcon { get => _favouriteIcon; set => SetProperty(ref _favouriteIcon, value); }
        public string AnimationIcon { get => _animationIcon; set => SetProperty(ref _animationIcon, value); }
        public double IconOpacity { get => _iconOpacity; set => SetProperty(ref _iconOpacity, value); }

        /// <summary>
        /// Bound two-way to the cart row's buttons; true until a view model turns a row off.
        /// </summary>
        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }

        public int order_id { get; set; }
        public string OrderId { get; set; }
        public string OrderStatus { get; set; }
        public bool IsSelected { get; set; }
    }
}
