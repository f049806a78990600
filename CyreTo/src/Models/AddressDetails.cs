/*
 * Holds one address as the address form edits it. The notifying properties are backed by the
 * private fields below through ObservableBase.SetProperty.
 */
using CyreTo.Controls;

namespace CyreTo.Models
{
    /// <summary>
    /// The address form's fields; the ones the form shows raise PropertyChanged, because the view
    /// model fills them after the form is bound.
    /// </summary>
    public class AddressDetails : ObservableBase
    {
        private string _firstName;
        private string _lastName;
        private string _telephone;
        private string _street;
        private string _city;
        private string _postcode;
        private string _email;
        private bool _isDefaultAddressChecked;

        /// <summary>
        /// Id, AddressPrefix, RegionId and CountryId are plain auto-properties, so assigning them
        /// raises no PropertyChanged and a view bound to them keeps its old value.
        /// </summary>
        public int Id { get; set; }
        public string AddressPrefix { get; set; }
        public string FirstName { get => _firstName; set => SetProperty(ref _firstName, value); }
        public string LastName { get => _lastName; set => SetProperty(ref _lastName, value); }
        public string Telephone { get => _telephone; set => SetProperty(ref _telephone, value); }
        public string Street { get => _street; set => SetProperty(ref _street, value); }
        public string City { get => _city; set => SetProperty(ref _city, value); }
        public int RegionId { get; set; }
        public string Postcode { get => _postcode; set => SetProperty(ref _postcode, value); }
        public string CountryId { get; set; }
        public string Email { get => _email; set => SetProperty(ref _email, value); }
        /// <summary>
        /// Starts false, the bool default, until the view model or a binding sets it.
        /// </summary>
        public bool IsDefaultAddressChecked { get => _isDefaultAddressChecked; set => SetProperty(ref _isDefaultAddressChecked, value); }
    }
}
