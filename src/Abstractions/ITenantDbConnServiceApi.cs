using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.Tenant;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of TenantDbConnServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface ITenantDbConnServiceApi
    {
        /// <summary>
        /// 获取租户的数据连接信息
        /// </summary>
        Task<ResponseBag<List<TenantDbconnInfo>>> GetTenantDbconnCollection(string tenant_id);

        Task<ResponseBag<List<TenantDbconnInfo>>> GetTenantDbconnCollection(string tenant_id, string service_code);
    }
}
