/*
 * Runs the IDevelpomentServiceApi calls for departments, roles and users against the
 * development-web app id. None of these calls takes a token. Each passes the tenant id, which is
 * expected as the __tenant query parameter, and each gives null for authorization. Every call
 * sends a body, including the DELETE ones.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.Development;
using BelteLin.RPC.Model.Development.Role;
using BelteLin.RPC.Model.Development.User;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class DevelpomentServiceApiTests : SidecarTestBase
    {
        /// <summary>
        /// App id placed between /v1.0/invoke/ and /method/ in each key.
        /// </summary>
        private const string App = "development-web";

        public DevelpomentServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Resolved through the base class on every access.
        /// </summary>
        private IDevelpomentServiceApi Api => Resolve<IDevelpomentServiceApi>();

        [Fact]
        public async Task Departments()
        {
            var depts = new List<SaveDeptByTenantOrgInput> { new SaveDeptByTenantOrgInput() };
            // The list of department inputs is itself the body, and tenant t1 shows only in
            // ?__tenant=t1, not in the path.
            await Expect($"POST {App}/sys_dept_manage/save_depts_by_tenantorg?__tenant=t1", true, () => Api.SaveDeptsByTenantAsync(depts, "t1"), depts, null);
            // Saving one department answers with a plain string id, and the delete below answers
            // with the same d1.
            await Expect($"POST {App}/sys_dept_manage/savebytenantorg?__tenant=t1", "d1", () => Api.SaveDeptByTenantAsync(new SaveDeptByTenantOrgInput(), "t1"), new SaveDeptByTenantOrgInput(), null);
            await Expect($"DELETE {App}/sys_dept_manage/deletebytenantorg?__tenant=t1", "d1", () => Api.DeleteDeptByTenantAsync(new DeleteDeptByTenantOrgInput(), "t1"), new DeleteDeptByTenantOrgInput(), null);
            await Expect($"POST {App}/sys_dept_manage/add_dept_user?__tenant=t1", true, () => Api.AddDeptUserByTenantAsync(new AddDeptUserByTenantInput(), "t1"), new AddDeptUserByTenantInput(), null);
            await Expect($"DELETE {App}/sys_dept_manage/del_dept_user?__tenant=t1", true, () => Api.DeleteDeptUserByTenantAsync(new DeleteDeptUserByTenantInput(), "t1"), new DeleteDeptUserByTenantInput(), null);
        }

        [Fact]
        public async Task Roles()
        {
            var roleIds = new List<string> { "r1", "r2" };
            await Expect($"POST {App}/sys_role_manage/add_or_update?__tenant=t1", new AddRoleDto(), () => Api.AddOrUpdateRoleAsync(new AddRoleDto(), "t1"), new AddRoleDto(), null);
            // DeleteRoleAsync sends the bare list of role ids as the DELETE body.
            await Expect($"DELETE {App}/sys_role_manage/delete?__tenant=t1", true, () => Api.DeleteRoleAsync(roleIds, "t1"), roleIds, null);
            await Expect($"POST {App}/sys_role_manage/add_role_user?__tenant=t1", true, () => Api.RoleRelationUserAsync(new RoleRelUserDto(), "t1"), new RoleRelUserDto(), null);
            await Expect($"DELETE {App}/sys_role_manage/del_user_by_roleid?__tenant=t1", true, () => Api.RoleRemoveRelationUserAsync(new RoleRelUserDto(), "t1"), new RoleRelUserDto(), null);
        }

        [Fact]
        public async Task Users()
        {
            var userIds = new List<string> { "u1" };
            await Expect($"POST {App}/sys_user_manage/add_user_role?__tenant=t1", true, () => Api.UserRelationRoleAsync(new UserRelRoleDto(), "t1"), new UserRelRoleDto(), null);
            await Expect($"DELETE {App}/sys_user_manage/del_role_by_userid?__tenant=t1", true, () => Api.UserRemoveRelationRoleAsync(new UserRelRoleDto(), "t1"), new UserRelRoleDto(), null);
            await Expect($"POST {App}/sys_user_manage/add_or_update?__tenant=t1", new AddUserDto(), () => Api.AddUserAsync(new AddUserDto(), "t1"), new AddUserDto(), null);
            // The only PUT in this class.
            await Expect($"PUT {App}/sys_user_manage/update?__tenant=t1", new UpdateUserDto(), () => Api.UpdateUserAsync(new UpdateUserDto(), "t1"), new UpdateUserDto(), null);
            // Deleting tenant users likewise sends the id list as a DELETE body.
            await Expect($"DELETE {App}/sys_user_manage/delete?__tenant=t1", true, () => Api.DeleteTenantUserAsync(userIds, "t1"), userIds, null);
        }
    }
}
