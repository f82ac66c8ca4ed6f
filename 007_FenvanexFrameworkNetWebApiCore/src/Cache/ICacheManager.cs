using System;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.WebApi.Core.Cache
{
    /// <summary>
    /// Abstraction de gestion du cache
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// Détermine si le cache est activé
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Add a new entry to the cache
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="expiry"></param>
        void Add(string key, object data, TimeSpan? expiry = null);

        /// <summary>
        /// Get data from the cache
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        T Get<T>(string key);

        /// <summary>
        /// Remove a cache entry
        /// </summary>
        /// <param name="key"></param>
        /// <param name="startWith"></param>
        void Remove(string key, bool startWith = false);

        /// <summary>
        /// Clear all cache entries on the current server
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns an object from the cache or calls the given factory method to retrieve and cache it
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="factory"></param>
        /// <param name="expiry"></param>
        /// <returns></returns>

        T GetOrAdd<T>(string key, Func<T> factory, TimeSpan? expiry = null);

        /// <summary>
        /// Async version
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="factory"></param>
        /// <param name="expiry"></param>
        /// <returns></returns>
        Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiry = null);

    }
}
