using System.Threading.Tasks;
using BelteLin.RPC.Model;
using BelteLin.RPC.Model.Tenant;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of TenantServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface ITenantServiceApi
    {
        /// <summary>
        /// 通过租户id获取租户编码
        /// </summary>
        Task<ResponseBag<string>> GetTenantCode(string tenantid);

        /// <summary>
        /// 根据租户id获取接受调度指令模板接口
        /// </summary>
        Task<ResponseBag<TenantInvoiceTemplateDto>> GetTenantInvoiceTemplateInfoById(string tenantid);

        /// <summary>
        /// 获取租户列表接口
        /// </summary>
        Task<ResponseBag<PageModel<TenantInfo>>> GetDictionary(string category_code = "");

        /// <summary>
        /// 获取租户信息接口
        /// </summary>
        Task<ResponseBag<TenantInfo>> GetTenantInfo(string id);

        /// <summary>
        /// 获取租户信息接口
        /// </summary>
        Task<ResponseBag<TenantInfo>> GetTenantInfoByCode(string code);

        /// <summary>
        /// 获取租户属性接口
        /// </summary>
        Task<ResponseBag<TenantAttributeDto>> GetTenantAttribute(string tenant_id);
    }
}
