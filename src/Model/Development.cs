namespace BelteLin.RPC.Model.Development
{
    /// <summary>
    /// Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class SaveDeptByTenantOrgInput
    {
    }

    public class DeleteDeptByTenantOrgInput
    {
    }

    public class AddDeptUserByTenantInput
    {
    }

    public class DeleteDeptUserByTenantInput
    {
    }
}

namespace BelteLin.RPC.Model.Development.Role
{
    public class AddRoleDto
    {
    }

    public class RoleRelUserDto
    {
    }
}

namespace BelteLin.RPC.Model.Development.User
{
    public class UserRelRoleDto
    {
    }

    public class AddUserDto
    {
    }

    public class UpdateUserDto
    {
    }
}
