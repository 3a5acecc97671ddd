/*
 * Resolves a tenant's configuration by code or by id through three layers: the current request's
 * HttpContext.Items, then Redis, then the tenant service over Dapr RPC. A configuration built from
 * the service reply is filled with the tenant's database connection strings, which come from Redis
 * or from the connection service. It is then written to Redis as JSON and to Items, so later
 * lookups in the same request or in other requests stop early. Sync and async variants take the
 * same steps, and the sync ones block on the RPC tasks with .Result. An unsuccessful lookup
 * returns null and stores nothing, so the next call tries again.
 */
using BelteLin.Caching.Abstractions;
using BelteLin.Core;
using BelteLin.Core.DependencyInjection;
using BelteLin.Core.MultiTenancy;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model;
using BelteLin.RPC.Model.Tenant;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    /// <summary>
    /// Registered as a transient dependency. An instance holds only injected services, so all state
    /// shared across calls lives in Redis and in the request's Items.
    /// </summary>
    [Dependency(ReplaceServices = true)]
    public class RpcDaprTenantStore : ITenantStore, ITransientDependency
    {
        /// <summary>
        /// Holds both whole tenant configurations and per-tenant connection lists, under keys built
        /// by CacheKeyConstants.
        /// </summary>
        private readonly IRedisCachingProvider _redisCacheHelperProvider;
        private readonly ILogger<RpcDaprTenantStore> _logger;
        private readonly ITenantServiceApi _tenantServiceApi;
        private readonly ITenantDbConnServiceApi _tenantDbConnServiceApi;
        /// <summary>
        /// The accessor may be null, or may give no HttpContext outside a request. The lookups then
        /// skip the per-request layer and go straight to Redis.
        /// </summary>
        protected IHttpContextAccessor _httpContextAccessor { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="redisCacheHelperProvider">Redis缓存辅助提供器</param>
        /// <param name="logger">日志</param>
        /// <param name="tenantServiceApi">租户接口</param>
        public RpcDaprTenantStore(
            IRedisCachingProvider redisCacheHelperProvider,
            ILogger<RpcDaprTenantStore> logger,
            ITenantServiceApi tenantServiceApi,
            IHttpContextAccessor httpContextAccessor,
            ITenantDbConnServiceApi tenantDbConnServiceApi)
        {
            _redisCacheHelperProvider = redisCacheHelperProvider;
            _logger = logger;
            _tenantServiceApi = tenantServiceApi;
            _httpContextAccessor = httpContextAccessor;
            _tenantDbConnServiceApi = tenantDbConnServiceApi;

        }

        /// <summary>
        /// 获取AuthenticationHeaderValue信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // Accepts a token with or without its scheme prefix: "Bearer abc" and "abc" both give
            // scheme Bearer with parameter "abc".
            if (token.StartsWith("Bearer"))
            {
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);

        }

        /// <summary>
        /// 根据编码查找租户
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns>租户配置</returns>
        public TenantConfiguration FindByCode(string code)
        {
            // One key serves both Items and Redis, so a hit in either layer refers to the same
            // entry.
            string cacheKey = CacheKeyConstants.GetTenantConfigurationByCode(code);
            HttpContext httpContext = _httpContextAccessor?.HttpContext;
            if (httpContext != null)
            {
                // The as cast yields null for a missing key or for an object of another type, and
                // either case falls through to Redis.
                var cachedata = httpContext.Items[cacheKey] as TenantConfiguration;
                if (cachedata != null)
                {
                    return cachedata;
                }
            }
            // The tenant service is called only when Redis has nothing under this key.
            var tenantConfiguration = _redisCacheHelperProvider.Get<TenantConfiguration>(cacheKey);
            if (tenantConfiguration == null)
            {
                // .Result blocks this thread until the RPC completes. The service returns an empty
                // ResponseBag instead of throwing when the call fails.
                var responseBag = _tenantServiceApi.GetTenantInfoByCode(code).Result;
                // Only error code "0" with a DataContext counts as success. Any other reply leaves
                // tenantConfiguration null, so nothing is cached and null is returned.
                if (responseBag != null && responseBag.ErrorCode.Code == "0" && responseBag.DataContext != null)
                {
                    tenantConfiguration = new TenantConfiguration(
                        responseBag.DataContext.tenant_id,
                        responseBag.DataContext.tenant_code,
                        responseBag.DataContext.tenant_name,
                        responseBag.DataContext.tenant_shortname,
                        responseBag.DataContext.tenant_status,
                        responseBag.DataContext.tenant_authorization_version);

                    // Connection strings are looked up with the id from the reply, not with the
                    // code passed in.
                    List<TenantDbconnInfo> collection = GetDbContextRouteFromCache(responseBag.DataContext.tenant_id);
                    if (collection != null)
                    {
                        foreach (TenantDbconnInfo item in collection)
                        {
                            // TryAdd keeps the first connection string for a repeated DatabaseKey.
                            // For example, two entries keyed "main" leave only the first one.
                            tenantConfiguration.ConnectionStrings.TryAdd(item.DatabaseKey, item.DatabaseConnStr);
                        }
                    }
                    // Stored as JSON text built with System.Text.Json, including the connection
                    // strings just added.
                    _redisCacheHelperProvider.Set(
                        cacheKey,
                        JsonSerializer.Serialize(tenantConfiguration));
                }
            }
            // This also places a configuration that came from Redis into Items, so repeated calls
            // within one request skip Redis.
            if (httpContext != null && tenantConfiguration != null)
            {
                httpContext.Items[cacheKey] = tenantConfiguration;
            }
            return tenantConfiguration;
        }
        /// <summary>
        /// Follows the same order as FindByCode but awaits Redis and both RPCs instead of blocking.
        /// The Redis write is still the synchronous Set.
        /// </summary>
        public async Task<TenantConfiguration> FindByCodeAsync(string code)
        {
            string cacheKey = CacheKeyConstants.GetTenantConfigurationByCode(code);
            HttpContext httpContext = _httpContextAccessor?.HttpContext;

            if (httpContext != null)
            {
                object cachedata = httpContext.Items[cacheKey];
                // The pattern match accepts only a TenantConfiguration, so any other object under
                // the key is ignored.
                if (cachedata is TenantConfiguration cc)
                {
                    return cc;
                }
            }

            TenantConfiguration tenantConfiguration = await _redisCacheHelperProvider.GetAsync<TenantConfiguration>(cacheKey);

            if (tenantConfiguration == null)
            {
                var responseBag = await _tenantServiceApi.GetTenantInfoByCode(code);
                if (responseBag != null && responseBag.ErrorCode.Code == "0" && responseBag.DataContext != null)
                {
                    tenantConfiguration = new TenantConfiguration(
                        responseBag.DataContext.tenant_id,
                        responseBag.DataContext.tenant_code,
                        responseBag.DataContext.tenant_name,
                        responseBag.DataContext.tenant_shortname,
                        responseBag.DataContext.tenant_status,
                        responseBag.DataContext.tenant_authorization_version);

                    List<TenantDbconnInfo> collection = await GetDbContextRouteFromCacheAsync(responseBag.DataContext.tenant_id);
                    if (collection != null)
                    {
                        foreach (TenantDbconnInfo item in collection)
                        {
                            tenantConfiguration.ConnectionStrings.TryAdd(item.DatabaseKey, item.DatabaseConnStr);
                        }
                    }
                    _redisCacheHelperProvider.Set(cacheKey, JsonSerializer.Serialize(tenantConfiguration));
                }
            }
            if (httpContext != null && tenantConfiguration != null)
            {
                httpContext.Items[cacheKey] = tenantConfiguration;
            }
            return tenantConfiguration;
        }

        /// <summary>
        /// 根据Id查找租户
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>租户配置</returns>
        public TenantConfiguration FindById(string id)
        {
            // Uses the id-based key; otherwise the steps match FindByCode.
            string cacheKey = CacheKeyConstants.GetTenantConfiguration(id);
            HttpContext httpContext = _httpContextAccessor?.HttpContext;
            if (httpContext != null)
            {
                var cachedata = httpContext.Items[cacheKey] as TenantConfiguration;
                if (cachedata != null)
                {
                    return cachedata;
                }
            }
            var tenantConfiguration = _redisCacheHelperProvider.Get<TenantConfiguration>(cacheKey);
            if (tenantConfiguration == null)
            {
                var responseBag = _tenantServiceApi.GetTenantInfo(id).Result;
                if (responseBag != null && responseBag.ErrorCode.Code == "0" && responseBag.DataContext != null)
                {
                    tenantConfiguration = new TenantConfiguration(
                        responseBag.DataContext.tenant_id,
                        responseBag.DataContext.tenant_code,
                        responseBag.DataContext.tenant_name,
                        responseBag.DataContext.tenant_shortname,
                        responseBag.DataContext.tenant_status,
                        responseBag.DataContext.tenant_authorization_version);
                    // Connections are looked up with the requested id rather than the id in the
                    // reply.
                    List<TenantDbconnInfo> collection = GetDbContextRouteFromCache(id);
                    if (collection != null)
                    {
                        foreach (TenantDbconnInfo item in collection)
                        {
                            tenantConfiguration.ConnectionStrings.TryAdd(item.DatabaseKey, item.DatabaseConnStr);
                        }
                    }
                    _redisCacheHelperProvider.Set(
                        cacheKey,
                        JsonSerializer.Serialize(tenantConfiguration));
                }
            }
            if (httpContext != null && tenantConfiguration != null)
            {
                httpContext.Items[cacheKey] = tenantConfiguration;
            }
            return tenantConfiguration;
        }
        /// <summary>
        /// Async form of FindById: it awaits the Redis read, the tenant RPC and the connection
        /// lookup, and keeps the same success rule and caching steps.
        /// </summary>
        public async Task<TenantConfiguration> FindByIdAsync(string id)
        {
            string cacheKey = CacheKeyConstants.GetTenantConfiguration(id);
            HttpContext httpContext = _httpContextAccessor?.HttpContext;
            if (httpContext != null)
            {
                object cachedata = httpContext.Items[cacheKey];
                if (cachedata is TenantConfiguration cc)
                {
                    return cc;
                }
            }
            var tenantConfiguration = await _redisCacheHelperProvider.GetAsync<TenantConfiguration>(cacheKey);
            if (tenantConfiguration == null)
            {
                var responseBag = await _tenantServiceApi.GetTenantInfo(id);
                if (responseBag != null && responseBag.ErrorCode.Code == "0" && responseBag.DataContext != null)
                {
                    tenantConfiguration = new TenantConfiguration(
                        responseBag.DataContext.tenant_id,
                        responseBag.DataContext.tenant_code,
                        responseBag.DataContext.tenant_name,
                        responseBag.DataContext.tenant_shortname,
                        responseBag.DataContext.tenant_status,
                        responseBag.DataContext.tenant_authorization_version);
                    List<TenantDbconnInfo> collection = await GetDbContextRouteFromCacheAsync(id);
                    if (collection != null)
                    {
                        foreach (TenantDbconnInfo item in collection)
                        {
                            tenantConfiguration.ConnectionStrings.TryAdd(item.DatabaseKey, item.DatabaseConnStr);
                        }
                    }
                    _redisCacheHelperProvider.Set(
                        cacheKey,
                        JsonSerializer.Serialize(tenantConfiguration));
                }
            }
            if (httpContext != null && tenantConfiguration != null)
            {
                httpContext.Items[cacheKey] = tenantConfiguration;
            }
            return tenantConfiguration;
        }

        /// <summary>
        /// Returns the tenant's connection list from Redis, or from the connection service when
        /// Redis holds null or an empty list. The service result is not written back under the
        /// connection key. It reaches Redis only inside the configuration that the caller stores.
        /// </summary>
        private async Task<List<TenantDbconnInfo>> GetDbContextRouteFromCacheAsync(string tenant_id)
        {
            List<TenantDbconnInfo> dbConnInfo = await _redisCacheHelperProvider.GetAsync<List<TenantDbconnInfo>>(CacheKeyConstants.GetTenantDB(tenant_id));
            if (dbConnInfo == null || dbConnInfo.Count == 0)
            {
                // On failure the service yields an empty ResponseBag, and the Redis value (null or
                // empty) is returned unchanged. Callers skip a null list and add nothing from an
                // empty one.
                ResponseBag<List<TenantDbconnInfo>> re = await _tenantDbConnServiceApi.GetTenantDbconnCollection(tenant_id);
                if (re != null && re.ErrorCode.Code == "0" && re.DataContext != null)
                {
                    dbConnInfo = re.DataContext;
                }
            }
            return dbConnInfo;
        }

        /// <summary>
        /// Blocking twin of GetDbContextRouteFromCacheAsync, used by the sync lookups. It waits on
        /// the RPC with .Result.
        /// </summary>
        private List<TenantDbconnInfo> GetDbContextRouteFromCache(string tenant_id)
        {
            List<TenantDbconnInfo> dbConnInfo = _redisCacheHelperProvider.Get<List<TenantDbconnInfo>>(CacheKeyConstants.GetTenantDB(tenant_id));
            if (dbConnInfo == null || dbConnInfo.Count == 0)
            {
                ResponseBag<List<TenantDbconnInfo>> re = _tenantDbConnServiceApi.GetTenantDbconnCollection(tenant_id).Result;
                if (re != null && re.ErrorCode.Code == "0" && re.DataContext != null)
                {
                    dbConnInfo = re.DataContext;
                }
            }
            return dbConnInfo;
        }
    }

}
