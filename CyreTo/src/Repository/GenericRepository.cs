/*
 * Sends every request through one static HttpClient. SendAsync builds each request, restoring the
 * query separator and attaching the bearer header. The typed calls deserialize the body with
 * Newtonsoft.Json after ReadSuccessAsync has checked the status, the string calls go through
 * SendReturnStringAsync, and DeleteAsync reads the body without a check. Bodies are JSON except
 * for the form-encoded post.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CyreTo.Contracts.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyreTo.Repository
{
    public class GenericRepository : IGenericRepository
    {
        /// <summary>
        /// Static, so all repository instances share one client and its connection pool.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public async Task<T> GetAsync<T>(string uri, string authToken = "")
        {
            var response = await SendAsync(HttpMethod.Get, uri, null, authToken).ConfigureAwait(false);
            // ConfigureAwait(false) lets this continuation run off the UI thread; the caller's own
            // await decides where the caller resumes.
            return JsonConvert.DeserializeObject<T>(await ReadSuccessAsync(response).ConfigureAwait(false));
        }

        public Task<string> GetAsyncReturnString(string uri, string authToken = "")
        {
            return SendReturnStringAsync(HttpMethod.Get, uri, null, authToken);
        }

        public Task<string> GetAsyncReturnStringForSku(string uri, string authToken = "")
        {
            return SendReturnStringAsync(HttpMethod.Get, uri, null, authToken);
        }

        public async Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "")
        {
            var response = await SendAsync(HttpMethod.Post, uri, JsonContent(data), authToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TR>(await ReadSuccessAsync(response).ConfigureAwait(false));
        }

        public Task<string> PostAsyncReturnString<T>(string uri, T data, string authToken = "")
        {
            return SendReturnStringAsync(HttpMethod.Post, uri, JsonContent(data), authToken);
        }

        public Task<string> PostAsyncAsFormDataReturnString<T>(string uri, T data, string authToken = "")
        {
            // Each top-level property of the serialized object becomes one form field. Scalars are
            // written with the invariant culture, so unit_price 12.5 is sent as "12.5" in any
            // locale and a null is sent as an empty string. Nested objects or arrays are sent as
            // compact JSON text.
            var fields = JObject.FromObject(data).Properties().Select(p => new KeyValuePair<string, string>(p.Name,
                p.Value is JValue value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : p.Value.ToString(Formatting.None)));
            return SendReturnStringAsync(HttpMethod.Post, uri, new FormUrlEncodedContent(fields), authToken);
        }

        public Task<string> PutAsyncReturnString<T>(string uri, T data, string authToken = "")
        {
            return SendReturnStringAsync(HttpMethod.Put, uri, JsonContent(data), authToken);
        }

        public async Task<string> DeleteAsync(string uri, string authToken = "")
        {
            var response = await SendAsync(HttpMethod.Delete, uri, null, authToken).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public Task<string> DeleteAsyncReturnString(string uri, string authToken = "")
        {
            return SendReturnStringAsync(HttpMethod.Delete, uri, null, authToken);
        }

        /// <summary>
        /// Callers put "path?query" into UriBuilder.Path, which escapes the '?' as "%3F": the
        /// first "%3F" is turned back into '?', the rest is sent as UriBuilder left it.
        /// </summary>
        private static string RequestUri(string uri)
        {
            // Ordinal and case-sensitive, so a lower-case "%3f" is left as it is.
            var index = uri.IndexOf("%3F", StringComparison.Ordinal);
            // For ".../V1/products%3FsearchCriteria=x" the index points at the '%', and index + 3
            // skips the three escape characters, which gives ".../V1/products?searchCriteria=x".
            return index < 0 ? uri : uri.Substring(0, index) + "?" + uri.Substring(index + 3);
        }

        private static StringContent JsonContent<T>(T data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        private static Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, HttpContent content, string authToken)
        {
            var request = new HttpRequestMessage(method, RequestUri(uri)) { Content = content };
            if (!string.IsNullOrEmpty(authToken))
            {
                // Set on the request rather than on the shared client's DefaultRequestHeaders, so
                // one caller's token never goes out with another caller's request.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            }

            return _httpClient.SendAsync(request);
        }

        private async Task<string> SendReturnStringAsync(HttpMethod method, string uri, HttpContent content, string authToken)
        {
            var response = await SendAsync(method, uri, content, authToken).ConfigureAwait(false);
            // Any non-success status yields null without reading the body, so callers cannot tell
            // one failure status from another.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
        }

        private static async Task<string> ReadSuccessAsync(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // The body is read before this check so the exception text carries the server's
                // message, for example "401 Unauthorized: {...}".
                throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase + ": " + body);
            }

            return body;
        }
    }
}
