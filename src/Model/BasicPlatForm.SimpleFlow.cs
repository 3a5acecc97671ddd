namespace BelteLin.RPC.Model.BasicPlatForm.SimpleFlow
{
    /// <summary>
    /// 流程模板信息. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class InitBusinessInfoModel
    {
    }

    /// <summary>
    /// 启动流程实例
    /// </summary>
    public class StartBusinessInstanceInput
    {
        public string BusinessCode { get; set; }
    }

    public class StartBusinessInstanceOutput
    {
    }

    /// <summary>
    /// 保存过的表单数据
    /// </summary>
    public class RuntimeBusinessSavedFormModel
    {
        public string FormName { get; set; }
    }

    /// <summary>
    /// 保存过的表单数据; with no token, the tenant and user travel in the model
    /// </summary>
    public class RuntimeBusinessSavedFormNoTokenModel
    {
        public string FormName { get; set; }

        public string TenantId { get; set; }

        public string UserId { get; set; }
    }

    public class WF_Config_BusinessFormModel
    {
    }

    public class RuntimeFileGroupInstanceModel
    {
    }

    public class CreateFileGroupInstanceModel
    {
    }

    public class SetDeptFilterModel
    {
    }

    public class RuntimeExcludePhaseModel
    {
    }
}
