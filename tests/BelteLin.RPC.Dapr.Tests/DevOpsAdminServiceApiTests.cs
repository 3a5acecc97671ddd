/*
 * Drives the IDevOpsAdminServiceApi client against the admin-webapi app id through the shared
 * Expect helper. The tests are grouped by area: process tenants and business records, tenant
 * organisations, tenant roles, and users with tenant info. Every call here takes the test Token,
 * so none gives a null authorization. Each body is the same instance handed to the call.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.DevOpsAdmin;
using BelteLin.RPC.Model.DevOpsAdmin.TenantInfo;
using BelteLin.RPC.Model.DevOpsAdmin.TenantOrg;
using BelteLin.RPC.Model.DevOpsAdmin.TenantRole;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUser;
using BelteLin.RPC.Model.DevOpsAdmin.TenantUserInvite;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class DevOpsAdminServiceApiTests : SidecarTestBase
    {
        /// <summary>
        /// App id that forms the part between /v1.0/invoke/ and /method/ in each key below.
        /// </summary>
        private const string App = "admin-webapi";

        public DevOpsAdminServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Resolved anew through the base class on each access.
        /// </summary>
        private IDevOpsAdminServiceApi Api => Resolve<IDevOpsAdminServiceApi>();

        [Fact]
        public async Task ProcessTenantsAndBusinessRecords()
        {
            // A GET with no body answered by a dictionary, followed by a POST answered by a bool.
            await Expect($"GET {App}/processstandard/tenants", new Dictionary<string, string> { ["t1"] = "Tenant One" }, () => Api.GetProcessTenants(Token));
            await Expect($"POST {App}/businessrecord", true, () => Api.SaveBusinessRecord(new BusinessRecordModel(), Token), new BusinessRecordModel());
        }

        [Fact]
        public async Task TenantOrganisations()
        {
            var delete = new TenantOrgDeleteDto { OrgId = "o1" };
            // GeneratedOrgNumber and the next call, GeneratedTenantOrgId, are two client methods
            // on the same generatednumber route, each checked against its own answer string.
            await Expect($"GET {App}/tenant_org_manage/generatednumber", "0001", () => Api.GeneratedOrgNumber(Token));
            await Expect($"GET {App}/tenant_org_manage/generatednumber", "0002", () => Api.GeneratedTenantOrgId(Token));
            await Expect($"POST {App}/tenant_org_manage/create", new TenantOrgCreateDto(), () => Api.CreateTenantOrg(new TenantOrgCreateDto(), Token), new TenantOrgCreateDto());
            await Expect($"PUT {App}/tenant_org_manage/modify", new TenantOrgModifyDto(), () => Api.ModifyTenantOrg(new TenantOrgModifyDto(), Token), new TenantOrgModifyDto());
            // This DELETE carries a body: the delete dto with its org id is sent as request
            // content, since the key has no query.
            await Expect($"DELETE {App}/tenant_org_manage/delete", true, () => Api.DeleteTenantOrg(delete, Token), delete);
            await Expect($"POST {App}/tenant_orguser_manage/create", true, () => Api.AddTenantOrgUser(new TenantOrgUserDto(), Token), new TenantOrgUserDto());
            // Adding and removing an org user send the same dto type to the create and delete
            // routes.
            await Expect($"DELETE {App}/tenant_orguser_manage/delete", true, () => Api.DeleteTenantOrgUser(new TenantOrgUserDto(), Token), new TenantOrgUserDto());
        }

        [Fact]
        public async Task TenantRoles()
        {
            var relation = new TenantRoleRelationUserDto();
            var userRoles = new TenantUserRelationRoleDto();
            await Expect($"POST {App}/tenant_role_manage/create", new TenantRoleCreateDto(), () => Api.CreateTenantRole(new TenantRoleCreateDto(), Token), new TenantRoleCreateDto());
            await Expect($"PUT {App}/tenant_role_manage/modify", new TenantRoleModifyDto(), () => Api.ModifyTenantRole(new TenantRoleModifyDto(), Token), new TenantRoleModifyDto());
            await Expect($"DELETE {App}/tenant_role_manage/delete", true, () => Api.DeleteTenantRole(new TenantRoleDeleteDto(), Token), new TenantRoleDeleteDto());
            // One relation instance serves both linking and unlinking users to a role, and one
            // user-role instance does the same for roles; only verb and route differ.
            await Expect($"POST {App}/tenant_role_user/relation_user", true, () => Api.RoleRelationUser(relation, Token), relation);
            await Expect($"DELETE {App}/tenant_role_user/remove_user", true, () => Api.RoleRemoveRelationUser(relation, Token), relation);
            await Expect($"POST {App}/tenant_role_user/user_relation_role", true, () => Api.UserRelationRole(userRoles, Token), userRoles);
            await Expect($"DELETE {App}/tenant_role_user/user_remove_role", true, () => Api.UserRemoveRelationRole(userRoles, Token), userRoles);
        }

        [Fact]
        public async Task UsersAndTenant()
        {
            var invite = new TenantUserInviteCreateDto();
            await Expect($"POST {App}/tenant_user_invite_manage/createinvite", new TenantUserInviteCreateOutput(), () => Api.UserCreateInvite(invite, Token), invite);
            // Tenant id and login name become two path segments, in argument order.
            await Expect($"GET {App}/user_manage/tenantuser_by_loginname/t1/ann", new UserInfoOutput(), () => Api.GetTenantUserByLoginNameAsync("t1", "ann", Token));
            await Expect($"GET {App}/tenant_manage/info/t1", new TenantInfoOutput(), () => Api.GetTenantInfo("t1", Token));
        }
    }
}
