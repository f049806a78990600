using System.Threading.Tasks;

namespace CyreTo.Contracts.Repository
{
    /// <summary>
    /// HTTP calls to the shop and the payment gateway. A bearer token goes with a call only when
    /// it is not empty. The typed calls throw on an unsuccessful status; the *ReturnString calls
    /// return the body, or null on an unsuccessful status.
    /// </summary>
    public interface IGenericRepository
    {
        Task<T> GetAsync<T>(string uri, string authToken = "");
        Task<string> GetAsyncReturnString(string uri, string authToken = "");
        Task<string> GetAsyncReturnStringForSku(string uri, string authToken = "");
        Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "");
        Task<string> PostAsyncReturnString<T>(string uri, T data, string authToken = "");
        Task<string> PostAsyncAsFormDataReturnString<T>(string uri, T data, string authToken = "");
        Task<string> PutAsyncReturnString<T>(string uri, T data, string authToken = "");
        /// <summary>
        /// Returns the body whatever the status.
        /// </summary>
        Task<string> DeleteAsync(string uri, string authToken = "");
        Task<string> DeleteAsyncReturnString(string uri, string authToken = "");
    }
}
