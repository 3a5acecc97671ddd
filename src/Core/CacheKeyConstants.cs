/*
 * Builds tenant cache keys from a fixed colon-separated prefix plus the given code or id.
 */
namespace BelteLin.Core
{
    /// <summary>
    /// 缓存键
    /// </summary>
    public static class CacheKeyConstants
    {
        /// <summary>
        /// 按租户编码缓存的租户配置
        /// </summary>
        public static string GetTenantConfigurationByCode(string code)
        {
            // For code t1 this gives tenant:configuration:code:t1, so a code never collides with
            // an id of the same text.
            return "tenant:configuration:code:" + code;
        }

        /// <summary>
        /// 按租户Id缓存的租户配置
        /// </summary>
        public static string GetTenantConfiguration(string id)
        {
            return "tenant:configuration:id:" + id;
        }

        /// <summary>
        /// 租户的数据连接信息
        /// </summary>
        public static string GetTenantDB(string tenantId)
        {
            return "tenant:db:" + tenantId;
        }
    }
}
