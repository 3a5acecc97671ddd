namespace BelteLin.RPC.Model.Tenant
{
    /// <summary>
    /// 租户信息
    /// </summary>
    public class TenantInfo
    {
        public string tenant_id { get; set; }

        public string tenant_code { get; set; }

        public string tenant_name { get; set; }

        public string tenant_shortname { get; set; }

        public string tenant_status { get; set; }

        public string tenant_authorization_version { get; set; }
    }

    /// <summary>
    /// 租户的数据连接
    /// </summary>
    public class TenantDbconnInfo
    {
        public string DatabaseKey { get; set; }

        public string DatabaseConnStr { get; set; }
    }

    /// <summary>
    /// 接受调度指令模板. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class TenantInvoiceTemplateDto
    {
    }

    /// <summary>
    /// 租户属性. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class TenantAttributeDto
    {
    }
}
