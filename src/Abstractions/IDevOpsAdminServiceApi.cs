/*
 * Declares the client calls of the DevOps admin service for tenant organisations, roles, users,
 * invitations, business records and tenant info. Each call is awaitable and answers with a
 * ResponseBag, whose ErrorCode tells success and whose DataContext carries the result. Each call
 * takes the caller's authorization token as its last argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.DevOpsAdmin;
using BelteLin.RPC.Model.DevOpsAdmin.TenantInfo;
using BelteLin.RPC.Model.DevOpsAdmin.TenantOrg;
using BelteLin.RPC.Model.DevOpsAdmin.TenantRole;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUser;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUserInvite;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of DevOpsAdminServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IDevOpsAdminServiceApi
    {
        /// <summary>
        /// Answers a string-to-string dictionary, and the example prints its pairs.
        /// </summary>
        Task<ResponseBag<Dictionary<string, string>>> GetProcessTenants(string authorization);

        Task<ResponseBag<bool>> SaveBusinessRecord(BusinessRecordModel model, string authorization);

        /// <summary>
        /// 生成租户组织OrgId
        /// </summary>
        Task<ResponseBag<string>> GeneratedOrgNumber(string authorization);

        /// <summary>
        /// Create and modify answer with the same DTO type they send.
        /// </summary>
        Task<ResponseBag<TenantOrgCreateDto>> CreateTenantOrg(TenantOrgCreateDto model, string authorization);

        Task<ResponseBag<TenantOrgModifyDto>> ModifyTenantOrg(TenantOrgModifyDto model, string authorization);

        /// <summary>
        /// The DTO's OrgId carries the organisation to delete, and DataContext answers with a bool.
        /// </summary>
        Task<ResponseBag<bool>> DeleteTenantOrg(TenantOrgDeleteDto model, string authorization);

        /// <summary>
        /// Has the same shape as GeneratedOrgNumber, taking only the token and answering a string.
        /// </summary>
        Task<ResponseBag<string>> GeneratedTenantOrgId(string authorization);

        /// <summary>
        /// Adding and deleting an organisation user share TenantOrgUserDto.
        /// </summary>
        Task<ResponseBag<bool>> AddTenantOrgUser(TenantOrgUserDto model, string authorization);

        Task<ResponseBag<bool>> DeleteTenantOrgUser(TenantOrgUserDto model, string authorization);

        Task<ResponseBag<TenantRoleCreateDto>> CreateTenantRole(TenantRoleCreateDto model, string authorization);

        Task<ResponseBag<TenantRoleModifyDto>> ModifyTenantRole(TenantRoleModifyDto model, string authorization);

        Task<ResponseBag<bool>> DeleteTenantRole(TenantRoleDeleteDto model, string authorization);

        /// <summary>
        /// Relating and unrelating role users share one DTO type.
        /// </summary>
        Task<ResponseBag<bool>> RoleRelationUser(TenantRoleRelationUserDto input, string authorization);

        Task<ResponseBag<bool>> RoleRemoveRelationUser(TenantRoleRelationUserDto input, string authorization);

        Task<ResponseBag<bool>> UserRelationRole(TenantUserRelationRoleDto input, string authorization);

        Task<ResponseBag<bool>> UserRemoveRelationRole(TenantUserRelationRoleDto input, string authorization);

        Task<ResponseBag<TenantUserInviteCreateOutput>> UserCreateInvite(TenantUserInviteCreateDto input, string authorization);

        Task<ResponseBag<UserInfoOutput>> GetTenantUserByLoginNameAsync(string tenantId, string loginName, string authorization);

        /// <summary>
        /// Answers with TenantInfoOutput, a different type from the TenantInfo that
        /// ITenantServiceApi.GetTenantInfo answers.
        /// </summary>
        Task<ResponseBag<TenantInfoOutput>> GetTenantInfo(string TenantId, string authorization);
    }
}
