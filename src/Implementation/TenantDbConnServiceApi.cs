/*
 * Fetches a tenant's database connection list from the tenant application through Dapr service
 * invocation, using GET calls against the app id set in RPCDaprOption. Each call catches every
 * exception, logs it with the tenant id and returns an empty ResponseBag. Callers such as the
 * tenant store therefore see a failed reply rather than an exception.
 */
using BelteLin.Core;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model;
using BelteLin.RPC.Model.Tenant;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    public class TenantDbConnServiceApi : ITenantDbConnServiceApi
    {
        protected readonly ILogger<TenantDbConnServiceApi> _logger;
        protected readonly DaprClient _dapr;
        protected readonly RPCDaprOption _options;


        /// <summary>
        /// All three dependencies are required: a null client, logger or options value throws at
        /// construction.
        /// </summary>
        public TenantDbConnServiceApi(DaprClient dapr, ILogger<TenantDbConnServiceApi> logger, IOptions<RPCDaprOption> options)
        {
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));

        }

        /// <summary>
        /// Strips a leading scheme if present: "Bearer abc" and "abc" both give scheme Bearer with
        /// parameter "abc".
        /// </summary>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            if (token.StartsWith("Bearer"))
            {
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// 获取租户的数据连接信息
        /// </summary>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<TenantDbconnInfo>>> GetTenantDbconnCollection(string tenant_id)
        {
            // The tenant id is appended as given; for example, "t1" gives
            // "tenantdbconnmanage/conn/t1".
            string url = "tenantdbconnmanage/conn/" + tenant_id;
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<TenantDbconnInfo>>>(HttpMethod.Get, _options.Tenant_AppId, url);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "获取租户服务数据连接信息接口出错：" + tenant_id);
                return new ResponseBag<List<TenantDbconnInfo>>();
            }
        }

        /// <summary>
        /// Narrows the list to one service: tenant "t1" and service "crm" give
        /// "tenantdbconnmanage/conn/t1/crm". The error log carries only the tenant id.
        /// </summary>
        public async Task<ResponseBag<List<TenantDbconnInfo>>> GetTenantDbconnCollection(string tenant_id, string service_code)
        {
            string url = "tenantdbconnmanage/conn/" + tenant_id + "/" + service_code;
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<TenantDbconnInfo>>>(HttpMethod.Get, _options.Tenant_AppId, url);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "获取租户服务数据连接信息接口出错：" + tenant_id);
                return new ResponseBag<List<TenantDbconnInfo>>();
            }
        }
    }
}
