// Stand-in for the host platform: the static cache (an in-memory dictionary).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Nop.Core.Caching
{
    public class CacheKey
    {
        public CacheKey(string key, params string[] prefixes)
        {
            Key = key;
            Prefixes = prefixes.ToList();
        }

        public string Key { get; protected set; }
        public System.Collections.Generic.List<string> Prefixes { get; protected set; }
        public int CacheTime { get; set; } = 60;

        public virtual CacheKey Create(Func<object, object> createCacheKeyParameters, params object[] keyObjects)
        {
            var parameters = keyObjects.Select(createCacheKeyParameters).ToArray();
            var cacheKey = new CacheKey(Key, Prefixes.ToArray()) { CacheTime = CacheTime };
            if (parameters.Any())
                cacheKey.Key = string.Format(CultureInfo.InvariantCulture, cacheKey.Key, parameters);
            for (var i = 0; i < cacheKey.Prefixes.Count; i++)
                cacheKey.Prefixes[i] = string.Format(CultureInfo.InvariantCulture, cacheKey.Prefixes[i], parameters);
            return cacheKey;
        }
    }

    public interface IStaticCacheManager
    {
        CacheKey PrepareKey(CacheKey cacheKey, params object[] cacheKeyParameters);
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);
        Task<T> GetAsync<T>(CacheKey key, Func<T> acquire);
        Task SetAsync(CacheKey key, object data);
        Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);
        Task ClearAsync();
    }

    public class MemoryCacheManager : IStaticCacheManager
    {
        private readonly ConcurrentDictionary<string, object> _items = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, System.Collections.Generic.List<string>> _itemPrefixes = new(StringComparer.OrdinalIgnoreCase);

        private static object CreateCacheKeyParameters(object parameter) => parameter switch
        {
            null => "null",
            string s => s,
            BaseEntity entity => entity.Id,
            IEnumerable enumerable => string.Join(",", enumerable.Cast<object>().Select(CreateCacheKeyParameters)),
            decimal d => d.ToString(CultureInfo.InvariantCulture),
            _ => parameter
        };

        public CacheKey PrepareKey(CacheKey cacheKey, params object[] cacheKeyParameters) =>
            cacheKey.Create(CreateCacheKeyParameters, cacheKeyParameters);

        /// <summary>
        /// Unlike nopCommerce, which sets the key's cache time to the configured default cache time
        /// here, this stub keeps the key's own CacheTime.
        /// </summary>
        public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters) =>
            PrepareKey(cacheKey, cacheKeyParameters);

        public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
        {
            if (_items.TryGetValue(key.Key, out var value))
                return (T)value;
            var result = await acquire();
            // An entry stays until it is removed or cleared, because CacheTime is only checked to
            // be above zero, unlike nopCommerce, which expires an entry that many minutes after
            // storing it.
            if (result != null && key.CacheTime > 0)
            {
                _items[key.Key] = result;
                _itemPrefixes[key.Key] = key.Prefixes;
            }
            return result;
        }

        public Task<T> GetAsync<T>(CacheKey key, Func<T> acquire) => GetAsync(key, () => Task.FromResult(acquire()));

        public Task SetAsync(CacheKey key, object data)
        {
            if (data != null)
                _items[key.Key] = data;
            return Task.CompletedTask;
        }

        public Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
        {
            _items.TryRemove(PrepareKey(cacheKey, cacheKeyParameters).Key, out _);
            return Task.CompletedTask;
        }

        public Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
        {
            if (prefixParameters?.Length > 0)
                prefix = string.Format(CultureInfo.InvariantCulture, prefix, prefixParameters.Select(CreateCacheKeyParameters).ToArray());
            foreach (var key in _items.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                         || (_itemPrefixes.TryGetValue(k, out var prefixes) && prefixes.Any(p => p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))).ToList())
                _items.TryRemove(key, out _);
            return Task.CompletedTask;
        }

        public Task ClearAsync()
        {
            _items.Clear();
            return Task.CompletedTask;
        }
    }
}
