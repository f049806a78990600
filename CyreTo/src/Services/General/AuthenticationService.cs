/*
 * Wraps the shop's account REST calls through IGenericRepository. Url joins each endpoint path to
 * ApiConstants.BaseApiUrl, and each request sends either the customer token from
 * Global.UserProfile or an empty token. Signing in returns the raw token. The session is
 * Global.UserProfile: LoadUserProfile creates or replaces it for a new token, Logout clears it,
 * and IsUserAuthenticated only checks it for a token. AuthenticateAdmin stores its token in
 * Global.AdminToken, and the email and password checks run locally without a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CyreTo.Constants;
using CyreTo.Contracts.Repository;
using CyreTo.Contracts.Services.General;
using CyreTo.MagentoModels;
using CyreTo.Models;
using Newtonsoft.Json;

namespace CyreTo.Services.General
{
    /// <summary>
    /// Apart from the repository it keeps no state; all session data is read from and written to
    /// Global.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IGenericRepository _genericRepository;

        public AuthenticationService(IGenericRepository genericRepository)
        {
            _genericRepository = genericRepository;
        }

        public async Task AuthenticateAdmin()
        {
            var token = await AuthenticateUser(ApiConstants.AuthenticateAdminTokenEndpoint, ApiConstants.AdminUserName, ApiConstants.AdminPassword);
            if (!string.IsNullOrEmpty(token))
            {
                // The token arrives as a JSON string, so its quotes are removed; a null or empty
                // reply leaves the stored admin token as it was.
                Global.AdminToken = token.Replace("\"", "");
            }
        }

        public Task<string> AuthenticateUser(string userName, string password)
        {
            // The customer token is returned exactly as the repository gives it, without the quote
            // removal done for the admin token.
            return AuthenticateUser(ApiConstants.AuthenticateLoginEndpoint, userName, password);
        }

        public async Task<Customer> LoadUserProfile(string userToken)
        {
            // A GET on the signed-in customer's own record with this token; a null reply from the
            // repository gives null, and the session is left unchanged.
            var result = await _genericRepository.GetAsyncReturnString(Url(ApiConstants.Users_GetUserData_Me), userToken);
            if (result == null)
            {
                return null;
            }

            var customer = JsonConvert.DeserializeObject<Customer>(result);
            // The existing profile is kept when the token is the same; a different token starts a
            // new profile, which drops the previous user's fields.
            if (Global.UserProfile == null || Global.UserProfile.UserToken != userToken)
            {
                Global.UserProfile = new UserProfile { UserToken = userToken };
            }

            Global.UserProfile.UserId = customer.id;
            return customer;
        }

        public bool IsUserAuthenticated()
        {
            // Only the presence of a token is checked here; whether the server still accepts it is
            // not.
            return !string.IsNullOrEmpty(Global.UserProfile?.UserToken);
        }

        public Task Logout()
        {
            // Only the local session is dropped; no request is sent to the server.
            Global.UserProfile = null;
            return Task.FromResult(true);
        }

        public async Task<bool> ResetUserPassword(ResetCustomerPassword data)
        {
            // Sent without a token; success requires a reply that is exactly the text "true".
            var result = await _genericRepository.PutAsyncReturnString(Url(ApiConstants.ResetCustomerPasswordEndpoint), data, "");
            return result == "true";
        }

        /// <summary>
        /// True when no customer has the email.
        /// </summary>
        public async Task<bool> IsEmailAvailable(string email)
        {
            // The email and the websiteId field go in the body; any reply other than "true",
            // including null, counts as taken.
            var result = await _genericRepository.PostAsyncReturnString(Url(ApiConstants.AuthenticateIsEmailAvailableEndpoint), new { customerEmail = email, websiteId = 1 }, "");
            return result == "true";
        }

        public bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// The shop's rule: at least 8 characters, from at least three of lower-case letters,
        /// upper-case letters, digits and other characters.
        /// </summary>
        public bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < 8)
            {
                return false;
            }

            // A space or a symbol counts as "other". For example, "abcdefg1" matches only
            // lower-case and digits (2 classes) and fails, while "abcdef1!" matches lower-case,
            // digits and other (3 classes) and passes.
            var classes = new Func<char, bool>[] { char.IsLower, char.IsUpper, char.IsDigit, c => !char.IsLetterOrDigit(c) };
            return classes.Count(isOfClass => password.Any(isOfClass)) >= 3;
        }

        public async Task<string> UpdateUserData(CustomerRootObject customer)
        {
            var result = await _genericRepository.PutAsyncReturnString(Url(ApiConstants.Users_GetUserData_Me), customer, Global.UserProfile?.UserToken);
            // Any non-null reply counts as success, whatever its content.
            return result == null ? null : "OK";
        }

        public async Task<IEnumerable<Country>> GetCountryList()
        {
            // CountryListEndpoint is an instance member, which is why a new ApiConstants is
            // created here.
            return await _genericRepository.GetAsync<List<Country>>(Url(new ApiConstants().CountryListEndpoint));
        }

        public async Task<Customer> CreateCustomer(Customer customer, string password)
        {
            var result = await _genericRepository.PostAsyncReturnString(Url(ApiConstants.CreateNewCustomerEndpoint), new { customer, password }, "");
            // The server's reply is read as the created customer; a null reply gives null.
            return result == null ? null : JsonConvert.DeserializeObject<Customer>(result);
        }

        public async Task<bool> ChangeUserPassword(string currentPassword, string newPassword)
        {
            var result = await _genericRepository.PutAsyncReturnString(Url(ApiConstants.UpdateCustomerPasswordEndpoint), new { currentPassword, newPassword }, Global.UserProfile?.UserToken);
            // Uses the signed-in customer's token; like the reset call, it succeeds only on a
            // reply that is exactly "true".
            return result == "true";
        }

        private async Task<string> AuthenticateUser(string endpoint, string userName, string password)
        {
            // The body carries username and password fields; the token is empty because none
            // exists yet.
            return await _genericRepository.PostAsyncReturnString(Url(endpoint), new { username = userName, password }, "");
        }

        private static string Url(string path)
        {
            // Setting Path replaces any path already in BaseApiUrl while keeping its scheme, host
            // and port.
            return new UriBuilder(ApiConstants.BaseApiUrl) { Path = path }.ToString();
        }
    }
}
