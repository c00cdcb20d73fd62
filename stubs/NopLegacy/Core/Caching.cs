// Stand-in for the older host platform: the cache (an in-memory dictionary shared by every
// instance, entries kept for their time in minutes).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;

namespace Nop.Core.Caching
{
    public interface ICacheManager
    {
        T Get<T>(string key);
        void Set(string key, object data, int cacheTime);
        bool IsSet(string key);
        void Remove(string key);
        void RemoveByPattern(string pattern);
        void Clear();
    }

    public class MemoryCacheManager : ICacheManager
    {
        private static readonly ConcurrentDictionary<string, Tuple<object, DateTime>> Entries =
            new ConcurrentDictionary<string, Tuple<object, DateTime>>();

        public T Get<T>(string key)
        {
            return IsSet(key) ? (T)Entries[key].Item1 : default(T);
        }

        public void Set(string key, object data, int cacheTime)
        {
            if (data != null)
                Entries[key] = Tuple.Create(data, DateTime.UtcNow.AddMinutes(cacheTime));
        }

        public bool IsSet(string key)
        {
            Tuple<object, DateTime> entry;
            if (!Entries.TryGetValue(key, out entry))
                return false;
            if (entry.Item2 > DateTime.UtcNow)
                return true;
            // Expired entries are dropped only when read here, unlike MemoryCache, which also
            // removes them on its own timer.
            Remove(key);
            return false;
        }

        public void Remove(string key)
        {
            Tuple<object, DateTime> entry;
            Entries.TryRemove(key, out entry);
        }

        public void RemoveByPattern(string pattern)
        {
            var regex = new Regex(pattern, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
            foreach (var key in Entries.Keys.Where(k => regex.IsMatch(k)).ToList())
                Remove(key);
        }

        public void Clear()
        {
            Entries.Clear();
        }
    }

    public static class CacheExtensions
    {
        /// <summary>
        /// The cached value, or the acquired one (kept for an hour).
        /// </summary>
        public static T Get<T>(this ICacheManager cacheManager, string key, Func<T> acquire)
        {
            if (cacheManager.IsSet(key))
                return cacheManager.Get<T>(key);
            var result = acquire();
            cacheManager.Set(key, result, 60);
            return result;
        }
    }
}
