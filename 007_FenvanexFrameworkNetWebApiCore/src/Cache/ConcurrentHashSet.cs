/*
 * Keeps a thread-safe set of distinct items as the keys of a concurrent dictionary and ignores its
 * byte values.
 */
using System.Collections.Concurrent;

namespace Fenvanex.Framework.Net.WebApi.Core.Cache
{
    internal class ConcurrentHashSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> _dict = new ConcurrentDictionary<T, byte>();
        
        /// <summary>
        /// Adding an item that is already present leaves the set unchanged, because the result of
        /// TryAdd is discarded.
        /// </summary>
        public void Add(T item) => _dict.TryAdd(item, 0);
        public void TryRemove(T item) => _dict.TryRemove(item, out _);
        public void Clear() => _dict.Clear();
        
        public IEnumerator<T> GetEnumerator() => _dict.Keys.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
