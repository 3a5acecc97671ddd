// Stand-in for the application's Redis caching provider (IRedisCachingProvider over Redis), which
// the application hands in through DI. It keeps its entries in this process's memory.
using BelteLin.Caching.Abstractions;
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Stubs
{
    /// <summary>
    /// Keeps each string under its key; Get reads the kept JSON back as T.
    /// </summary>
    public class InMemoryRedisCachingProvider : IRedisCachingProvider
    {
        /// <summary>
        /// The kept strings, by key.
        /// </summary>
        public ConcurrentDictionary<string, string> Entries { get; } = new ConcurrentDictionary<string, string>();

        public T Get<T>(string cacheKey)
        {
            return Entries.TryGetValue(cacheKey, out string value) ? JsonSerializer.Deserialize<T>(value) : default;
        }

        public Task<T> GetAsync<T>(string cacheKey)
        {
            return Task.FromResult(Get<T>(cacheKey));
        }

        public void Set(string cacheKey, string cacheValue)
        {
            Entries[cacheKey] = cacheValue;
        }
    }
}
