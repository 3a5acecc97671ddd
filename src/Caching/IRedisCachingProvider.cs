using System.Threading.Tasks;

namespace BelteLin.Caching.Abstractions
{
    /// <summary>
    /// The application's Redis cache, handed in through DI: the library only calls it.
    /// </summary>
    public interface IRedisCachingProvider
    {
        /// <summary>
        /// The value kept under the key, read from its JSON; default when the key is missing.
        /// </summary>
        T Get<T>(string cacheKey);

        Task<T> GetAsync<T>(string cacheKey);

        void Set(string cacheKey, string cacheValue);
    }
}
