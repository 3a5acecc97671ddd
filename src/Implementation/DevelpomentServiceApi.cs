/*
 * Forwards department, role and user management operations to another application through Dapr
 * service invocation, using the app id held in the injected options. Each operation builds a path
 * under sys_dept_manage, sys_role_manage or sys_user_manage, puts the tenant in the __tenant query
 * parameter, sends the input as the request body, and awaits a ResponseBag of the expected type.
 * If the invocation throws, the error is logged and a newly constructed ResponseBag is returned,
 * so callers get no exception from the remote call itself. The only shared state is the three
 * readonly dependencies set in the constructor, and the operations do not depend on each other or
 * on call order.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.Development.Role;
using BelteLin.RPC.Model.Development.User;
using BelteLin.RPC.Model.Development;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    public class DevelpomentServiceApi : IDevelpomentServiceApi
    {
        /// <summary>
        /// 服务API日志provider
        /// </summary>
        protected readonly ILogger<DevelpomentServiceApi> _logger;

        /// <summary>
        /// Dapr客户端服务
        /// </summary>
        protected readonly DaprClient _dapr;

        /// <summary>
        /// RPC dapr配置option
        /// </summary>
        protected readonly RPCDaprOption _options;

        /// <summary>
        /// DI构造rpc服务
        /// </summary>
        /// <param name="dapr"></param>
        /// <param name="logger"></param>
        /// <param name="options"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public DevelpomentServiceApi(
            DaprClient dapr,
            ILogger<DevelpomentServiceApi> logger,
            IOptions<RPCDaprOption> options
        )
        {
            // Each dependency is checked once here, so the methods below can use the fields
            // without null checks.
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException("logger");
            // The null check is on options.Value, not on options: a null IOptions fails with
            // NullReferenceException before this throw is reached. The parameter name reported is
            // "_options".
            _options = options.Value ?? throw new ArgumentNullException("_options");
        }

        /// <summary>
        /// Turns a raw or already prefixed token into a Bearer header, so callers can pass either
        /// form. This method is not used by the calls in this class.
        /// </summary>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // StartsWith(string) is case-sensitive and culture-based, so "bearer abc" does not
            // match and becomes the parameter "bearer abc" under scheme "Bearer". A null token
            // throws NullReferenceException here.
            if (token.StartsWith("Bearer"))
            {
                // Replace removes every occurrence of "Bearer " anywhere in the token, not only
                // the prefix. "Bearer abc" gives "abc". "BearerXYZ" has no "Bearer " with a space,
                // so it is passed on whole as "BearerXYZ".
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new AuthenticationHeaderValue("Bearer", token);
        }

        #region Dept

        /// <summary>
        /// 根据租户批量保存部门信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> SaveDeptsByTenantAsync(List<SaveDeptByTenantOrgInput> list, string tenantId)
        {
            // The tenant travels in the query string, not in the body. The whole list is
            // serialized as one JSON array body.
            var urlPath = $"sys_dept_manage/save_depts_by_tenantorg?__tenant={tenantId}";
            // This overload takes no HttpMethod, and the Dapr SDK uses POST for it. The request is
            // built outside the try block, so an error while creating it reaches the caller
            // instead of being logged.
            var httpRequest = _dapr.CreateInvokeMethodRequest(_options.Development_AppId, urlPath, list);
            try
            {
                // InvokeMethodAsync deserializes the JSON response into ResponseBag<bool>. A
                // non-success status or a transport failure throws, and the catch below handles
                // it.
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                // After logging, the caller gets a default ResponseBag, not the exception. Callers
                // must inspect the bag's contents to tell a failed call from a successful one.
                _logger.LogError(ex, "租户构建完成，初始化部门出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 根据组织保存部门
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> SaveDeptByTenantAsync(SaveDeptByTenantOrgInput input, string tenantId)
        {
            // Single-record counterpart of the batch endpoint above, under a different path and
            // returning a ResponseBag<string>. It is also sent with the default POST.
            var urlPath = $"sys_dept_manage/savebytenantorg?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(_options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "保存部门信息出错:");
                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 根据组织删除部门
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> DeleteDeptByTenantAsync(DeleteDeptByTenantOrgInput input, string tenantId)
        {
            var urlPath = $"sys_dept_manage/deletebytenantorg?__tenant={tenantId}";
            // DELETE is sent with a JSON body carrying the input, so the target endpoint reads its
            // criteria from the body rather than from the path.
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpRequest);
            }
            catch (Exception ex)
            {
                // Same failure handling as the other operations: log, then return an empty
                // ResponseBag<string>.
                _logger.LogError(ex, "删除部门信息出错:");
                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 添加部门用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> AddDeptUserByTenantAsync(AddDeptUserByTenantInput input, string tenantId)
        {
            var urlPath = $"sys_dept_manage/add_dept_user?__tenant={tenantId}";
            // Explicit Post here matches what the parameterless overload already uses. The verb is
            // written out for clarity only.
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "添加部门用户信息出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 删除部门用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> DeleteDeptUserByTenantAsync(DeleteDeptUserByTenantInput input, string tenantId)
        {
            var urlPath = $"sys_dept_manage/del_dept_user?__tenant={tenantId}";
            // Removing a department user uses DELETE with a body, mirroring the add call above,
            // which posts to add_dept_user.
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "删除部门用户信息出错:");
                return new ResponseBag<bool>();
            }
        }

        #endregion Dept

        #region Role

        /// <summary>
        /// 添加或修改角色
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<AddRoleDto>> AddOrUpdateRoleAsync(AddRoleDto input, string tenantId)
        {
            // A single endpoint handles both insert and update. The response is deserialized back
            // into the same AddRoleDto type that was sent.
            var urlPath = $"sys_role_manage/add_or_update?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<AddRoleDto>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "添加或修改角色出错");
                return new ResponseBag<AddRoleDto>();
            }
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="roleIds"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> DeleteRoleAsync(List<string> roleIds, string tenantId)
        {
            var urlPath = $"sys_role_manage/delete?__tenant={tenantId}";
            // The role ids are sent as a JSON array body of a DELETE request. An empty list is
            // still sent, and the remote service decides what that means.
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, roleIds);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "删除角色出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 添加角色关联用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> RoleRelationUserAsync(RoleRelUserDto input, string tenantId)
        {
            // Add and remove share RoleRelUserDto. They differ only by verb, Post here and Delete
            // below, and by path.
            var urlPath = $"sys_role_manage/add_role_user?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "角色关联用户出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 移除角色关联用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> RoleRemoveRelationUserAsync(RoleRelUserDto input, string tenantId)
        {
            // Uses the del_user_by_roleid path with DELETE. The body is the same DTO shape used to
            // create the relation.
            var urlPath = $"sys_role_manage/del_user_by_roleid?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "移除角色关联用户出错:");
                return new ResponseBag<bool>();
            }
        }

        #endregion Role

        #region User

        /// <summary>
        /// 用户关联角色
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> UserRelationRoleAsync(UserRelRoleDto input, string tenantId)
        {
            // The user-side view of the user–role link, posted to sys_user_manage, while the
            // role-side calls above go to sys_role_manage.
            var urlPath = $"sys_user_manage/add_user_role?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "用户关联角色出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 移除用户关联角色
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> UserRemoveRelationRoleAsync(UserRelRoleDto input, string tenantId)
        {
            // DELETE with a UserRelRoleDto body removes the link created by UserRelationRoleAsync.
            var urlPath = $"sys_user_manage/del_role_by_userid?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "移除用户关联角色出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<AddUserDto>> AddUserAsync(AddUserDto input, string tenantId)
        {
            // Despite the method name, this posts to add_or_update, the same kind of endpoint used
            // for roles. The log message below likewise mentions add or update.
            var urlPath = $"sys_user_manage/add_or_update?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<AddUserDto>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "添加或更新用户出错:");
                return new ResponseBag<AddUserDto>();
            }
        }

        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UpdateUserDto>> UpdateUserAsync(UpdateUserDto input, string tenantId)
        {
            var urlPath = $"sys_user_manage/update?__tenant={tenantId}";
            // This is the only call sent with PUT. Its response is deserialized as UpdateUserDto
            // rather than AddUserDto.
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.Development_AppId, urlPath, input);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UpdateUserDto>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "修改用户出错:");
                return new ResponseBag<UpdateUserDto>();
            }
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> DeleteTenantUserAsync(List<string> userIds, string tenantId)
        {
            // The user ids are sent as a JSON array body of a DELETE request, the same pattern as
            // DeleteRoleAsync.
            var urlPath = $"sys_user_manage/delete?__tenant={tenantId}";
            var httpRequest = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.Development_AppId, urlPath, userIds);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "删除用户出错:");
                // On failure the caller gets an empty ResponseBag<bool>, so whether any user was
                // deleted is unknown from this result alone.
                return new ResponseBag<bool>();
            }
        }

        #endregion User
    }
}
