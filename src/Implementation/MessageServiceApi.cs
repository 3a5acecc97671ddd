/*
 * Wraps message-service endpoints as Dapr service-invocation calls to the app named by
 * Message_AppId, and attaches a Bearer header built by GetAuthenticationHeaderValue to each
 * request. Each call serializes its argument as the JSON body and deserializes the reply into a
 * ResponseBag. On any exception from the invocation, it logs the error and returns a newly
 * constructed bag instead of throwing.
 */
using BelteLin.RPC.Abstractions;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BelteLin.RPC.Model.Message;

namespace BelteLin.RPC.Dapr.Implementation
{
    public class MessageServiceApi : IMessageServiceApi
    {
        protected readonly ILogger<MessageServiceApi> _logger;

        protected readonly DaprClient _dapr;

        /// <summary>
        /// Supplies Message_AppId, the target of all four calls.
        /// </summary>
        protected readonly RPCDaprOption _options;

        public MessageServiceApi(DaprClient dapr, ILogger<MessageServiceApi> logger, IOptions<RPCDaprOption> options)
        {
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // Only a null options.Value is turned into ArgumentNullException; options itself is
            // dereferenced directly.
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));
        }

        /// <summary>
        /// 获取header认证参数
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // Token handling matches the file service wrapper: "Bearer xyz" and "xyz" both give
            // scheme Bearer with parameter "xyz". A null token throws before any request is sent.
            if (token.StartsWith("Bearer"))
            {
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// 添加消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> add_message(MessageDto message, string authorization)
        {
            // This overload takes no verb, so the Dapr client uses POST. Unlike the file service
            // routes, this route has no leading slash.
            var request = _dapr.CreateInvokeMethodRequest(_options.Message_AppId, $"MessageInfo/add_message", message);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "添加消息接口出错:");
                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 改变消息状态
        /// </summary>
        /// <returns></returns>
        public async Task<ResponseBag<string>> ChangeMessageStatusAsync(MessageChangeStatusDto input, string authorization)
        {
            // This is the only call here that sets its verb explicitly; it sends the status change
            // as a PUT.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.Message_AppId, $"MessageInfo/change_status", input);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "改变消息状态接口出错:");
                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 查询第三方推送账号
        /// </summary>
        /// <param name="userIds">用户Id</param>
        /// <returns></returns>
        public async Task<ResponseBag<List<UserRelationDto>>> GetUserAccIdsById(List<string> userIds, string authorization)
        {
            // The user id list is serialized as a JSON array body on a POST, and an empty list is
            // still sent.
            var request = _dapr.CreateInvokeMethodRequest(_options.Message_AppId, $"MessageNetease/get_accids_by_id", userIds);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<UserRelationDto>>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "查询第三方推送账号接口出错:");
                return new ResponseBag<List<UserRelationDto>>();
            }
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> CreateGroup(CreateGroupDto group, string authorization)
        {
            // Posts the group description and returns the service's string result inside the bag.
            var request = _dapr.CreateInvokeMethodRequest(_options.Message_AppId, $"MessageNetease/create_group", group);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "创建群组接口出错:");
                return new ResponseBag<string>();
            }
        }
    }
}
