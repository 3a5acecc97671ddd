/*
 * Acts as a client for a separate admin service reached through Dapr service invocation, with one
 * async method per remote endpoint. Every method follows the same path: build a relative route,
 * create a Dapr invoke request for the app id from the injected options, attach a Bearer
 * Authorization header produced by GetAuthenticationHeaderValue, then await the call and
 * deserialize a ResponseBag of the expected type. Any exception raised while awaiting the call is
 * logged and swallowed, and the caller gets a ResponseBag built with its parameterless constructor
 * instead. The only shared state is the three readonly dependencies set once in the constructor,
 * so calls carry no state between them.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.DevOpsAdmin;
using BelteLin.RPC.Model.DevOpsAdmin.TenantInfo;
using BelteLin.RPC.Model.DevOpsAdmin.TenantOrg;
using BelteLin.RPC.Model.DevOpsAdmin.TenantRole;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUser;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUserInvite;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Net.Http.Headers;

namespace BelteLin.RPC.Dapr.Implementation

{
    /// <summary>
    /// Implements IDevOpsAdminServiceApi by forwarding each call to the admin app over Dapr;
    /// callers cannot tell a failed call from a real result except by inspecting the returned
    /// ResponseBag.
    /// </summary>
    public class DevOpsAdminServiceApi : IDevOpsAdminServiceApi
    {
        protected readonly ILogger<DevOpsAdminServiceApi> _logger;
        protected readonly DaprClient _dapr;
        /// <summary>
        /// Supplies Admin_AppId, the Dapr app id that every request in this class is addressed to.
        /// </summary>
        protected readonly RPCDaprOption _options;

        public DevOpsAdminServiceApi(DaprClient dapr, ILogger<DevOpsAdminServiceApi> logger, IOptions<RPCDaprOption> options)
        {
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // The check covers only options.Value; a null options argument throws
            // NullReferenceException on this line instead. The exception reports the name
            // "_options", not the parameter name "options".
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));
        }


        /// <summary>
        /// Turns a caller-supplied token into a Bearer header whether or not the caller already
        /// included the scheme. Example: "Bearer abc" yields scheme Bearer with parameter "abc",
        /// and "abc" yields the same header. A null token throws at StartsWith.
        /// </summary>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // The check is case-sensitive and has no trailing space, so "bearer abc" is passed
            // through whole as the parameter. "Bearerabc" enters this branch but contains no
            // "Bearer " to strip, so it is kept unchanged.
            if (token.StartsWith("Bearer"))
            {
                // Replace removes every occurrence of "Bearer " in the string, not only the
                // leading one.
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);
        }


        /// <summary>
        /// Fetches a string-to-string dictionary of tenants from the process-standard route with a
        /// GET and no body.
        /// </summary>
        public async Task<ResponseBag<Dictionary<string, string>>> GetProcessTenants(string authorization)
        {
            var url = $"processstandard/tenants";

            // The request is built outside the try block, so a failure while creating the request
            // or the header reaches the caller instead of being logged.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Admin_AppId, url);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                // The Dapr client throws for a non-success HTTP status or an unreadable body; both
                // land in the catch below.
                return await _dapr.InvokeMethodAsync<ResponseBag<Dictionary<string, string>>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "获取流程标准的租户集合接口出错:");
                // A failure is turned into a ResponseBag built with its parameterless constructor;
                // nothing here marks it as an error, so callers must check its contents.
                return new ResponseBag<Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// Posts a business record to the admin app and returns the service's boolean result.
        /// </summary>
        public async Task<ResponseBag<bool>> SaveBusinessRecord(BusinessRecordModel model, string authorization)
        {
            var url = $"businessrecord";

            // This overload takes no HttpMethod; Dapr's data overload sends the model as a JSON
            // body with POST.
            var request = _dapr.CreateInvokeMethodRequest(_options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "保存业务流程过程数据接口出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 生成租户组织OrgId
        /// </summary>
        /// <returns>流水号</returns>
        public async Task<ResponseBag<string>> GeneratedOrgNumber(string authorization)
        {
            // This route is the same one GeneratedTenantOrgId calls; the two methods differ only
            // in their log message.
            var url = $"tenant_org_manage/generatednumber";

            // The declared nullable type has no effect, since the header is set on the next line
            // without a null check.
            HttpRequestMessage? request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Admin_AppId, url);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "生成租户组织OrgId出错:");
                return new ResponseBag<string>();
            }
        }
        #region 租户组织板块相关

        /// <summary>
        /// Creates an organisation by sending the DTO as the body of a POST, the default for this
        /// overload, and returns the DTO the service sends back.
        /// </summary>
        public async Task<ResponseBag<TenantOrgCreateDto>> CreateTenantOrg(TenantOrgCreateDto model, string authorization)
        {
            var url = $"tenant_org_manage/create";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(_options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantOrgCreateDto>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "新增组织出错:");
                return new ResponseBag<TenantOrgCreateDto>();
            }
        }

        public async Task<ResponseBag<TenantOrgModifyDto>> ModifyTenantOrg(TenantOrgModifyDto model, string authorization)
        {
            var url = $"tenant_org_manage/modify";

            // Uses PUT explicitly, unlike the create call, and expects the modified DTO echoed
            // back.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantOrgModifyDto>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "修改组织出错:");
                return new ResponseBag<TenantOrgModifyDto>();
            }
        }

        public async Task<ResponseBag<bool>> DeleteTenantOrg(TenantOrgDeleteDto model, string authorization)
        {
            var url = $"tenant_org_manage/delete";

            // Sends the delete DTO as a JSON body on a DELETE request; the admin app must read the
            // body, since the route carries no identifier.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "删除组织机构出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// Calls the same generated-number route as GeneratedOrgNumber, so both return the same
        /// kind of serial.
        /// </summary>
        public async Task<ResponseBag<string>> GeneratedTenantOrgId(string authorization)
        {
            var url = $"tenant_org_manage/generatednumber";

            HttpRequestMessage? request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Admin_AppId, url);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "生成组织编码出错:");
                return new ResponseBag<string>();
            }
        }

        public async Task<ResponseBag<bool>> AddTenantOrgUser(TenantOrgUserDto model, string authorization)
        {
            var url = $"tenant_orguser_manage/create";

            // Links a user to an organisation; DeleteTenantOrgUser takes the same DTO type, so one
            // model describes the link for both adding and removing.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "添加组织用户关系出错:");
                return new ResponseBag<bool>();
            }
        }

        public async Task<ResponseBag<bool>> DeleteTenantOrgUser(TenantOrgUserDto model, string authorization)
        {
            var url = $"tenant_orguser_manage/delete";

            // Removal mirrors creation with the same DTO sent as a DELETE body.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "删除组织用户关系出错:");
                return new ResponseBag<bool>();
            }
        }

        #endregion

        #region 租户角色相关

        public async Task<ResponseBag<TenantRoleCreateDto>> CreateTenantRole(TenantRoleCreateDto model, string authorization)
        {
            var url = $"tenant_role_manage/create";

            // Unlike CreateTenantOrg, this passes POST explicitly; the request sent is the same as
            // with the default overload.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantRoleCreateDto>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "新增角色出错:");
                return new ResponseBag<TenantRoleCreateDto>();
            }
        }

        public async Task<ResponseBag<TenantRoleModifyDto>> ModifyTenantRole(TenantRoleModifyDto model, string authorization)
        {
            var url = $"tenant_role_manage/modify";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantRoleModifyDto>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "修改角色出错:");
                return new ResponseBag<TenantRoleModifyDto>();
            }
        }

        public async Task<ResponseBag<bool>> DeleteTenantRole(TenantRoleDeleteDto model, string authorization)
        {
            var url = $"tenant_role_manage/delete";

            // The role to delete travels in the body, as with DeleteTenantOrg.
            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Admin_AppId, url, model);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "删除角色出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// RoleRelationUser and RoleRemoveRelationUser share TenantRoleRelationUserDto and differ
        /// only in route and verb, POST to add and DELETE to remove.
        /// </summary>
        public async Task<ResponseBag<bool>> RoleRelationUser(TenantRoleRelationUserDto input, string authorization)
        {
            var url = $"tenant_role_user/relation_user";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Admin_AppId, url, input);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "角色关联用户出错:");
                return new ResponseBag<bool>();
            }
        }

        public async Task<ResponseBag<bool>> RoleRemoveRelationUser(TenantRoleRelationUserDto input, string authorization)
        {
            var url = $"tenant_role_user/remove_user";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Admin_AppId, url, input);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "移除角色关联用户出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// The user-side counterpart of RoleRelationUser, taking TenantUserRelationRoleDto; it is
        /// paired with UserRemoveRelationRole in the same POST/DELETE way.
        /// </summary>
        public async Task<ResponseBag<bool>> UserRelationRole(TenantUserRelationRoleDto input, string authorization)
        {
            var url = $"tenant_role_user/user_relation_role";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Admin_AppId, url, input);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "用户关联角色出错:");
                return new ResponseBag<bool>();
            }
        }

        public async Task<ResponseBag<bool>> UserRemoveRelationRole(TenantUserRelationRoleDto input, string authorization)
        {
            var url = $"tenant_role_user/user_remove_role";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Admin_AppId, url, input);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "用户移除关联的角色出错:");
                return new ResponseBag<bool>();
            }
        }
        #endregion

        #region 租户用户相关
        /// <summary>
        /// Sends an invitation request for an outside user and returns the service's
        /// TenantUserInviteCreateOutput.
        /// </summary>
        public async Task<ResponseBag<TenantUserInviteCreateOutput>> UserCreateInvite(TenantUserInviteCreateDto input, string authorization)
        {
            var url = $"tenant_user_invite_manage/createinvite";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Admin_AppId, url, input);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantUserInviteCreateOutput>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "外部用户邀请出错:");
                return new ResponseBag<TenantUserInviteCreateOutput>();
            }
        }



        public async Task<ResponseBag<UserInfoOutput>> GetTenantUserByLoginNameAsync(string tenantId, string loginName, string authorization)
        {
            // tenantId and loginName are inserted into the path as given, with no escaping, so a
            // slash inside either value adds a path segment.
            var url = $"user_manage/tenantuser_by_loginname/{tenantId}/{loginName}";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Admin_AppId, url);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                // The response is looked up by tenant plus login name together, so the same login
                // name under two tenants is fetched with two separate calls.
                return await _dapr.InvokeMethodAsync<ResponseBag<UserInfoOutput>>(request);
            }
            catch (System.Exception ex)
            {
                // Unlike the other handlers, the log text here does not state that an error
                // occurred, though it is still logged at error level.
                _logger.LogError(ex, "查询用户信息:");
                return new ResponseBag<UserInfoOutput>();
            }
        }
        #endregion

        #region 租户信息相关
        public async Task<ResponseBag<TenantInfoOutput>> GetTenantInfo(string TenantId, string authorization)
        {
            // The tenant id forms the last path segment, unescaped, in the same way as in
            // GetTenantUserByLoginNameAsync.
            var url = $"tenant_manage/info/{TenantId}";

            HttpRequestMessage request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Admin_AppId, url);
            request.Headers.Authorization = GetAuthenticationHeaderValue(authorization);

            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<TenantInfoOutput>>(request);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "查询租户信息出错:");
                // As elsewhere, a failed lookup yields a default-constructed ResponseBag rather
                // than an exception.
                return new ResponseBag<TenantInfoOutput>();
            }
        }



        #endregion

    }
}
