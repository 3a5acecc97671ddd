using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.Development.Role;
using BelteLin.RPC.Model.Development.User;
using BelteLin.RPC.Model.Development;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of DevelpomentServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IDevelpomentServiceApi
    {
        /// <summary>
        /// 根据租户批量保存部门信息
        /// </summary>
        Task<ResponseBag<bool>> SaveDeptsByTenantAsync(List<SaveDeptByTenantOrgInput> list, string tenantId);

        /// <summary>
        /// 根据组织保存部门
        /// </summary>
        Task<ResponseBag<string>> SaveDeptByTenantAsync(SaveDeptByTenantOrgInput input, string tenantId);

        /// <summary>
        /// 根据组织删除部门
        /// </summary>
        Task<ResponseBag<string>> DeleteDeptByTenantAsync(DeleteDeptByTenantOrgInput input, string tenantId);

        /// <summary>
        /// 添加部门用户
        /// </summary>
        Task<ResponseBag<bool>> AddDeptUserByTenantAsync(AddDeptUserByTenantInput input, string tenantId);

        /// <summary>
        /// 删除部门用户
        /// </summary>
        Task<ResponseBag<bool>> DeleteDeptUserByTenantAsync(DeleteDeptUserByTenantInput input, string tenantId);

        /// <summary>
        /// 添加或修改角色
        /// </summary>
        Task<ResponseBag<AddRoleDto>> AddOrUpdateRoleAsync(AddRoleDto input, string tenantId);

        /// <summary>
        /// 删除角色
        /// </summary>
        Task<ResponseBag<bool>> DeleteRoleAsync(List<string> roleIds, string tenantId);

        /// <summary>
        /// 添加角色关联用户
        /// </summary>
        Task<ResponseBag<bool>> RoleRelationUserAsync(RoleRelUserDto input, string tenantId);

        /// <summary>
        /// 移除角色关联用户
        /// </summary>
        Task<ResponseBag<bool>> RoleRemoveRelationUserAsync(RoleRelUserDto input, string tenantId);

        /// <summary>
        /// 用户关联角色
        /// </summary>
        Task<ResponseBag<bool>> UserRelationRoleAsync(UserRelRoleDto input, string tenantId);

        /// <summary>
        /// 移除用户关联角色
        /// </summary>
        Task<ResponseBag<bool>> UserRemoveRelationRoleAsync(UserRelRoleDto input, string tenantId);

        /// <summary>
        /// 添加用户
        /// </summary>
        Task<ResponseBag<AddUserDto>> AddUserAsync(AddUserDto input, string tenantId);

        /// <summary>
        /// 修改用户
        /// </summary>
        Task<ResponseBag<UpdateUserDto>> UpdateUserAsync(UpdateUserDto input, string tenantId);

        /// <summary>
        /// 删除用户
        /// </summary>
        Task<ResponseBag<bool>> DeleteTenantUserAsync(List<string> userIds, string tenantId);
    }
}
