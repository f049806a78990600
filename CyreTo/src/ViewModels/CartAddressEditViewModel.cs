/*
 * Backs a page that edits or adds a cart address, either as a guest address kept in
 * Global.GuestAddress or as a saved address on the signed-in customer's profile. InitializeAsync
 * runs first. It fills the country list, reads the navigation argument to choose guest or account
 * mode and add or update mode, and preloads addressDetails from the guest address or the stored
 * profile. Choosing a country goes through CountrySelected, which rebuilds the zone list and
 * refreshes the calling-code prefix in CountryCode. OnUpdateCommand checks the form with
 * IsFormValid. It then either stores a guest Address in Global, or loads the profile, edits it and
 * sends the whole customer back through the authentication service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyreTo.AppResources;
using CyreTo.Constants;
using CyreTo.Contracts.Services.Data;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using CyreTo.Services;
using CyreTo.ViewModels.Base;
using Xamarin.Forms;

namespace CyreTo.ViewModels
{
    /// <summary>
    /// Two values carry the mode. IsUserLoggedIn picks the guest path, which writes only to Global,
    /// or the account path, which writes to the remote profile. UpdateButtonTitle, compared with
    /// the localized Update and AddNew texts, picks editing or appending. A title matching neither
    /// text makes the update command do nothing once validation passes.
    /// </summary>
    public class CartAddressEditViewModel : ViewModelBase
    {
        private string EmailTemp = "";

        /// <summary>
        /// Every account-mode read and write in this class goes through this service: loading the
        /// country list, loading the customer profile and sending profile updates.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Gets the back command.
        /// </summary>
        /// <value>The back command.</value>
        public ICommand BackCommand => new Command(OnBackCommand);

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Used only by CountrySelected, to look up the calling codes for a country id.
        /// </summary>
        private readonly ICatalogDataService _catalogDataService;

        /// <summary>
        /// The country bound to the picker. Its AvailableRegions feed the zone list, and it must be
        /// set for IsFormValid to pass.
        /// </summary>
        private ItemData _selectedCountryItemData;

        /// <summary>
        /// The chosen zone. Assigning it through the property also writes its Id into
        /// addressDetails.RegionId.
        /// </summary>
        private ItemData _selectedZoneItemData;

        private ObservableCollection<ItemData> _countryDataCollection;

        /// <summary>
        /// Created in the constructor and, within this class, only refilled in place by
        /// LoadZoneListByCountryId.
        /// </summary>
        private ObservableCollection<ItemData> _zoneDataCollection;

        private bool _displayPopup;

        /// <summary>
        /// Form state bound to the page. OnUpdateCommand copies it into an Address for Global or
        /// for the profile.
        /// </summary>
        private AddressDetails _addressDetails;

        /// <summary>
        /// Set true for both sentinel ids, -1 and -2, in InitializeAsync. It is not read anywhere
        /// else in this class.
        /// </summary>
        private bool _isGuest;

        /// <summary>
        /// Also serves as the mode switch for OnUpdateCommand, which compares it with resource
        /// strings.
        /// </summary>
        private string _updateButtonTitle;

        /// <summary>
        /// False for new addresses and for an address that is already the customer's default
        /// billing address; true otherwise.
        /// </summary>
        private bool _makeDefaultAddress;

        /// <summary>
        /// Starts true in the constructor. Only the -2 navigation argument sets it false, which
        /// sends saves to the guest path and makes an email required.
        /// </summary>
        private bool _isUserLoggedIn;

        /// <summary>
        /// True when the rebuilt zone list is non-empty.
        /// </summary>
        private bool _isZoneDataCollectionHaveItems;

        /// <summary>
        /// The calling-code prefix. On save it is joined to the phone number with a single space,
        /// and on load it is split back off at that space.
        /// </summary>
        private string _countryCode;

        /// <summary>
        /// Gets the country selected command.
        /// </summary>
        /// <value>The country selected command.</value>
        public ICommand CountrySelectedCommand => new Command(CountrySelected);

        /// <summary>
        /// Executed when a country is selected.
        /// </summary>
        private async void CountrySelected()
        {
            // Keeps the form's country in step with the picker; it becomes null when the picker is
            // cleared.
            if (this.addressDetails != null)
            {
                addressDetails.CountryId = SelectedCountryItemData?.Id;
            }

            // This runs before the await, so the zones change even if the calling-code lookup is
            // slow or fails.
            LoadZoneListByCountryId(SelectedCountryItemData?.Id);

            var countryCode = await _catalogDataService.GetCountryCode(SelectedCountryItemData?.Id);
            if (countryCode != null)
            {
                // Only the first calling code is used, prefixed with "00". A callingCodes entry of
                // "123" gives "00123", and a null callingCodes list gives just "00", because
                // concatenating null adds nothing.
                CountryCode = "00" + countryCode.callingCodes?[0];
            }
        }

        /// <summary>
        /// Gets the update command.
        /// </summary>
        /// <value>The update command.</value>
        public ICommand UpdateCommand => new Command(OnUpdateCommand);

        /// <summary>
        /// Executed when [back command].
        /// </summary>
        private async void OnBackCommand()
        {

            // Marks the return as a back navigation. OnUpdateCommand clears this flag before its
            // own saves.
            Global.FromBack = true;
            await _navigationService.PopToAsync();
        }

        /// <summary>
        /// Executed when [update command].
        /// </summary>
        private async void OnUpdateCommand()
        {
            // Nothing is saved unless IsFormValid passes. When it fails it has already shown its
            // own error dialog.
            if (IsFormValid())
            {
                // When offline, saving stops here with a dialog and no state is changed.
                if (!_connectionService.IsConnected)
                {
                    await _dialogService.ShowDialog(AppResources.Resources.CheckInternetConnection, "",
                        AppResources.Resources.OK);
                }
                else
                {
                    Global.FromBack = false;

                    // The mode is chosen by comparing the button text with the localized resource
                    // strings, so UpdateButtonTitle must be set from exactly these resources, as
                    // InitializeAsync does.
                    if (UpdateButtonTitle == AppResources.Resources.Update)
                    {
                        if (!IsUserLoggedIn)
                        {
                            // Guest edit: the address lives only in Global.GuestAddress, so no
                            // network call is made. An empty postcode is replaced with "3000"
                            // before the Address is built, and the account branches do the same.
                            if (String.IsNullOrEmpty(addressDetails.Postcode))
                            {
                                addressDetails.Postcode = "3000";
                            }

                            // The phone is stored as CountryCode, a space and the number, the
                            // layout InitializeAsync splits apart again. For example, CountryCode
                            // "00123" and Telephone "456789" give "00123 456789". The street list
                            // always holds three entries, the last two empty. With City "Town" and
                            // Street "Main 1", the address summary reads "Town - Main 1 - 00123
                            // 456789".
                            var address = new Address
                            {

                                prefix = addressDetails.AddressPrefix,
                                firstname = addressDetails.FirstName,
                                lastname = addressDetails.LastName,
                                telephone = this.CountryCode + " " + addressDetails.Telephone,
                                street = new List<string> { addressDetails.Street, "", "" },
                                city = addressDetails.City,
                                region_id = addressDetails.RegionId,
                                postcode = addressDetails.Postcode,
                                country_id = addressDetails.CountryId,
                                countryId = addressDetails.CountryId,
                                default_shipping = addressDetails.IsDefaultAddressChecked,
                                default_billing = addressDetails.IsDefaultAddressChecked,
                                fullname = addressDetails.FirstName + " " + addressDetails.LastName,
                                address = addressDetails.City + " - " + addressDetails.Street + " - " + CountryCode + " " + addressDetails.Telephone,
                                email = addressDetails.Email?.Trim()
                            };

                            // Replaces any earlier guest address. InitializeAsync reads it back
                            // when the page is opened with -2.
                            Global.GuestAddress = address;
                            await _navigationService.PopToAsync();
                        }
                        else
                        {
                            // Account edit. The popup stays up across the profile load and the
                            // update, and it is cleared at the end of this branch on every path
                            // that returns normally.
                            DisplayProgressPopup = true;

                            // These Global values are set before the server call, so they hold the
                            // new email and this address id even if the update then fails.
                            Global.TempUserPaymentEmail = addressDetails.Email?.Trim();
                            Global.TempUserAddressId = addressDetails.Id;

                            // The address is edited on a freshly loaded customer object, and that
                            // whole object, with all its addresses, is what gets sent back.
                            Customer customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                            Address address = null;
                            // A null customer or a null address list skips the save entirely and
                            // only hides the popup.
                            if (customer?.addresses != null)
                            {
                                if (String.IsNullOrEmpty(addressDetails.Postcode))
                                {
                                    addressDetails.Postcode = "3000";
                                }
                                // Matches the saved address by Id. SingleOrDefault returns null
                                // when nothing matches and throws if two addresses share the id.
                                // With no match, the customer is still sent back, changed only in
                                // its default fields.
                                address = customer != null ? customer.addresses.SingleOrDefault(x => x.id == addressDetails.Id) : null;
                                if (address != null)
                                {
                                    address.prefix = addressDetails.AddressPrefix;
                                    address.firstname = addressDetails.FirstName;
                                    address.lastname = addressDetails.LastName;
                                    address.telephone = this.CountryCode + " " + addressDetails.Telephone;
                                    address.street = new List<string> { addressDetails.Street, "", "" };
                                    address.city = addressDetails.City;
                                    address.region_id = addressDetails.RegionId;
                                    // RegionId 0 means no zone is selected, since a null zone Id
                                    // converts to 0. In that case the region object carried on the
                                    // address is dropped.
                                    if (addressDetails.RegionId == 0)
                                    {
                                        address.region = null;
                                    }
                                    address.postcode = addressDetails.Postcode;
                                    address.country_id = addressDetails.CountryId;
                                    address.countryId = addressDetails.CountryId;
                                    address.default_shipping = addressDetails.IsDefaultAddressChecked;
                                    address.default_billing = addressDetails.IsDefaultAddressChecked;
                                }
                                CustomerRootObject customerRootObject = new CustomerRootObject();
                                // Only a checked box changes the customer's defaults; an unchecked
                                // box leaves the previous default ids in place. The ids are stored
                                // as strings, so Id 12 becomes "12".
                                if (addressDetails.IsDefaultAddressChecked)
                                {
                                    customer.default_billing = "" + addressDetails.Id;
                                    customer.default_shipping = "" + addressDetails.Id;
                                }

                                customerRootObject.customer = customer;
                                var responseUp = await _authenticationService.UpdateUserData(customerRootObject);
                                // Success is recognised only by the exact string "OK" from
                                // UpdateUserData; any other response shows the retry error dialog.
                                if (responseUp == "OK")
                                {
                                    customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                                    DisplayProgressPopup = false;

                                    await this._dialogService.ShowDialog(AppResources.Resources.DataUpdated, "",
                                  AppResources.Resources.OK);

                                    // Navigation back happens only after the user dismisses the
                                    // success dialog.
                                    await _navigationService.PopToAsync();
                                }
                                else
                                {

                                    await this._dialogService.ShowDialog(AppResources.Resources.FaildTryAgain, "Error",
                                  AppResources.Resources.OK);
                                }
                            }
                            // Hides the popup after a failed update or a profile that could not be
                            // loaded; on success it was already hidden.
                            DisplayProgressPopup = false;
                        }

                    }
                    // Add new address
                    else if (UpdateButtonTitle == AppResources.Resources.AddNew)
                    {
                        // Guest add takes the same path as guest edit. Both build the Address from
                        // the form and overwrite Global.GuestAddress.
                        if (!IsUserLoggedIn)
                        {
                            if (String.IsNullOrEmpty(addressDetails.Postcode))
                            {
                                addressDetails.Postcode = "3000";
                            }

                            var address = new Address
                            {

                                prefix = addressDetails.AddressPrefix,
                                firstname = addressDetails.FirstName,
                                lastname = addressDetails.LastName,
                                telephone = this.CountryCode + " " + addressDetails.Telephone,
                                street = new List<string> { addressDetails.Street, "", "" },
                                city = addressDetails.City,
                                region_id = addressDetails.RegionId,
                                postcode = addressDetails.Postcode,
                                country_id = addressDetails.CountryId,
                                countryId = addressDetails.CountryId,
                                default_shipping = addressDetails.IsDefaultAddressChecked,
                                default_billing = addressDetails.IsDefaultAddressChecked,
                                fullname = addressDetails.FirstName + " " + addressDetails.LastName,
                                address = addressDetails.City + " - " + addressDetails.Street + " - " + CountryCode + " " + addressDetails.Telephone,
                                email = addressDetails.Email?.Trim()
                            };

                            Global.GuestAddress = address;
                            await _navigationService.PopToAsync();
                        }
                        else
                        {
                            // Account add: loads the customer, appends a new Address and sends the
                            // full customer back.
                            DisplayProgressPopup = true;
                            Customer customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                            // A customer without an address list gets an empty one, so the first
                            // address can be appended. A null customer skips the save.
                            if (customer != null && customer.addresses == null)
                                customer.addresses = new List<Address>();

                            if (customer?.addresses != null)
                            {
                                if (String.IsNullOrEmpty(addressDetails.Postcode))
                                {
                                    addressDetails.Postcode = "3000";
                                }

                                // The new Address is given no id. Its phone uses the same
                                // code-space-number layout as the edit path.
                                Address address = new Address
                                {
                                    prefix = addressDetails.AddressPrefix,
                                    firstname = addressDetails.FirstName,
                                    lastname = addressDetails.LastName,
                                    telephone = this.CountryCode + " " + addressDetails.Telephone,
                                    street = new List<string> { addressDetails.Street, "", "" },
                                    city = addressDetails.City,
                                    region_id = addressDetails.RegionId,
                                    postcode = addressDetails.Postcode,
                                    countryId = addressDetails.CountryId
                                };

                                if (addressDetails.RegionId == 0)
                                {
                                    address.region = null;

                                }

                                CustomerRootObject customerRootObject = new CustomerRootObject();
                                // Appending changes only the locally loaded customer. On failure
                                // that change stays in the local object and is not kept anywhere
                                // else.
                                customer.addresses.Add(address);
                                customerRootObject.customer = customer;

                                var responseUp = await _authenticationService.UpdateUserData(customerRootObject);
                                if (responseUp == "OK")
                                {
                                    customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                                    DisplayProgressPopup = false;

                                    // On success, the payment email is remembered and the address
                                    // id is set to -1, the same sentinel InitializeAsync uses for
                                    // a new signed-in address, instead of a server id, which this
                                    // method never reads back.
                                    Global.TempUserPaymentEmail = addressDetails.Email?.Trim();
                                    Global.TempUserAddressId = -1;

                                    await this._dialogService.ShowDialog(AppResources.Resources.DataUpdated, "",
                                  AppResources.Resources.OK);

                                    await _navigationService.PopToAsync();
                                }
                                else
                                {

                                    await this._dialogService.ShowDialog(AppResources.Resources.FaildTryAgain, "Error",
                                   AppResources.Resources.OK);
                                }
                            }
                            // Clears the popup after a failure or a missing customer; the success
                            // path already cleared it.
                            DisplayProgressPopup = false;
                        }

                    }

                }

            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CartAddressEditViewModel" /> class.
        /// </summary>
        /// <param name="connectionService">Connection service instance.</param>
        /// <param name="navigationService">Navigation service instance.</param>
        /// <param name="dialogService">Dialog service instance.</param>
        /// <param name="authenticationService">Authentication service instance.</param>
        /// <param name="settingsService">Settings service instance.</param>
        /// <param name="catalogDataService">Catalog data service instance.</param>
        public CartAddressEditViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, IAuthenticationService authenticationService, ISettingsService settingsService, ICatalogDataService catalogDataService) 
            : base(connectionService, navigationService, dialogService)
        {
            _authenticationService = authenticationService;
            _settingsService = settingsService;
            _catalogDataService = catalogDataService;

            // Defaults to account mode; only the -2 argument in InitializeAsync switches to guest
            // mode.
            IsUserLoggedIn = true;
            // Created once, so the zone picker has a list before any country is chosen and
            // LoadZoneListByCountryId can refill it in place.
            this.ZoneDataCollection = new ObservableCollection<ItemData>();
        }

        /// <summary>
        /// Receives the navigation argument: a numeric string holding an address id, -1 for a new
        /// address while signed in, -2 for the guest address, or null for a new address. The
        /// country list is loaded first because every branch then looks up SelectedCountryItemData
        /// in it.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            DisplayProgressPopup = true;

            try
            {
                // The list is rebuilt sorted by localized name, and countries without one are left
                // out. On any exception the error is written to the console, and the form
                // continues with whatever countries were already added.
                CountryDataCollection = new ObservableCollection<ItemData>();
                (await _authenticationService.GetCountryList()).OrderBy(x => x.full_name_locale).ToList()
                    .ForEach(x =>
                    {
                        if (!String.IsNullOrEmpty(x.full_name_locale))
                            CountryDataCollection.Add(new ItemData {Id = x.id, Name = x.full_name_locale, AvailableRegions = x.available_regions});
                    });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            int addressId = 0;
            UpdateButtonTitle = AppResources.Resources.AddNew;

            // Only a string argument is parsed. Any other non-null object leaves addressId at 0
            // and falls through to the saved-address branch with id 0. A non-numeric string throws
            // FormatException here, outside the try block.
            if (data is string)
            {
                addressId = Convert.ToInt32(data, CultureInfo.InvariantCulture);

                UpdateButtonTitle = AppResources.Resources.Update;

                // -1 means a new address while signed in, so IsUserLoggedIn stays true and the
                // account add path is used.
                if (addressId == -1)
                {
                    IsUserLoggedIn = true;
                    UpdateButtonTitle = AppResources.Resources.AddNew;
                    IsGuest = true;
                }
                else if (addressId == -2)
                {
                    // -2 means the guest address. Switching IsUserLoggedIn off routes saving to
                    // Global.GuestAddress and makes an email required.
                    UpdateButtonTitle = AppResources.Resources.AddNew;
                    IsUserLoggedIn = false;
                    IsGuest = true;
                }
            }

            // The new-address and guest cases start from an empty AddressDetails; any other id
            // loads a saved address from the profile.
            if (addressId == -1 || data == null || addressId == -2)
            {
                DisplayProgressPopup = false;

                addressDetails = new AddressDetails();
                MakeDefaultAddress = false;
                // Only the guest case prefills, and only when a guest address was stored earlier.
                // The button then switches to Update, which for a guest saves the same way as
                // AddNew.
                if (!IsUserLoggedIn && addressId == -2)
                {
                    if (Global.GuestAddress != null)
                    {
                        UpdateButtonTitle = AppResources.Resources.Update;
                        addressDetails.AddressPrefix = Global.GuestAddress.prefix;
                        addressDetails.FirstName = Global.GuestAddress.firstname;
                        addressDetails.LastName = Global.GuestAddress.lastname;
                        addressDetails.Telephone = Global.GuestAddress.telephone;

                        // Splits the stored phone at the space, so "00123 456789" gives
                        // CountryCode "00123" and Telephone "456789". Without a space, the whole
                        // string stays in Telephone and CountryCode keeps its current value.
                        if (Global.GuestAddress?.telephone?.IndexOf(" ", StringComparison.Ordinal) != -1 && Global.GuestAddress.telephone != null)
                        {
                            addressDetails.Telephone = Global.GuestAddress.telephone.Split(' ')?[1];
                            CountryCode = Global.GuestAddress.telephone.Split(' ')?[0];
                        }
                        // Only the first street line is read back, matching the three-entry list
                        // whose last two entries are empty.
                        addressDetails.Street = Global.GuestAddress.street?[0];
                        addressDetails.City = Global.GuestAddress.city;
                        addressDetails.RegionId = Global.GuestAddress.region_id;
                        addressDetails.Postcode = Global.GuestAddress.postcode;
                        addressDetails.CountryId = Global.GuestAddress.country_id;
                        addressDetails.Email = Global.GuestAddress.email?.Trim();
                    }


                    // Falls back to the "SA" country id when no country is stored.
                    // SelectedCountryItemData is null if the loaded list has no matching entry,
                    // and SingleOrDefault throws if two entries share the id.
                    if (!String.IsNullOrEmpty(addressDetails.CountryId))
                    {
                        // Assigning the property here does not run CountrySelected, so this method
                        // does not itself refresh the zones or CountryCode.
                        SelectedCountryItemData = CountryDataCollection.SingleOrDefault(x => x.Id == addressDetails.CountryId);
                    }
                    else
                    {
                        SelectedCountryItemData = CountryDataCollection.SingleOrDefault(x => x.Id == "SA");
                        addressDetails.CountryId = "SA";
                    }
                }
                else
                {
                    // Signed-in new addresses always start with the "SA" country id.
                    SelectedCountryItemData = CountryDataCollection.SingleOrDefault(x => x.Id == "SA");
                    addressDetails.CountryId = "SA";
                }

            }
            else
            {
                // Saved address: loads the profile and finds the address by id. With no match,
                // every address field ends up null and RegionId is 0, but the customer's email is
                // still filled in.
                Customer customer = await _authenticationService.LoadUserProfile(Global.UserProfile?.UserToken);
                Address address = null;

                if (customer?.addresses != null)
                {
                    IsUserLoggedIn = true;

                    address = customer != null ? customer.addresses.SingleOrDefault(x => x.id == addressId) : null;
                }

                addressDetails = new AddressDetails
                {
                    Id = addressId,
                    AddressPrefix = address?.prefix,
                    FirstName = address?.firstname,
                    LastName = address?.lastname,
                    Telephone = address?.telephone,
                    Street = address?.street[0],
                    City = address?.city,
                    RegionId = address?.region_id ?? 0,
                    Postcode = address?.postcode,
                    CountryId = address?.country_id,
                    Email = customer?.email?.Trim()
                };

                // When the address or its phone is null, the null-conditional chain gives null,
                // which differs from -1, so this block runs and sets both Telephone and
                // CountryCode to null. Otherwise a phone containing a space is split as in the
                // guest branch.
                if (address?.telephone?.IndexOf(" ", StringComparison.Ordinal) != -1)
                {
                    addressDetails.Telephone = address?.telephone?.Split(' ')?[1];
                    CountryCode = address?.telephone?.Split(' ')?[0];
                }
                MakeDefaultAddress = true;

                // default_billing holds a string id, so Id 12 matches "12". An address that is
                // already the default shows a checked box, with MakeDefaultAddress false.
                if (customer?.default_billing == this.addressDetails?.Id.ToString())
                {
                    addressDetails.IsDefaultAddressChecked = true;
                    MakeDefaultAddress = false;
                }

                // Uses the same country lookup and "SA" fallback as the new-address branch.
                if (!String.IsNullOrEmpty(addressDetails.CountryId))
                {
                    SelectedCountryItemData =
                        CountryDataCollection.SingleOrDefault(x => x.Id == addressDetails.CountryId);
                }
                else
                {
                    SelectedCountryItemData = CountryDataCollection.SingleOrDefault(x => x.Id == "SA");
                    addressDetails.CountryId = "SA";
                }
                

                DisplayProgressPopup = false;
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first gap, showing the same
        /// RequiredFields dialog each time. The order is first and last name, phone, country, zone
        /// (only for the "SA" country id), street, city, and email (only for guests). Each value is
        /// trimmed first, so whitespace-only text counts as empty.
        /// </summary>
        private bool IsFormValid()
        {
            if (String.IsNullOrEmpty(addressDetails?.FirstName?.Trim()))
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }
            if (String.IsNullOrEmpty(addressDetails?.LastName?.Trim()))
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }

            if (String.IsNullOrEmpty(addressDetails?.Telephone?.Trim()))
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }

            if (this.SelectedCountryItemData == null)
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }

            if (SelectedCountryItemData?.Id == "SA" && this.SelectedZoneItemData == null)
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }


            if (String.IsNullOrEmpty(addressDetails?.Street?.Trim()))
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }

            if (String.IsNullOrEmpty(addressDetails?.City?.Trim()))
            {
                _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                    AppResources.Resources.OK);
                return false;
            }
            if (!IsUserLoggedIn)
            {
                if (String.IsNullOrEmpty(addressDetails?.Email?.Trim()))
                {
                    _dialogService.ShowDialog(AppResources.Resources.RequiredFields, "Error",
                        AppResources.Resources.OK);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the zone list from SelectedCountryItemData.AvailableRegions, then tries to
        /// reselect the form's current RegionId. Within this class it is called only from
        /// CountrySelected. Any exception is written to the console, and the list is left as far as
        /// it got.
        /// </summary>
        private void LoadZoneListByCountryId(string id)
        {
            try
            {
                Services.Helper.ClearObservableCollection(this.ZoneDataCollection);
                // Each region becomes an ItemData with its id and name; a country with no regions
                // leaves the list empty.
                SelectedCountryItemData?.AvailableRegions?.ForEach(x => { this.ZoneDataCollection.Add(new ItemData { Id = x?.id, Name = x?.name }); });
                IsZoneDataCollectionHaveItems = false;
                if (ZoneDataCollection?.Count != 0)
                {
                    IsZoneDataCollectionHaveItems = true;
                }

                if (addressDetails != null)
                {
                    if (addressDetails?.RegionId != 0) // this is because every time I load country it showing blank 
                    {
                        // Region ids are compared as strings, so RegionId 45 matches a zone Id
                        // "45". No match sets the selection to null, and the setter then writes 0.
                        SelectedZoneItemData = ZoneDataCollection.SingleOrDefault(x => x.Id == addressDetails?.RegionId.ToString());
                    }
                }

                if (addressDetails != null)
                {
                    // Writes the selection back, so a null selection gives RegionId 0. When
                    // RegionId was already 0, the previous zone selection was not changed above,
                    // and its Id is copied here.
                    addressDetails.RegionId = Convert.ToInt32(SelectedZoneItemData?.Id);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }
        /// <summary>
        /// Gets or sets the selected country.
        /// </summary>
        /// <value>The selected country.</value>
        public ItemData SelectedCountryItemData
        {
            get => _selectedCountryItemData;
            set
            {
                _selectedCountryItemData = value;
                OnPropertyChanged(nameof(SelectedCountryItemData));
            }
        }

        /// <summary>
        /// Gets or sets the selected zone.
        /// </summary>
        /// <value>The selected zone.</value>
        public ItemData SelectedZoneItemData
        {
            get => _selectedZoneItemData;
            set
            {
                _selectedZoneItemData = value;
                // Every zone change is mirrored into addressDetails.RegionId by converting the
                // string Id. A null zone gives 0, which OnUpdateCommand treats as no region.
                if (addressDetails != null)
                {
                    addressDetails.RegionId = Convert.ToInt32(SelectedZoneItemData?.Id);
                }

                OnPropertyChanged(nameof(SelectedZoneItemData));
            }
        }

        /// <summary>
        /// Gets or sets the country data collection.
        /// </summary>
        /// <value>The country data collection.</value>
        public ObservableCollection<ItemData> CountryDataCollection
        {
            get => _countryDataCollection;
            set
            {
                _countryDataCollection = value;
                OnPropertyChanged(nameof(CountryDataCollection));
            }
        }


        /// <summary>
        /// Gets or sets the zone data collection.
        /// </summary>
        /// <value>The zone data collection.</value>
        public ObservableCollection<ItemData> ZoneDataCollection
        {
            get => _zoneDataCollection;
            set
            {
                _zoneDataCollection = value;
                OnPropertyChanged(nameof(ZoneDataCollection));
            }
        }


        /// <summary>
        /// Gets or sets the display popup.
        /// </summary>
        /// <value>The display popup.</value>
        public bool DisplayPopup
        {
            get => _displayPopup;
            set
            {
                _displayPopup = value;
                OnPropertyChanged(nameof(DisplayPopup));
            }
        }

        /// <summary>
        /// Gets or sets the address details.
        /// </summary>
        /// <value>The address details.</value>
        public AddressDetails addressDetails
        {
            get => _addressDetails;
            set
            {
                _addressDetails = value;
                OnPropertyChanged(nameof(addressDetails));
            }
        }

        /// <summary>
        /// Gets or sets the is guest.
        /// </summary>
        /// <value>The is guest.</value>
        public bool IsGuest
        {
            get => _isGuest;
            set
            {
                _isGuest = value;
                OnPropertyChanged(nameof(IsGuest));
            }
        }

        /// <summary>
        /// Gets or sets the update button title.
        /// </summary>
        /// <value>The update button title.</value>
        public string UpdateButtonTitle
        {
            get => _updateButtonTitle;
            set
            {
                _updateButtonTitle = value;
                OnPropertyChanged(nameof(UpdateButtonTitle));
            }
        }

        /// <summary>
        /// Gets or sets the make default address.
        /// </summary>
        /// <value>The make default address.</value>
        public bool MakeDefaultAddress
        {
            get => _makeDefaultAddress;
            set
            {
                _makeDefaultAddress = value;
                OnPropertyChanged(nameof(MakeDefaultAddress));
            }
        }

        /// <summary>
        /// Gets or sets the is user logged in.
        /// </summary>
        /// <value>The is user logged in.</value>
        public bool IsUserLoggedIn
        {
            get => _isUserLoggedIn;
            set
            {
                _isUserLoggedIn = value;
                OnPropertyChanged(nameof(IsUserLoggedIn));
            }
        }

        /// <summary>
        /// Gets or sets the is zone data collection have items.
        /// </summary>
        /// <value>The is zone data collection have items.</value>
        public bool IsZoneDataCollectionHaveItems
        {
            get => _isZoneDataCollectionHaveItems;
            set
            {
                _isZoneDataCollectionHaveItems = value;
                OnPropertyChanged(nameof(IsZoneDataCollectionHaveItems));
            }
        }
        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>The country code.</value>
        public string CountryCode
        {
            get => _countryCode;
            set
            {
                // The value is not validated; whatever is stored here is joined to the phone with
                // a space on save.
                _countryCode = value;
                OnPropertyChanged(nameof(CountryCode));
            }
        }
    }
}
