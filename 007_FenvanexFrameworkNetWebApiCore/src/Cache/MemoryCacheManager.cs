/*
 * Wraps an in-memory cache and keeps its own set of stored keys, so entries can be removed by
 * prefix or all at once. A per-key semaphore means concurrent GetOrAdd calls for a missing key run
 * the factory once. Add records the key before storing, and an eviction callback drops it again
 * when the entry expires or is removed.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.WebApi.Core.Cache
{
    public class MemoryCacheManager : ICacheManager
    {
        #region Members
        private readonly IMemoryCache _cache;
        private readonly ConcurrentHashSet<string> _keys = new();
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _locks = new();
        /// <summary>
        /// Used as the absolute expiry when a caller passes none, so such entries last one hour
        /// from their last Add.
        /// </summary>
        private readonly TimeSpan DefaultExpiry = TimeSpan.FromHours(1);

        #endregion

        #region Properties

        public bool IsActivated { get; private set; } = true;

        #endregion

        public MemoryCacheManager(IMemoryCache cache)

        {
            _cache = cache;
        }


        private SemaphoreSlim GetLock(string key)
        {
            // Each key gets one semaphore, created on first use and kept afterwards, so different
            // keys never wait on each other.
            return _locks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
        }

        public void Add(string key, object data, TimeSpan? expiry = null)
        {
            // Null values are never stored, so GetOrAdd never finds a cached null.
            if (data == null || !IsActivated)
                return;

            var options = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(expiry ?? DefaultExpiry)
                .RegisterPostEvictionCallback((k, v, reason, state) =>
                {
                    // Setting an existing key evicts the old entry with reason Replaced; skipping
                    // that case keeps the key that was just re-added in the set.
                    if (reason != EvictionReason.Replaced)
                        _keys.TryRemove(k.ToString());
                });

            _keys.Add(key);

            _cache.Set(key, data, options);
        }

        public T Get<T>(string key)
        {

            if (!IsActivated)
                return default;

            // A missing entry, or one stored as another type, gives default for T.
            return _cache.TryGetValue<T>(key, out T result) ? result : default;
        }

        public T GetOrAdd<T>(string key, Func<T> factory, TimeSpan? expiry = null)
        {
            // Fast path without the lock; a hit is decided by the entry being present, so value
            // types are handled the same as reference types.
            if (IsActivated && _cache.TryGetValue<T>(key, out T value))
                return value;

            var semaphore = GetLock(key);
            semaphore.Wait();

            try
            {
                // Checked again under the lock because another caller may have filled the entry
                // while this one waited.
                if (IsActivated && _cache.TryGetValue<T>(key, out value))
                    return value;

                value = factory();

                // A null result is returned but not cached, so the next call runs the factory
                // again.
                if (value != null)
                    Add(key, value, expiry);

                return value;
            }
            finally
            {
                // Released in finally so a throwing factory does not leave the key locked.
                semaphore.Release();
            }
        }

        public async Task<T> GetOrAddAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiry = null)
        {
            if (IsActivated && _cache.TryGetValue<T>(key, out T value))
                return value;

            var semaphore = GetLock(key);
            await semaphore.WaitAsync();

            try
            {
                if (IsActivated && _cache.TryGetValue<T>(key, out value))
                    return value;

                value = await factory();

                if (value != null)
                    Add(key, value, expiry);

                return value;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public void Remove(string key, bool startWith = false)
        {
            if (startWith)
            {
                // The prefix match ignores case, so "user:" removes "user:1" and "USER:2"; ToList
                // takes a snapshot before the set changes.
                var matchedKeys = _keys
                    .Where(k => k.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                foreach (var k in matchedKeys)
                {
                    _cache.Remove(k);
                    _keys.TryRemove(k);
                }
            }
            else
            {
                _cache.Remove(key);
                _keys.TryRemove(key);
            }
        }

        public void Clear()
        {
            // Only keys tracked through Add are removed; entries put into the underlying cache by
            // other code stay.
            foreach (var key in _keys)
            {
                _cache.Remove(key);
            }

            _keys.Clear();
        }


    }
}
