/*
 * Client for the tenant application's read endpoints over Dapr service invocation: tenant code,
 * info by id or code, attributes, invoice template and a tenant list. Each method builds a GET
 * request for the app id set in RPCDaprOption, sends it and deserializes the reply into a
 * ResponseBag. Any exception from sending is logged with the input and turned into an empty
 * ResponseBag. Callers must judge success from the reply's error code and data; the tenant store
 * treats only code "0" with data as success.
 */
using BelteLin.Core;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model;
using BelteLin.RPC.Model.Tenant;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    public class TenantServiceApi : ITenantServiceApi
    {
        protected readonly ILogger<TenantServiceApi> _logger;
        protected readonly DaprClient _dapr;
        protected readonly RPCDaprOption _options;


        /// <summary>
        /// A null client, logger or options value throws at construction.
        /// </summary>
        public TenantServiceApi(DaprClient dapr, ILogger<TenantServiceApi> logger,
            IOptions<RPCDaprOption> options)
        {
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));

        }

        /// <summary>
        /// "Bearer abc" and "abc" both give scheme Bearer with parameter "abc".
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
        /// 通过租户id获取租户编码
        /// </summary>
        /// <param name="tenantid"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> GetTenantCode(string tenantid)
        {
            // The request is built outside the try block, so only failures while sending it or
            // reading the reply are caught. An error while building it reaches the caller.
            string url = "tenant/code/" + tenantid;
            var request = _dapr.CreateInvokeMethodRequest(
                    HttpMethod.Get, _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "获取租户code接口出错:" + tenantid);
                return new ResponseBag<string>();
            }
        }
        /// <summary>
        /// 根据租户id获取接受调度指令模板接口
        /// </summary>
        /// <param name="tenantid"></param> 
        /// <returns></returns>
        public async Task<ResponseBag<TenantInvoiceTemplateDto>> GetTenantInvoiceTemplateInfoById(string tenantid)
        {
            // The tenant id goes in the query string rather than in the path.
            string url = "tenanttemplate/get_tenant_invoice_template_info?tenantid=" + tenantid;
            var request = _dapr.CreateInvokeMethodRequest(
                   HttpMethod.Get, _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantInvoiceTemplateDto>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "根据租户id获取接受调度指令模板接口出错:" + tenantid);
                return new ResponseBag<TenantInvoiceTemplateDto>();
            }
        }

        /// <summary>
        /// 获取租户列表接口
        /// </summary>
        /// <param name="category_code">租户分类</param> 
        /// <returns></returns>
        public async Task<ResponseBag<PageModel<TenantInfo>>> GetDictionary(string category_code = "")
        {
            // Asks for the first page of up to 999 tenants that are not deleted. With the default
            // empty category, the URL ends in "category_code=" and the filter is sent empty.
            string url = "tenant/page?pageindex=1&pagesize=999&is_delete=0&category_code=" + category_code;
            var request = _dapr.CreateInvokeMethodRequest(
                   HttpMethod.Get, _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<PageModel<TenantInfo>>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "获取租户分页接口出错:" + category_code);
                return new ResponseBag<PageModel<TenantInfo>>();
            }
        }
        /// <summary>
        /// 获取租户信息接口
        /// </summary>
        /// <param name="id">租户ID</param>
        /// <returns>租户信息</returns>
        public async Task<ResponseBag<TenantInfo>> GetTenantInfo(string id)
        {
            // Used by the tenant store's FindById and FindByIdAsync; for example, id "t1" gives
            // "tenant/t1".
            string url = "tenant/" + id;
            var request = _dapr.CreateInvokeMethodRequest(
                  HttpMethod.Get, _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantInfo>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "获取租户信息接口出错:" + id);
                return new ResponseBag<TenantInfo>();
            }
        }
        /// <summary>
        /// 获取租户信息接口
        /// </summary>
        /// <param name="code">租户编码</param>
        /// <returns>租户信息</returns>
        public async Task<ResponseBag<TenantInfo>> GetTenantInfoByCode(string code)
        {
            // Used by FindByCode and FindByCodeAsync; for example, code "c01" gives
            // "tenant/bycode/c01".
            string url = "tenant/bycode/" + code;
            var request = _dapr.CreateInvokeMethodRequest(
                  HttpMethod.Get,      _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantInfo>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "获取租户信息接口出错:" + code);
                return new ResponseBag<TenantInfo>();
            }
        }
        /// <summary>
        /// 获取租户属性接口
        /// </summary>
        /// <param name="tenant_id">租户Id</param>
        /// <returns>租户属性信息</returns>
        public async Task<ResponseBag<TenantAttributeDto>> GetTenantAttribute(string tenant_id)
        {
            // The tenant id is passed as the tenant_id query parameter; for example, "t1" gives
            // "tenant/get_tenant_attribute?tenant_id=t1".
            string url = "tenant/get_tenant_attribute?tenant_id=" + tenant_id;
            var request = _dapr.CreateInvokeMethodRequest(
                   HttpMethod.Get, _options.Tenant_AppId, url);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantAttributeDto>>(request);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "获取租户属性接口出错:" + tenant_id);
                return new ResponseBag<TenantAttributeDto>();
            }
        }
    }
}
