/*
 * Calls the app named by Datapush_AppId through Dapr service invocation to save, delete and set
 * the state of client registration records keyed by extra_id. Unlike the file and message
 * wrappers, these requests carry no Authorization header, and none of the methods takes a token.
 * Each failure is logged together with the affected extra_id and is turned into an empty
 * ResponseBag<bool>.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.RegisterInfo;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    /// <summary>
    /// 客户端注册表RPC服务调用
    /// </summary>
    public class RegisterInfoServiceApi : IRegisterInfoServiceApi
    {
        protected readonly ILogger<RegisterInfoServiceApi> _logger;

        protected readonly DaprClient _dapr;

        /// <summary>
        /// Only Datapush_AppId is read from these options.
        /// </summary>
        protected readonly RPCDaprOption _options;

        public RegisterInfoServiceApi(DaprClient dapr, ILogger<RegisterInfoServiceApi> logger, IOptions<RPCDaprOption> options)
        {
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));
        }

        /// <summary>
        /// 获取header认证参数
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            if (token.StartsWith("Bearer"))
            {
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// 保存客户端注册信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> SaveAsync(RegisterInfoInput input)
        {
            // input is sent as the JSON body. The error path reads input.extra_id, so the record's
            // id appears in each failure log.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Datapush_AppId, $"/registerinfo/save", input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "保存客户端注册信息接口出错:" + input.extra_id);
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 删除客户端注册信息
        /// </summary>
        /// <param name="extra_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> DeleteAsync(string extra_id)
        {
            // Deletion is a POST with no body, and extra_id is appended unencoded as the last path
            // segment.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Datapush_AppId, $"/registerinfo/delete/" + extra_id);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "删除客户端注册信息接口出错:" + extra_id);
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 设置客户端注册信息状态
        /// </summary>
        /// <param name="extra_id"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> SetStateAsync(string extra_id, bool state)
        {
            // The bool is formatted with ToString, so extra_id "a1" with state true gives the
            // route "/registerinfo/state/a1/True".
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Datapush_AppId, $"/registerinfo/state/{extra_id}/{state}");
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"设置客户端注册信息状态接口出错:{extra_id}-{state}");
                // Logs both values as extra_id-state, for example "a1-True", and then returns the
                // empty bag.
                return new ResponseBag<bool>();
            }
        }
    }
}
