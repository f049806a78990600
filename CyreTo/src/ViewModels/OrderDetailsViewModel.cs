/*
 * Fills the order-detail screen from an Item5 order handed to InitializeAsync, turning it into a
 * one-row ListViewItems summary, a Products list, a shipping Address and three amount strings.
 * Every value goes through its property setter, so OnPropertyChanged tells the view about it.
 * Amounts are joined with the order's currency code as raw text; no number formatting is applied.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.ViewModels.Base;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// One order from the current orders: its row, products, shipping address, payment method and
    /// amounts. Everything comes from the order handed over; nothing is loaded.
    /// </summary>
    public class OrderDetailsViewModel : ViewModelBase
    {
        private Address _myAddress;
        private string _paymentMethod;
        private string _shippingAmount;
        private string _subTotal;
        private string _total;
        private ObservableCollection<Item> _products;

        public OrderDetailsViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService)
            : base(connectionService, navigationService, dialogService)
        {
        }

        /// <summary>
        /// Nothing here awaits, so the returned task is already complete. If data is not an Item5,
        /// and null never is, nothing is assigned and the properties keep their earlier values,
        /// which are null on the first call.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data is Item5 order)
            {
                // The row shows without the view, reorder and track buttons (IsSelected false).
                ListViewItems = new ObservableCollection<Item>
                {
                    new Item
                    {
                        // For example, increment_id 000000012 gives OrderId "#000000012", and a
                        // grand total whose string form is 59.5 with code USD gives "59.5 USD".
                        Id = order.entity_id,
                        OrderId = "#" + order.increment_id,
                        OrderStatus = order.status,
                        Updated_at = order.updated_at,
                        PriceFormatted = order.base_grand_total + " " + order.base_currency_code
                    }
                };

                // A null items list gives an empty collection rather than a null one. The (int)
                // cast drops any fraction of qty_ordered. Every product uses the order's currency
                // code.
                Products = new ObservableCollection<Item>(order.items?.Select(x => new Item
                {
                    Name = x.name,
                    Quantity = (int)x.qty_ordered,
                    PriceFormatted = x.row_total + " " + order.base_currency_code
                }) ?? Enumerable.Empty<Item>());

                // Only the first shipping assignment is read. A null anywhere along the chain
                // leaves shippingAddress null.
                Address2 shippingAddress = order.extension_attributes?.shipping_assignments?.FirstOrDefault()?.shipping?.address;
                // An Address is created even without a shipping address, because null parts join
                // as empty strings. Fullname then becomes " " and address " - ". With a city of
                // Town and streets ["A St", "B St"], address is "Town - A St"; later street lines
                // are dropped.
                MyAddress = new Address
                {
                    fullname = shippingAddress?.firstname + " " + shippingAddress?.lastname,
                    email = shippingAddress?.email,
                    address = shippingAddress?.city + " - " + shippingAddress?.street?.FirstOrDefault(),
                    telephone = shippingAddress?.telephone
                };

                // Null when the order has no payment.
                PaymentMethod = order.payment?.method;
                // ShippingAmount, SubTotal and Total share the "amount code" form, and Total
                // repeats the row's PriceFormatted.
                ShippingAmount = order.base_shipping_amount + " " + order.base_currency_code;
                SubTotal = order.base_subtotal + " " + order.base_currency_code;
                Total = order.base_grand_total + " " + order.base_currency_code;
            }
        }

        public Address MyAddress
        {
            get => _myAddress;
            // This setter, like the others below, raises OnPropertyChanged on every assignment,
            // even when the value is equal to the current one.
            set
            {
                _myAddress = value;
                OnPropertyChanged(nameof(MyAddress));
            }
        }

        public ObservableCollection<Item> Products
        {
            get => _products;
            set
            {
                _products = value;
                OnPropertyChanged(nameof(Products));
            }
        }

        public string PaymentMethod
        {
            get => _paymentMethod;
            set
            {
                _paymentMethod = value;
                OnPropertyChanged(nameof(PaymentMethod));
            }
        }

        public string ShippingAmount
        {
            get => _shippingAmount;
            set
            {
                _shippingAmount = value;
                OnPropertyChanged(nameof(ShippingAmount));
            }
        }

        public string SubTotal
        {
            get => _subTotal;
            set
            {
                _subTotal = value;
                OnPropertyChanged(nameof(SubTotal));
            }
        }

        public string Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }
    }
}
