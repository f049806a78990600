// Stand-in for Akavache's IBlobCache (object cache): the two calls the app makes, inserting an
// object under a key with an expiry and reading it back as a given type. Each observable yields
// exactly one value (or an error) and completes.
using System;
using System.Reactive;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);

        /// <summary>
        /// Yields the stored value as T; a missing or expired key yields KeyNotFoundException.
        /// </summary>
        IObservable<T> GetObject<T>(string key);
    }
}
