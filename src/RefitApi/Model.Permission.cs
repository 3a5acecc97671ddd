namespace BelteLin.RefitApi.Model.Permission
{
    /// <summary>
    /// 部门. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class Sys_Dept
    {
    }
}
