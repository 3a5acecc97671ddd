/*
 * Looks up a tenant's configuration by code or by id, each in a blocking and an awaitable form.
 */
using System.Threading.Tasks;

namespace BelteLin.Core.MultiTenancy
{
    /// <summary>
    /// 租户存储
    /// </summary>
    public interface ITenantStore
    {
        TenantConfiguration FindByCode(string code);

        Task<TenantConfiguration> FindByCodeAsync(string code);

        TenantConfiguration FindById(string id);

        Task<TenantConfiguration> FindByIdAsync(string id);
    }
}
