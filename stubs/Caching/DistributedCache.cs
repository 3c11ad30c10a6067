// Stands in for the ABP package Volo.Abp.Caching: typed items as JSON over Microsoft's distributed cache.
using System.Text.Json;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem, TCacheKey> where TCacheItem : class
    {
        Task<TCacheItem?> GetAsync(TCacheKey key, CancellationToken token = default);
        Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions? options = null, CancellationToken token = default);
    }

    public class DistributedCache<TCacheItem, TCacheKey>(IDistributedCache cache) : IDistributedCache<TCacheItem, TCacheKey>
        where TCacheItem : class
    {
        private static string Key(TCacheKey key) => $"{typeof(TCacheItem).FullName}:{key}";

        public async Task<TCacheItem?> GetAsync(TCacheKey key, CancellationToken token = default)
        {
            var bytes = await cache.GetAsync(Key(key), token);
            return bytes == null ? null : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        /// <summary>
        /// With no options given, the entry never expires here; ABP falls back to its global cache
        /// entry options, which default to a 20-minute sliding expiration.
        /// </summary>
        public Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions? options = null, CancellationToken token = default)
            => cache.SetAsync(Key(key), JsonSerializer.SerializeToUtf8Bytes(value), options ?? new DistributedCacheEntryOptions(), token);
    }

    public class AbpCachingModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddDistributedMemoryCache();
            context.Services.AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
        }
    }
}
