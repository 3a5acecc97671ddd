/*
 * Checks that each tenant and tenant database connection API call reaches the expected sidecar
 * route with no Authorization header and an empty body, and returns the data answered for it.
 * Every call goes through Expect, which answers the route first, so the calls don't depend on each
 * other's answers.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model;
using BelteLin.RPC.Model.Tenant;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class TenantServiceApiTests : SidecarTestBase
    {
        private const string App = "tenant";

        public TenantServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task TenantServiceAndDbConnections()
        {
            var api = Resolve<ITenantServiceApi>();
            var connections = Resolve<ITenantDbConnServiceApi>();
            var tenant = new TenantInfo { tenant_id = "9f1c", tenant_code = "t1", tenant_name = "Tenant One" };
            var conns = new List<TenantDbconnInfo> { new TenantDbconnInfo { DatabaseKey = "Default", DatabaseConnStr = "Host=db;Database=t1" } };
            // Routes are the HTTP verb, the app id and the path with any arguments;
            // GetDictionary("c1"), for example, asks for page 1 with page size 999, is_delete=0
            // and category_code=c1.
            await Expect($"GET {App}/tenant/code/9f1c", "t1", () => api.GetTenantCode("9f1c"), authorization: null);
            await Expect($"GET {App}/tenanttemplate/get_tenant_invoice_template_info?tenantid=9f1c", new TenantInvoiceTemplateDto(), () => api.GetTenantInvoiceTemplateInfoById("9f1c"), authorization: null);
            await Expect($"GET {App}/tenant/page?pageindex=1&pagesize=999&is_delete=0&category_code=c1", new PageModel<TenantInfo> { Rows = new List<TenantInfo> { tenant } }, () => api.GetDictionary("c1"), authorization: null);
            await Expect($"GET {App}/tenant/9f1c", tenant, () => api.GetTenantInfo("9f1c"), authorization: null);
            await Expect($"GET {App}/tenant/bycode/t1", tenant, () => api.GetTenantInfoByCode("t1"), authorization: null);
            await Expect($"GET {App}/tenant/get_tenant_attribute?tenant_id=9f1c", new TenantAttributeDto(), () => api.GetTenantAttribute("9f1c"), authorization: null);
            // The optional second argument is appended as one more path segment.
            await Expect($"GET {App}/tenantdbconnmanage/conn/9f1c", conns, () => connections.GetTenantDbconnCollection("9f1c"), authorization: null);
            await Expect($"GET {App}/tenantdbconnmanage/conn/9f1c/s2", conns, () => connections.GetTenantDbconnCollection("9f1c", "s2"), authorization: null);
        }
    }
}
