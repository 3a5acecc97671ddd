/*
 * Exercises the tenant store's lookups by id and by code, each in its sync and async form, against
 * the sidecar and the in-memory cache. A miss asks for the tenant and then its database
 * connections, and caches the result under a key from CacheKeyConstants. A cache hit, or a repeat
 * lookup in the same HTTP request, makes no remote call. A failed tenant call yields null and
 * caches nothing.
 */
using BelteLin.Core;
using BelteLin.Core.MultiTenancy;
using BelteLin.RPC.Model.Tenant;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class TenantStoreTests : SidecarTestBase
    {
        private const string ConnectionsRoute = "GET tenant/tenantdbconnmanage/conn/9f1c";

        public TenantStoreTests(SidecarFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// FindByCode and FindById, each sync and async: (byId, async).
        /// </summary>
        public static TheoryData<bool, bool> Lookups => new TheoryData<bool, bool> { { false, true }, { false, false }, { true, false }, { true, true } };

        /// <summary>
        /// Both lookups use the tenant app; id 9f1c and code t1 name the same tenant in every test.
        /// </summary>
        private static string TenantRoute(bool byId) => byId ? "GET tenant/tenant/9f1c" : "GET tenant/tenant/bycode/t1";

        private static string CacheKey(bool byId) => byId ? CacheKeyConstants.GetTenantConfiguration("9f1c") : CacheKeyConstants.GetTenantConfigurationByCode("t1");

        private Task<TenantConfiguration> Find(bool byId, bool async)
        {
            var store = Resolve<ITenantStore>();
            if (async)
            {
                return byId ? store.FindByIdAsync("9f1c") : store.FindByCodeAsync("t1");
            }
            // The sync lookups block on the clients, so they run off the test's context, as
            // background work would.
            return Task.Run(() => byId ? store.FindById("9f1c") : store.FindByCode("t1"));
        }

        private void AnswerTenant(bool byId)
        {
            Answer(TenantRoute(byId), new TenantInfo { tenant_id = "9f1c", tenant_code = "t1", tenant_name = "Tenant One", tenant_shortname = "T1", tenant_status = "1", tenant_authorization_version = "3" });
            // The list repeats the key Default; the first test expects the first Default entry to
            // be kept and the later one ignored.
            Answer(ConnectionsRoute, new List<TenantDbconnInfo>
            {
                new TenantDbconnInfo { DatabaseKey = "Default", DatabaseConnStr = "Host=db;Database=t1" },
                new TenantDbconnInfo { DatabaseKey = "Report", DatabaseConnStr = "Host=db;Database=t1_report" },
                new TenantDbconnInfo { DatabaseKey = "Default", DatabaseConnStr = "Host=other;Database=t1" },
            });
        }

        [Theory]
        [MemberData(nameof(Lookups))]
        public async Task OnAMiss_AsksTheTenantThenItsConnections_CachesAndReturnsTheTenantWithItsConnectionStrings(bool byId, bool async)
        {
            AnswerTenant(byId);

            TenantConfiguration found = await Find(byId, async);

            // The connections request must follow the tenant request, and only these two are sent.
            Assert.Equal(new[] { TenantRoute(byId), ConnectionsRoute }, Sidecar.Requests.Select(r => r.Key));
            Assert.Equal(("9f1c", "t1", "Tenant One", "T1", "1", "3"), (found.Id, found.Code, found.Name, found.ShortName, found.Status, found.AuthorizationVersion));
            Assert.Equal(new Dictionary<string, string> { ["Default"] = "Host=db;Database=t1", ["Report"] = "Host=db;Database=t1_report" }, found.ConnectionStrings);
            // The cached value is the JSON of the returned configuration, stored under the key for
            // the kind of lookup made.
            Assert.Equal(JsonSerializer.Serialize(found), Assert.Single(Cache.Entries, e => e.Key == CacheKey(byId)).Value);
        }

        [Theory]
        [MemberData(nameof(Lookups))]
        public async Task InOneRequest_TheSecondLookupMakesNoRemoteCall(bool byId, bool async)
        {
            // Setting an HTTP context on the shared accessor makes both lookups part of one
            // request.
            Resolve<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
            AnswerTenant(byId);
            TenantConfiguration first = await Find(byId, async);
            // Emptying the cache means the second lookup can only be served from what the store
            // kept for this request.
            Cache.Entries.Clear();

            TenantConfiguration second = await Find(byId, async);

            Assert.Same(first, second);
            // The count still covers only the tenant and connections requests of the first lookup.
            Assert.Equal(2, Sidecar.Requests.Count);
        }

        [Theory]
        [MemberData(nameof(Lookups))]
        public async Task AConfigurationInTheCache_MakesNoRemoteCall(bool byId, bool async)
        {
            var cached = new TenantConfiguration("9f1c", "t1", "Tenant One", "T1", "1", "3");
            cached.ConnectionStrings["Default"] = "Host=db;Database=t1";
            Cache.Set(CacheKey(byId), JsonSerializer.Serialize(cached));

            TenantConfiguration found = await Find(byId, async);

            Assert.Empty(Sidecar.Requests);
            Assert.Equal(JsonSerializer.Serialize(cached), JsonSerializer.Serialize(found));
        }

        [Theory]
        [MemberData(nameof(Lookups))]
        public async Task AFailedTenantCall_ReturnsNullAndCachesNothing(bool byId, bool async)
        {
            // Nothing was answered, so the tenant call fails, and the connections route is never
            // requested.
            Assert.Null(await Find(byId, async));

            Assert.Equal(TenantRoute(byId), Assert.Single(Sidecar.Requests).Key);
            Assert.Empty(Cache.Entries);
        }
    }
}
