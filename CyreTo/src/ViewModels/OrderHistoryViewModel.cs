/*
 * Shows the shopper's completed orders by reusing OrderCurrentViewModel unchanged, apart from
 * where the orders come from: LoadOrders is overridden to ask the catalog service for the history.
 */
using System.Threading.Tasks;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// The shopper's completed orders, with the same view, reorder and track commands as the
    /// current orders.
    /// </summary>
    public class OrderHistoryViewModel : OrderCurrentViewModel
    {
        /// <summary>
        /// All six services are passed on to the base unchanged; _catalogDataService is the base's
        /// field.
        /// </summary>
        public OrderHistoryViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            IAuthenticationService authenticationService,
            ISettingsService settingsService,
            ICatalogDataService catalogDataService
        ) : base(connectionService, navigationService, dialogService, authenticationService, settingsService, catalogDataService)
        {
        }

        /// <summary>
        /// The service's task is returned without being awaited, so any failure surfaces wherever
        /// the caller awaits it.
        /// </summary>
        protected override Task<OrderHistoryResult> LoadOrders()
        {
            return _catalogDataService.LoadUserOrderHistory();
        }
    }
}
