using System.Collections.Generic;

namespace BelteLin.Core.MultiTenancy
{
    /// <summary>
    /// 租户配置. Its one constructor takes the names of its properties, so System.Text.Json reads
    /// a cached configuration back through it, and ConnectionStrings after it.
    /// </summary>
    public class TenantConfiguration
    {
        public TenantConfiguration(string id, string code, string name, string shortName, string status, string authorizationVersion)
        {
            Id = id;
            Code = code;
            Name = name;
            ShortName = shortName;
            Status = status;
            AuthorizationVersion = authorizationVersion;
        }

        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string Status { get; set; }

        public string AuthorizationVersion { get; set; }

        /// <summary>
        /// 数据库连接, DatabaseKey to connection string
        /// </summary>
        public Dictionary<string, string> ConnectionStrings { get; set; } = new Dictionary<string, string>();
    }
}
