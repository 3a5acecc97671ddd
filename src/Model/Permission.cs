namespace BelteLin.RPC.Model.Permission
{
    /// <summary>
    /// Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class UserDetailViewModel
    {
    }

    public class UserLoginInfoViewModel
    {
    }

    public class UserViewModel
    {
    }

    public class Role_UserOutPut
    {
    }

    public class UserDeptRoleViewModel
    {
    }

    public class FormUserViewModel
    {
    }

    public class UserAndDeptInfoViewModel
    {
    }

    public class GetContactsOutput
    {
    }

    public class UserOrgInfo
    {
    }

    public class OrgTreeViewModel
    {
    }
}
