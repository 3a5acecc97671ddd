/*
 * Forwards calls to a basic-platform service through Dapr service invocation. Each async method
 * maps one operation, on workflow instances, users, departments, the org tree or auto-numbering,
 * onto one HTTP route of that service. Every method builds a request with the shared DaprClient
 * against the app id in the injected RPCDaprOption, sometimes sets a Bearer header through
 * GetAuthenticationHeaderValue, and then awaits InvokeMethodAsync to deserialize a ResponseBag<T>.
 * Methods that take a model use the overload that sends it as a JSON body; the rest are GETs that
 * carry their values in the path or query string. Exceptions thrown while the request is being
 * sent are logged and swallowed, and a newly constructed ResponseBag is returned instead. No state
 * is kept between calls beyond the three injected dependencies.
 */
using BelteLin.RPC.Abstractions;
using Microsoft.Extensions.Logging;
using Dapr.Client;
using BelteLin.RPC.Model.BasicPlatForm.SimpleFlow;
using Microsoft.Extensions.Options;
using BelteLin.RPC.Model.Permission;
using BelteLin.RefitApi.Model.Permission;
using BelteLin.RPC.Model.BasicPlatForm.AutoCode;
using System.Net;

namespace BelteLin.RPC.Dapr.Implementation
{
    /// <summary>
    /// Implements IBasicPlatFormServiceApi with no per-call state: every method reads only the
    /// three readonly fields below and builds a fresh request message for each call.
    /// </summary>
    public class BasicPlatFormServiceApi : IBasicPlatFormServiceApi
    {
        /// <summary>
        /// Used only inside the catch blocks, to record the exception together with the route
        /// inputs that identify the failed call.
        /// </summary>
        protected readonly ILogger<BasicPlatFormServiceApi> _logger;
        /// <summary>
        /// Used for two steps in every method: it builds the HttpRequestMessage addressed to the
        /// target app, and it then sends that message and deserializes the reply.
        /// </summary>
        protected readonly DaprClient _dapr;
        /// <summary>
        /// Options read once at construction. Its Basicplatform_AppId is the Dapr app id that every
        /// request in this class is addressed to.
        /// </summary>
        protected readonly RPCDaprOption _options;
        public BasicPlatFormServiceApi(DaprClient dapr, ILogger<BasicPlatFormServiceApi> logger,
         IOptions<RPCDaprOption> options)
        {
            // Each dependency is required. A null client or logger fails construction with
            // ArgumentNullException, instead of failing later in the middle of a call.
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // options.Value is read once and kept, so later changes to the options are not seen by
            // this instance. A null Value throws here.
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));
        }

        /// <summary>
        /// 获取认证信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public System.Net.Http.Headers.AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // Turns the caller's token into a Bearer header, so callers may pass either a raw
            // token or a full header value. For example, "Bearer abc123" takes this branch and
            // ends up as scheme Bearer with parameter abc123; "abc123" skips the branch and gives
            // the same header. A null token throws from StartsWith. Callers run this before their
            // try block, so that exception reaches the caller without being logged.
            if (token.StartsWith("Bearer"))
            {
                // Replace removes "Bearer " including the trailing space. A token such as
                // "Bearerabc" passes the StartsWith test but contains no "Bearer ", so it is sent
                // unchanged as the parameter.
                return new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            return new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }

        #region  流程相关接口

        /// <summary>
        /// 获取流程模板信息
        /// </summary>
        /// <param name="configBusinessCode"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<InitBusinessInfoModel>> GetConfigBusinessInfo(string configBusinessCode, string authorization)
        {
            // The template code becomes a path segment and is not escaped, so it must not contain
            // '/', '?' or '#'. Any of these would change the route the service receives.
            string methodpath = $@"simpleflow/businessinstance/templateinfo/{configBusinessCode}";
            // The GET overload creates a request without a body. Its path is resolved against the
            // basic-platform app id in the options.
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            // The header is set before the try, so a failure while building it is not caught by
            // the handler below.
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // InvokeMethodAsync sends the request and deserializes the JSON reply into the
                // bag. A non-success status or a transport failure surfaces as an exception, which
                // the handler below catches.
                return await _dapr.InvokeMethodAsync<ResponseBag<InitBusinessInfoModel>>(httpReq);
            }
            catch (Exception ex)
            {
                // The error is logged with the template code and not rethrown. The caller receives
                // a newly constructed bag and sees no exception.
                _logger.LogError(ex, $"获取流程模板信息接口出错：{configBusinessCode}");

                return new ResponseBag<InitBusinessInfoModel>();
            }
        }

        /// <summary>
        /// 启动流程实例
        /// </summary>
        /// <param name="model"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<StartBusinessInstanceOutput>> StartBusinessInstance(StartBusinessInstanceInput model, string authorization)
        {
            string methodpath = $@"simpleflow/businessinstance";
            // The overload that takes a data argument issues a POST and serializes the model as
            // the JSON body. The route carries no identifier, so the model alone describes the
            // instance to start.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, model);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<StartBusinessInstanceOutput>>(httpReq);
            }
            catch (Exception ex)
            {
                // The business code is read from the request model so that the log names which
                // start failed.
                _logger.LogError(ex, $"启动流程实例接口出错：{model.BusinessCode}");

                return new ResponseBag<StartBusinessInstanceOutput>();
            }
        }

        /// <summary>
        /// 记录保存过的表单数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> SaveBusinessSavedForm(RuntimeBusinessSavedFormModel model, string authorization)
        {
            string methodpath = @"simpleflow/businessinstance/businessform";
            // Posts the saved-form record as JSON to the authenticated businessform route.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, model);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpReq);
            }
            catch (Exception ex)
            {
                // The form name from the model identifies the failed save in the log.
                _logger.LogError(ex, $"记录保存过的表单数据接口出错：{model.FormName}");

                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 记录保存过的表单数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> SaveBusinessSavedFormNoToken(RuntimeBusinessSavedFormNoTokenModel model)
        {
            string methodpath = @"simpleflow/businessinstance/noauth/businessform";
            // Posts the same kind of record as SaveBusinessSavedForm, but to the noauth route and
            // without setting any Authorization header.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, model);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(httpReq);
            }
            catch (Exception ex)
            {
                // The "(无token)" marker in the message tells this failure apart in the log from
                // the authenticated save above.
                _logger.LogError(ex, $"记录保存过的表单数据接口出错(无token)：{model.FormName}");

                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 获取流程表单数据
        /// </summary>
        /// <param name="businesscode"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<WF_Config_BusinessFormModel>>> GetBusinessFormList(string businesscode, string tenant_id)
        {
            // Both values are put into the query unescaped, so they must be URL-safe. For example,
            // a tenant id of "t1&x=1" would reach the service as two parameters.
            string methodpath = $@"simpleflow/config/getbusinessformlistbycode?businesscode={businesscode}&tenant_id={tenant_id}";
            // No header is set on this request. The tenant is identified only by the tenant_id
            // query value.
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<WF_Config_BusinessFormModel>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取流程表单数据接口出错(无token)：{businesscode},{tenant_id}");

                return new ResponseBag<List<WF_Config_BusinessFormModel>>();
            }
        }

        /// <summary>
        /// 查询指定流程实例的所有附件
        /// </summary>
        /// <param name="businessInstanceId"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<RuntimeFileGroupInstanceModel>>> GetFileGroupInfo(string businessInstanceId, string authorization)
        {
            // The instance id is a path segment, and one GET returns the whole attachment list for
            // that instance.
            string methodpath = $@"simpleflow/filegroupinstance/{businessInstanceId}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<RuntimeFileGroupInstanceModel>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"查询流程实例的所有附件接口出错：{businessInstanceId}");

                return new ResponseBag<List<RuntimeFileGroupInstanceModel>>();
            }
        }

        /// <summary>
        /// 流程批量添加文件
        /// </summary>
        /// <param name="filesInfoModel"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<RuntimeFileGroupInstanceModel>>> AddFileGourpInstanceList(List<CreateFileGroupInstanceModel> filesInfoModel, string authorization)
        {
            string methodpath = $@"simpleflow/filegroupinstance/list";
            // The whole list is serialized as a JSON array in the POST body, so all the files go
            // in a single request.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, filesInfoModel);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // The reply is deserialized as a list of created file-group entries, the same type
                // that GetFileGroupInfo returns.
                return await _dapr.InvokeMethodAsync<ResponseBag<List<RuntimeFileGroupInstanceModel>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "流程批量添加文件接口出错");

                return new ResponseBag<List<RuntimeFileGroupInstanceModel>>();
            }
        }

        /// <summary>
        /// 获取当前处理环节的环节类型
        /// </summary>
        /// <param name="businessInstanceId"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<int>> GetCurrentProcessPhaseType(string businessInstanceId, string authorization)
        {
            // The phase type comes back as a bare int. The meaning of each value is set by the
            // service, not by this class.
            string methodpath = $@"simpleflow/processes/current_process_phasetype/{businessInstanceId}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // On failure the handler returns a new ResponseBag<int> rather than any particular
                // phase value.
                return await _dapr.InvokeMethodAsync<ResponseBag<int>>(httpReq);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取当前处理环节的环节类型接口出错:{businessInstanceId}");

                return new ResponseBag<int>();
            }
        }

        /// <summary>
        /// 设置合同流程环节里人员按部门过滤
        /// </summary>
        /// <param name="filterModel"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> SetDeptFilter(SetDeptFilterModel filterModel)
        {
            // Goes to the noauth route as a POST, with the filter model as the body and no
            // Authorization header.
            string methodpath = $@"simpleflow/businessinstance/noauth/setdeptfilter";
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, filterModel);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpReq);

            }
            catch (Exception ex)
            {
                // Only the fixed message is logged here; no field of the filter model is included.
                _logger.LogError(ex, $"设置合同流程环节里人员按部门过滤接口出错:");

                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 设置过滤跨级环节
        /// </summary>
        /// <param name="excludephaseDto"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> ProcessesExcludephase(RuntimeExcludePhaseModel excludephaseDto, string authorization)
        {
            string methodpath = $@"simpleflow/processes/excludephase";
            // The authenticated counterpart of ProcessesNoAuthExcludephase. It posts the same
            // model type to the processes route instead of processesnoauth.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, excludephaseDto);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpReq);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"设置过滤跨级环节接口出错:");

                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 设置过滤跨级环节无认证
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> ProcessesNoAuthExcludephase(RuntimeExcludePhaseModel model)
        {
            string methodpath = @"simpleflow/processesnoauth/excludephase";
            // Same body as ProcessesExcludephase, sent to processesnoauth without any header. The
            // two methods share their log text, so the log alone doesn't show which one failed.
            var httpReq = _dapr.CreateInvokeMethodRequest(_options.Basicplatform_AppId, methodpath, model);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"设置过滤跨级环节接口出错:");

                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 删除流程实例
        /// </summary>
        /// <param name="business_instance_id"></param>
        /// <param name="tenant_id"></param>
        /// <param name="user_id"></param>
        /// <param name="user_name"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> BusinessInstanceDelete(string business_instance_id,
            string tenant_id, string user_id, string user_name)
        {
            // A delete issued as a GET with the acting user passed in the query. user_name is
            // escaped, so names containing reserved URL characters reach the service intact.
            string methodpath = $@"simpleflow/businessinstancedelete/delete/{business_instance_id}?tenant_id={tenant_id}&user_id={user_id}&user_name={WebUtility.UrlEncode(user_name)}";
            // The request is a GET with no Authorization header; the acting identity travels only
            // in the query string. Only user_name is encoded. The instance id, tenant_id and
            // user_id are inserted as they are and must be URL-safe.
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpReq);
            }
            catch (Exception ex)
            {
                // The user is left out of the log; the instance id and tenant are enough to find
                // the failed delete.
                _logger.LogError(ex, $"删除流程实例接口出错:{business_instance_id},{tenant_id}");

                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 更新指定环节的、未办结的环节信息
        /// </summary>
        /// <param name="config_phase_id"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<string>> UpdateBusinessPhase(string config_phase_id, string tenant_id)
        {
            // This GET changes data on the service side through the noauth route. The phase id is
            // a path segment and the tenant goes in the query.
            string methodpath = $@"simpleflow/processesnoauth/updatebusinessphase/{config_phase_id}?tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                // The reply is read as a string payload inside the bag.
                return await _dapr.InvokeMethodAsync<ResponseBag<string>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"更新指定环节的、未办结的环节信息接口出错:{config_phase_id},{tenant_id}");

                return new ResponseBag<string>();
            }
        }

        /// <summary>
        /// 获取跨租户id
        /// </summary>
        /// <param name="businessInstanceId"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<string>>> GetCrossTenantIds(string businessInstanceId, string tenant_id)
        {

            // Unlike the path-based routes, the instance id is passed here as a query value.
            // Example: instance b1 and tenant t1 give
            // "...getcrosstenantids?businessInstanceId=b1&tenant_id=t1".
            string methodpath = $@"simpleflow/processesnoauth/getcrosstenantids?businessInstanceId={businessInstanceId}&tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                // The reply is a list of tenant ids as strings.
                return await _dapr.InvokeMethodAsync<ResponseBag<List<string>>>(httpReq);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取跨租户id接口出错:{businessInstanceId},{tenant_id}");

                return new ResponseBag<List<string>>();
            }
        }

        #endregion

        #region 用户组织部门相关
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UserDetailViewModel>> GetUserInfo(string userId, string authorization)
        {
            // The user id is a path segment. No tenant is sent, so the header token is the only
            // context the service gets.
            string methodpath = $@"users/{userId}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UserDetailViewModel>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取用户信息接口出错:{userId}");

                return new ResponseBag<UserDetailViewModel>();
            }
        }

        /// <summary>
        /// 通过用户id获取用户信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="tenant_id"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UserDetailViewModel>> GetUserInfoById(string userId, string tenant_id,
            string authorization)
        {
            // Uses the same users/{id} route as GetUserInfo and adds tenant_id to the query.
            string methodpath = $@"users/{userId}?tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UserDetailViewModel>>(httpReq);
            }
            catch (Exception ex)
            {
                // Only the tenant id is logged; the user id is not part of the message.
                _logger.LogError(ex, $"通过用户id获取用户信息接口出错:{tenant_id}");

                return new ResponseBag<UserDetailViewModel>();
            }
        }

        /// <summary>
        /// 获取用户登录信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="tenantId"></param>
        /// <param name="treeId"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UserLoginInfoViewModel>> GetLoginInfo(string userId, string tenantId, string treeId = "")
        {
            // treeId defaults to "", which still sends the key with an empty value. For example,
            // u1 and t1 give "users/logininfo/u1?tenantId=t1&treeId=". This route spells the key
            // tenantId, while other routes here use tenant_id.
            string methodpath = $@"users/logininfo/{userId}?tenantId={tenantId}&treeId={treeId}";
            // No header is set; the user and tenant in the URL are all the request carries.
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UserLoginInfoViewModel>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取用户登录信息接口出错:{userId},{tenantId}");

                return new ResponseBag<UserLoginInfoViewModel>();
            }
        }

        /// <summary>
        /// 通过手机号码获取用户信息
        /// </summary>
        /// <param name="mobile"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UserViewModel>> GetUserInfoByMobile(string mobile, string tenant_id)
        {
            // The mobile number is a path segment. The tenant goes in the query and no header is
            // sent.
            string methodpath = $@"users/mobile/{mobile}?tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UserViewModel>>(httpReq);
            }
            catch (Exception ex)
            {
                // Only the tenant id is logged; the mobile number is not part of the message.
                _logger.LogError(ex, $"通过手机号码获取用户信息接口出错:{tenant_id}");

                return new ResponseBag<UserViewModel>();
            }
        }

        /// <summary>
        /// 获取用户签名照
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<Dictionary<string, string>>> GetSignPicture(string userIds, string authorization)
        {
            // userIds is sent as one query value, as given. Any separator between the ids is
            // passed through untouched and must be one the service expects.
            string methodpath = $@"users/sign_picture?userIds={userIds}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // The reply is a dictionary with string keys and string values.
                return await _dapr.InvokeMethodAsync<ResponseBag<Dictionary<string, string>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取用户签名照接口出错:{userIds}");

                return new ResponseBag<Dictionary<string, string>>();
            }
        }

        /// <summary>
        /// 通过角色编码获取指定角色下人员信息
        /// </summary>
        /// <param name="rolecodes"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<Role_UserOutPut>>> GetRoleUsersByCode(string rolecodes,
            string authorization)
        {
            // rolecodes is a single path segment, so separators inside it must not include '/'.
            string methodpath = $@"roleusers/rolecode/{rolecodes}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<Role_UserOutPut>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"通过角色编码获取指定角色下人员信息接口出错:{rolecodes}");

                return new ResponseBag<List<Role_UserOutPut>>();
            }
        }

        /// <summary>
        /// 通过角色编码获取指定角色下人员信息(非认证)
        /// </summary>
        /// <param name="rolecodes"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<Role_UserOutPut>>> GetRoleUsersByCodeNonToken(string rolecodes,
            string tenant_id)
        {
            // Same route as GetRoleUsersByCode, but the tenant is passed in the query in place of
            // a token header.
            string methodpath = $@"roleusers/rolecode/{rolecodes}?tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<Role_UserOutPut>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"通过角色编码获取指定角色下人员信息接口出错:{rolecodes},{tenant_id}");

                return new ResponseBag<List<Role_UserOutPut>>();
            }
        }

        /// <summary>
        /// 根据部门id获取部门下所有用户
        /// </summary>
        /// <param name="deptid"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<Page<UserDeptRoleViewModel>>> GetDeptUsersByid(string deptid,
            string authorization)
        {
            // The result is a Page wrapper, yet no page or size values are sent. Paging of the
            // result is left to the service's defaults.
            string methodpath = $@"deptusers/all/{deptid}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<Page<UserDeptRoleViewModel>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"根据部门id获取部门下所有用户接口出错:{deptid}");

                return new ResponseBag<Page<UserDeptRoleViewModel>>();
            }
        }

        /// <summary>
        /// 获取指定角色和部门下的用户
        /// </summary>
        /// <param name="dept_id"></param>
        /// <param name="rolecodes"></param>
        /// <param name="tenant_id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<FormUserViewModel>>> GetUsersByDeptRole(string dept_id, string rolecodes, string tenant_id)
        {
            // The query key here is roleCodes in camel case, next to dept_id and tenant_id. All
            // three values are inserted unescaped.
            string methodpath = $@"deptusers/deptandrole/users?dept_id={dept_id}&roleCodes={rolecodes}&tenant_id={tenant_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<FormUserViewModel>>>(httpReq);

            }
            catch (Exception ex)
            {
                // Two interpolated strings are joined, so the log shows dept, role codes and
                // tenant separated by commas.
                _logger.LogError(ex, $"获取指定角色和部门下的用户接口出错:" + $@"{dept_id},{rolecodes},{tenant_id}");

                return new ResponseBag<List<FormUserViewModel>>();
            }
        }


        /// <summary>
        /// 获取指定部门下人员信息
        /// </summary>
        /// <param name="deptids"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<UserAndDeptInfoViewModel>>> GetUserDeptInfo(string deptids,
            string authorization)
        {
            // deptids is one path segment holding everything the caller passed.
            string methodpath = $@"deptusers/userdeptinfo/{deptids}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<UserAndDeptInfoViewModel>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取指定部门下人员信息接口出错:{deptids}");

                return new ResponseBag<List<UserAndDeptInfoViewModel>>();
            }
        }

        /// <summary>
        /// 获取租户下的所有联系人
        /// </summary>
        /// <param name="authorization"></param>
        /// <param name="deptId"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<GetContactsOutput>>> GetContactsList(string authorization,
            string deptId = "", string search = "")
        {
            // Only search is URL-encoded, so free text such as "a&b" becomes "a%26b" and stays one
            // value. deptId is inserted as it is. With both defaults left empty, the query becomes
            // "deptId=&search=".
            string methodpath = $@"deptusers/contacts/list?deptId={deptId}&search={WebUtility.UrlEncode(search)}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            // The contacts are scoped by the header token; no tenant value appears in the URL.
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<GetContactsOutput>>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取租户下的所有联系人接口出错:{deptId}");

                return new ResponseBag<List<GetContactsOutput>>();
            }
        }

        /// <summary>
        /// 获取用户组织信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<UserOrgInfo>> GetUserOrgInfo(string id)
        {
            // Uses the same route as GetAllParent, but deserializes the reply as UserOrgInfo
            // instead of OrgTreeViewModel.
            string methodpath = $@"orgtree/parent/all2/{id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<UserOrgInfo>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取用户组织信息接口出错:{id}");

                return new ResponseBag<UserOrgInfo>();
            }
        }

        /// <summary>
        /// 通过treeid获取当前节点所有父节点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResponseBag<OrgTreeViewModel>> GetAllParent(string id)
        {
            // The reply of orgtree/parent/all2 is read here as OrgTreeViewModel. Which fields get
            // filled depends on how that JSON matches this type.
            string methodpath = $@"orgtree/parent/all2/{id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<OrgTreeViewModel>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"通过treeid获取当前节点所有父节点接口出错:{id}");

                return new ResponseBag<OrgTreeViewModel>();
            }
        }

        /// <summary>
        /// 获取部门信息
        /// </summary>
        /// <param name="dept_id"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<Sys_Dept>> GetDept(string dept_id, string authorization)
        {
            // The department id is a path segment, and the reply is deserialized directly into
            // Sys_Dept.
            string methodpath = $@"depts/{dept_id}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<Sys_Dept>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取部门信息接口出错:{dept_id}");

                return new ResponseBag<Sys_Dept>();
            }
        }

        /// <summary>
        /// 获取所有子节点(包括部门)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="get_type"></param>
        /// <returns></returns>
        public async Task<ResponseBag<object>> GetOrgChild(string id, int get_type)
        {
            // get_type is written into the path as a decimal number, and its meaning is set by the
            // service. The payload is typed as object, so its shape is left to the caller.
            string methodpath = $@"orgtree/child/org/{id}/{get_type}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<object>>(httpReq);
            }
            catch (Exception ex)
            {
                // This message matches neither the method nor GetUserOrgInfo's text; only the id
                // in it points to this call.
                _logger.LogError(ex, $"获取用户组织信息出错:{id}");

                return new ResponseBag<object>();
            }
        }

        /// <summary>
        /// 通过类型获取指定组织下所有指定类型的组织
        /// </summary>
        /// <param name="authorization"></param>
        /// <param name="org_id"></param>
        /// <param name="org_type"></param>
        /// <returns></returns>
        public async Task<ResponseBag<object>> GetOrgType(string authorization, string org_id, int org_type)
        {
            // The query fixes page=1 and row=1000. There is no paging parameter, so callers cannot
            // ask for later pages through this method.
            string methodpath = $@"orgtree/orgtype/{org_id}/{org_type}?page=1&row=1000";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // The reply data is typed as object, as in GetOrgChild.
                return await _dapr.InvokeMethodAsync<ResponseBag<object>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"通过类型获取指定组织下所有指定类型的组织出错:{org_id}");

                return new ResponseBag<object>();
            }
        }
        #endregion

        #region 自动编码

        /// <summary>
        /// 获取自动编号
        /// </summary>
        /// <param name="code"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<GenerateAutoCodeOutPut>> GenerateAutoCode(string code,
            string authorization)
        {
            // The rule code goes in the query unescaped, and the header token supplies the caller
            // context.
            string methodpath = $@"autocode/runtime?code={code}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            httpReq.Headers.Authorization = GetAuthenticationHeaderValue(authorization);
            try
            {
                // Each call asks the service for a generated number, so retrying it after a
                // failure asks for another one.
                return await _dapr.InvokeMethodAsync<ResponseBag<GenerateAutoCodeOutPut>>(httpReq);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"获取自动编号接口出错:{code}");

                return new ResponseBag<GenerateAutoCodeOutPut>();
            }
        }

        /// <summary>
        /// 获取自动编号（非认证）
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public async Task<ResponseBag<GenerateAutoCodeOutPut>> GenerateAutoCodeNoToken(string tenantId,
            string code)
        {
            // The tenant is a path segment here, not a query value, and the code is still a query
            // value. No Authorization header is set.
            string methodpath = $@"autocode/runtime-no-token/{tenantId}?code={code}";
            var httpReq = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.Basicplatform_AppId, methodpath);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<GenerateAutoCodeOutPut>>(httpReq);
            }
            catch (Exception ex)
            {
                // Uses the same log text as GenerateAutoCode; the logged code is the only detail
                // recorded.
                _logger.LogError(ex, $"获取自动编号接口出错:{code}");

                return new ResponseBag<GenerateAutoCodeOutPut>();
            }
        }


        #endregion
    }

}
