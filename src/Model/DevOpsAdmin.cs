namespace BelteLin.RPC.Model.DevOpsAdmin
{
    /// <summary>
    /// 业务流程过程数据. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class BusinessRecordModel
    {
    }
}

namespace BelteLin.RPC.Model.DevOpsAdmin.TenantOrg
{
    public class TenantOrgCreateDto
    {
    }

    public class TenantOrgModifyDto
    {
    }

    /// <summary>
    /// The body identifies the organisation to delete.
    /// </summary>
    public class TenantOrgDeleteDto
    {
        public string OrgId { get; set; }
    }

    public class TenantOrgUserDto
    {
    }
}

namespace BelteLin.RPC.Model.DevOpsAdmin.TenantRole
{
    public class TenantRoleCreateDto
    {
    }

    public class TenantRoleModifyDto
    {
    }

    public class TenantRoleDeleteDto
    {
    }

    public class TenantRoleRelationUserDto
    {
    }
}

namespace BelteLin.RPC.Model.DevOpsAdmin.TenantUser
{
    public class TenantUserRelationRoleDto
    {
    }

    public class UserInfoOutput
    {
    }
}

namespace BelteLin.RPC.Model.DevOpsAdmin.TenantUserInvite
{
    public class TenantUserInviteCreateDto
    {
    }

    public class TenantUserInviteCreateOutput
    {
    }
}

namespace BelteLin.RPC.Model.DevOpsAdmin.TenantInfo
{
    public class TenantInfoOutput
    {
    }
}
