using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using CyreTo.Contracts.Services.General;
using CyreTo.Controls;

namespace CyreTo.Services.Data
{
    /// <summary>
    /// Base of the data services and sections: the object cache (Akavache's LocalMachine unless
    /// one is given) and property change notification.
    /// </summary>
    public class BaseService : ObservableBase
    {
        protected IBlobCache Cache { get; }

        public BaseService(IConnectionService connectionService, IBlobCache cache = null)
        {
            Cache = cache ?? BlobCache.LocalMachine;
        }

        /// <summary>
        /// The cached value, or default when the key is missing or has expired.
        /// </summary>
        public async Task<T> GetFromCache<T>(string cacheName)
        {
            try
            {
                return await Cache.GetObject<T>(cacheName);
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
        }
    }
}
