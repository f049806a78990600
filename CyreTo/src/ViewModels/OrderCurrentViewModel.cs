/*
 * Shows the user's current orders as a list and lets the user reorder, view or track one.
 * InitializeAsync runs LoadData, which fetches orders through the overridable LoadOrders, keeps
 * the raw result in orderHistoryResult and builds ListViewItems from it. ReOrder and ViewOrder
 * look the tapped row back up in that stored result by entity_id, so they can find an order only
 * after a load has completed. TrackOrder instead asks the catalog service for tracking by the
 * row's order_id, then opens a carrier tracking page or shows a no-tracking dialog.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using CyreTo.Models;
using CyreTo.Services;
using System.Collections.Generic;
using CyreTo.Contracts.Services.General;
using CyreTo.Contracts.Services.Data;
using CyreTo.Constants;
using CyreTo.MagentoModels;
using CyreTo.AppResources;
using CyreTo.ViewModels.Base;

namespace CyreTo.ViewModels
{
    public class OrderCurrentViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;
        protected readonly ICatalogDataService _catalogDataService;

        /// <summary>
        /// Raw result of the last LoadData. It stays null until a load returns one, and until then
        /// ReOrder and ViewOrder find no order and pass null on.
        /// </summary>
        OrderHistoryResult orderHistoryResult;

        /// <summary>
        /// Each read of these command properties builds a new Command instance.
        /// </summary>
        public ICommand BackCommand => new Command(OnBackCommand);
        async void OnBackCommand()
        {
            await _navigationService.PopToAsync();
        }
        public ICommand ReOrderCommand => new Command<Item>(ReOrder);
        async void ReOrder(Item menuItem)
        {
            // SingleOrDefault throws if two orders share the row's Id. If none matches it yields
            // null, and a null id then goes to the service.
            Item5 orderObj = orderHistoryResult?.items.SingleOrDefault(x => x.entity_id == menuItem.Id);
            DisplayProgressPopup = true;
            string successfullyReorder = await _catalogDataService.LoadUserReOrder(orderObj?.entity_id);
            DisplayProgressPopup = false;
            // Only the exact string "true" counts as success. Any other reply, including null,
            // shows the failure dialog.
            if (successfullyReorder == "true")
            {
                await _dialogService.ShowDialog(Resources.DataUpdated, "", Resources.OK);
                // The Cart tab is selected before popping to the root, so the user lands on the
                // cart.
                Helper.SelectHomeTabByIndex(MainTab.Cart);
                await _navigationService.PopToRootAsync();
            }
            else
            {
                await _dialogService.ShowDialog(Resources.FaildTryAgain, "", Resources.OK);

            }

        }
        public ICommand ViewOrderCommand => new Command<Item>(ViewOrder);
        async void ViewOrder(Item menuItem)
        {
            Item5 orderObj = orderHistoryResult?.items.SingleOrDefault(x => x.entity_id == menuItem.Id);
            // The matched order, or null, is passed as the navigation data for the details page.
            await _navigationService.NavigateToAsync<OrderDetailsViewModel>(orderObj);
        }
        public ICommand TrackOrderCommand => new Command<Item>(TrackOrder);
        async void TrackOrder(Item menuItem)
        {

            DisplayProgressPopup = true;
            // Tracking is keyed by order_id, which LoadData copies from the order's first line
            // item, not by entity_id.
            OrderTrackResult orderTrackResult = await _catalogDataService.LoadUserOrderTrack(menuItem?.order_id);
            try
            {
                // Only the first track of the first item is checked. An empty items or tracks list
                // throws on [0] and ends in the catch, which shows the no-tracking dialog.
                if (orderTrackResult?.items?[0]?.tracks?[0]?.carrier_code == "smsashipping")
                {
                    string smsaorderNumber = orderTrackResult?.items?[0]?.tracks?[0]?.track_number;
                    await _navigationService.NavigateToAsync<WebFormViewModel>($"TrackingSMSA:{smsaorderNumber}");
                }
                if (orderTrackResult?.items?[0]?.tracks?[0]?.carrier_code == "aramex")
                {
                    string Aramexorder = orderTrackResult?.items?[0]?.tracks?[0]?.track_number;
                    await _navigationService.NavigateToAsync<WebFormViewModel>($"aramex:{Aramexorder}");
                }
                // DHL matches any carrier code containing "dhl", while the other two carriers need
                // an exact match.
                if (orderTrackResult?.items?[0]?.tracks?[0]?.carrier_code?.IndexOf("dhl") >= 0)
                {
                    string dhlorderNumber = orderTrackResult?.items?[0]?.tracks?[0]?.track_number;
                    await _navigationService.NavigateToAsync<WebFormViewModel>($"TrackingDHL:{dhlorderNumber}");
                }
                // No carrier at all is treated as no tracking, like the "custom" carrier.
                if ((orderTrackResult?.items?[0]?.tracks?[0]?.carrier_code ?? "custom") == "custom")
                {
                    await _dialogService.ShowDialog(Resources.NoTrackingFound, "", Resources.OK);
                }
            }
            catch (System.Exception)
            {
                await _dialogService.ShowDialog(Resources.NoTrackingFound, "", Resources.OK);
            }
            // This line is also reached after the catch, so the popup closes whether or not a
            // dialog was shown.
            DisplayProgressPopup = false;
        }

        public OrderCurrentViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            IAuthenticationService authenticationService,
            ISettingsService settingsService,
            ICatalogDataService catalogDataService
        ) : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;
        }

        public override async Task InitializeAsync(object data)
        {
            // The navigation data is not used, and every initialization reloads the orders from
            // the service.
            await LoadData();
        }

        /// <summary>
        /// The orders this list shows; OrderHistoryViewModel shows the completed ones instead.
        /// </summary>
        protected virtual Task<OrderHistoryResult> LoadOrders()
        {
            return _catalogDataService.LoadUserOrderCurrent();
        }

        public async Task LoadData()
        {
            DisplayProgressPopup = true;
            orderHistoryResult = await LoadOrders();
            if (orderHistoryResult != null)
            {
                // The list is replaced only when a result arrives, so a null result leaves the
                // previous rows in place.
                ListViewItems = new ObservableCollection<Item>();
                 List<Item5> items = orderHistoryResult?.items;
                // Rows are ordered by entity_id descending; for example, ids 5, 12 and 9 show as
                // 12, 9, 5.
                items?.OrderByDescending(x => x.entity_id).ForEach(x =>
                {
                    var stat = x.status;
                    // In right-to-left layout the three known statuses are swapped for fixed
                    // Arabic labels. Any other status is shown as received.
                    if (x.status == "pending" && Helper.IsRtl)
                    {
                        stat = "جاري الإنتظار";
                    }
                    if (x.status == "processing" && Helper.IsRtl)
                    {
                        stat = "في المعالجة";
                    }
                    if (x.status == "handled" && Helper.IsRtl)
                    {
                        stat = "تمت المعالجة";
                    }
                    // Example row: increment_id 100000012, base_grand_total 150.5 and code USD
                    // give OrderId "#100000012" and PriceFormatted "150.5 USD".
                    ListViewItems.Add(

                        new Item
                        {
                            Id = x.entity_id,
                            order_id = x.items[0].order_id,
                            OrderId = "#" + x.increment_id.ToString(),
                            OrderStatus = stat,
                            Updated_at = x.updated_at,
                            PriceFormatted =  x.base_grand_total.ToString() + " " + x.base_currency_code,
                            IsInStock = true,
                            IsSelected = true
                        }
                    );

                });
            }
            if (orderHistoryResult?.items != null)
            {
                // The empty message is set only for an empty, non-null list. A null result sets
                // neither rows nor the message.
                if (orderHistoryResult?.items.Count == 0)
                {
                    EmptyItemsTitle = Resources.NoItemsFound;

                }
            }
            DisplayProgressPopup = false;
        }

    }

}
