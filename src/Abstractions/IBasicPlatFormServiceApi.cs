using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.BasicPlatForm.SimpleFlow;
using BelteLin.RPC.Model.Permission;
using BelteLin.RefitApi.Model.Permission;
using BelteLin.RPC.Model.BasicPlatForm.AutoCode;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of BasicPlatFormServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IBasicPlatFormServiceApi
    {
        /// <summary>
        /// 获取流程模板信息
        /// </summary>
        Task<ResponseBag<InitBusinessInfoModel>> GetConfigBusinessInfo(string configBusinessCode, string authorization);

        /// <summary>
        /// 启动流程实例
        /// </summary>
        Task<ResponseBag<StartBusinessInstanceOutput>> StartBusinessInstance(StartBusinessInstanceInput model, string authorization);

        /// <summary>
        /// 记录保存过的表单数据
        /// </summary>
        Task<ResponseBag<bool>> SaveBusinessSavedForm(RuntimeBusinessSavedFormModel model, string authorization);

        /// <summary>
        /// 记录保存过的表单数据
        /// </summary>
        Task<ResponseBag<bool>> SaveBusinessSavedFormNoToken(RuntimeBusinessSavedFormNoTokenModel model);

        /// <summary>
        /// 获取流程表单数据
        /// </summary>
        Task<ResponseBag<List<WF_Config_BusinessFormModel>>> GetBusinessFormList(string businesscode, string tenant_id);

        /// <summary>
        /// 查询指定流程实例的所有附件
        /// </summary>
        Task<ResponseBag<List<RuntimeFileGroupInstanceModel>>> GetFileGroupInfo(string businessInstanceId, string authorization);

        /// <summary>
        /// 流程批量添加文件
        /// </summary>
        Task<ResponseBag<List<RuntimeFileGroupInstanceModel>>> AddFileGourpInstanceList(List<CreateFileGroupInstanceModel> filesInfoModel, string authorization);

        /// <summary>
        /// 获取当前处理环节的环节类型
        /// </summary>
        Task<ResponseBag<int>> GetCurrentProcessPhaseType(string businessInstanceId, string authorization);

        /// <summary>
        /// 设置合同流程环节里人员按部门过滤
        /// </summary>
        Task<ResponseBag<string>> SetDeptFilter(SetDeptFilterModel filterModel);

        /// <summary>
        /// 设置过滤跨级环节
        /// </summary>
        Task<ResponseBag<string>> ProcessesExcludephase(RuntimeExcludePhaseModel excludephaseDto, string authorization);

        /// <summary>
        /// 设置过滤跨级环节无认证
        /// </summary>
        Task<ResponseBag<string>> ProcessesNoAuthExcludephase(RuntimeExcludePhaseModel model);

        /// <summary>
        /// 删除流程实例
        /// </summary>
        Task<ResponseBag<string>> BusinessInstanceDelete(string business_instance_id, string tenant_id, string user_id, string user_name);

        /// <summary>
        /// 更新指定环节的、未办结的环节信息
        /// </summary>
        Task<ResponseBag<string>> UpdateBusinessPhase(string config_phase_id, string tenant_id);

        /// <summary>
        /// 获取跨租户id
        /// </summary>
        Task<ResponseBag<List<string>>> GetCrossTenantIds(string businessInstanceId, string tenant_id);

        /// <summary>
        /// 获取用户信息
        /// </summary>
        Task<ResponseBag<UserDetailViewModel>> GetUserInfo(string userId, string authorization);

        /// <summary>
        /// 通过用户id获取用户信息
        /// </summary>
        Task<ResponseBag<UserDetailViewModel>> GetUserInfoById(string userId, string tenant_id, string authorization);

        /// <summary>
        /// 获取用户登录信息
        /// </summary>
        Task<ResponseBag<UserLoginInfoViewModel>> GetLoginInfo(string userId, string tenantId, string treeId = "");

        /// <summary>
        /// 通过手机号码获取用户信息
        /// </summary>
        Task<ResponseBag<UserViewModel>> GetUserInfoByMobile(string mobile, string tenant_id);

        /// <summary>
        /// 获取用户签名照
        /// </summary>
        Task<ResponseBag<Dictionary<string, string>>> GetSignPicture(string userIds, string authorization);

        /// <summary>
        /// 通过角色编码获取指定角色下人员信息
        /// </summary>
        Task<ResponseBag<List<Role_UserOutPut>>> GetRoleUsersByCode(string rolecodes, string authorization);

        /// <summary>
        /// 通过角色编码获取指定角色下人员信息(非认证)
        /// </summary>
        Task<ResponseBag<List<Role_UserOutPut>>> GetRoleUsersByCodeNonToken(string rolecodes, string tenant_id);

        /// <summary>
        /// 根据部门id获取部门下所有用户
        /// </summary>
        Task<ResponseBag<Page<UserDeptRoleViewModel>>> GetDeptUsersByid(string deptid, string authorization);

        /// <summary>
        /// 获取指定角色和部门下的用户
        /// </summary>
        Task<ResponseBag<List<FormUserViewModel>>> GetUsersByDeptRole(string dept_id, string rolecodes, string tenant_id);

        /// <summary>
        /// 获取指定部门下人员信息
        /// </summary>
        Task<ResponseBag<List<UserAndDeptInfoViewModel>>> GetUserDeptInfo(string deptids, string authorization);

        /// <summary>
        /// 获取租户下的所有联系人
        /// </summary>
        Task<ResponseBag<List<GetContactsOutput>>> GetContactsList(string authorization, string deptId = "", string search = "");

        /// <summary>
        /// 获取用户组织信息
        /// </summary>
        Task<ResponseBag<UserOrgInfo>> GetUserOrgInfo(string id);

        /// <summary>
        /// 通过treeid获取当前节点所有父节点
        /// </summary>
        Task<ResponseBag<OrgTreeViewModel>> GetAllParent(string id);

        /// <summary>
        /// 获取部门信息
        /// </summary>
        Task<ResponseBag<Sys_Dept>> GetDept(string dept_id, string authorization);

        /// <summary>
        /// 获取所有子节点(包括部门)
        /// </summary>
        Task<ResponseBag<object>> GetOrgChild(string id, int get_type);

        /// <summary>
        /// 通过类型获取指定组织下所有指定类型的组织
        /// </summary>
        Task<ResponseBag<object>> GetOrgType(string authorization, string org_id, int org_type);

        /// <summary>
        /// 获取自动编号
        /// </summary>
        Task<ResponseBag<GenerateAutoCodeOutPut>> GenerateAutoCode(string code, string authorization);

        /// <summary>
        /// 获取自动编号（非认证）
        /// </summary>
        Task<ResponseBag<GenerateAutoCodeOutPut>> GenerateAutoCodeNoToken(string tenantId, string code);
    }
}
