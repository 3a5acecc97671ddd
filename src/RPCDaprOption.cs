namespace BelteLin.RPC.Dapr
{
    /// <summary>
    /// Bound from the "RPC:Dapr" section by default; each AppId names the target service the
    /// sidecar routes calls to.
    /// </summary>
    public class RPCDaprOption
    {
        /// <summary>
        /// 消息API的AppId
        /// </summary>
        public string Message_AppId { get; set; } = "message";

        /// <summary>
        /// 管理API的AppId
        /// </summary>
        public string Admin_AppId { get; set; } = "admin-webapi";

        /// <summary>
        /// 基础平台API的AppId
        /// </summary>
        public string Basicplatform_AppId { get; set; } = "basicplatform-api";

        /// <summary>
        /// 租户API的AppId
        /// </summary>
        public string Tenant_AppId { get; set; } = "tenant";

        /// <summary>
        /// 网关API的AppId
        /// </summary>
        public string Apigateway_AppId { get; set; } = "apigateway";

        /// <summary>
        /// 配置API的AppId
        /// </summary>
        public string Config_AppId { get; set; } = "config";
        /// <summary>
        /// 认证API的AppId
        /// </summary>
        public string Identity_AppId { get; set; } = "identity";
        /// <summary>
        /// 文件API的AppId
        /// </summary>
        public string File_AppId { get; set; } = "fileservice-api";
        /// <summary>
        /// 开发服务的AppId
        /// </summary>
        public string Development_AppId { get; set; } = "development-web";

        /// <summary>
        /// 同步服务的AppId
        /// </summary>
        public string Datapush_AppId { get; set; } = "datapush";

        /// <summary>
        /// This has no default, unlike the AppIds, so it stays null unless configuration sets it.
        /// </summary>
        public string fileUrl { get; set; }
    }
}
