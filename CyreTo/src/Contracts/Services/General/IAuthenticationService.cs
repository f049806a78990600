using System.Collections.Generic;
using System.Threading.Tasks;
using CyreTo.MagentoModels;
using CyreTo.Models;

namespace CyreTo.Contracts.Services.General
{
    /// <summary>
    /// The shop's admin and customer accounts. The signed-in customer is Global.UserProfile.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Fills Global.AdminToken.
        /// </summary>
        Task AuthenticateAdmin();

        /// <summary>
        /// The customer token (as the shop sends it, quoted), or null when the sign-in fails.
        /// </summary>
        Task<string> AuthenticateUser(string userName, string password);

        /// <summary>
        /// The customer the token belongs to, also kept in Global.UserProfile; null on failure.
        /// </summary>
        Task<Customer> LoadUserProfile(string userToken);

        bool IsUserAuthenticated();
        Task Logout();
        Task<bool> ResetUserPassword(ResetCustomerPassword data);
        Task<bool> IsEmailAvailable(string email);
        bool IsValidEmail(string email);
        bool IsValidPassword(string password);

        /// <summary>
        /// Saves the signed-in customer; "OK" on success, null otherwise.
        /// </summary>
        Task<string> UpdateUserData(CustomerRootObject customer);

        Task<IEnumerable<Country>> GetCountryList();

        /// <summary>
        /// Registers a new customer with a password; the created customer, or null on failure
        /// (an email already registered, say).
        /// </summary>
        Task<Customer> CreateCustomer(Customer customer, string password);

        /// <summary>
        /// Changes the signed-in customer's password; true on success.
        /// </summary>
        Task<bool> ChangeUserPassword(string currentPassword, string newPassword);
    }
}
