/*
 * Verifies what AddDaprRPC registers and how it reads its settings. It must add all eight client
 * interfaces and make RpcDaprTenantStore the only ITenantStore, created anew on each resolve. It
 * binds RPCDaprOption from the RPC:Dapr configuration section, where a set app id redirects that
 * client's calls and unset ids keep their defaults. The JTBuilder overload is checked to read the
 * same section, with Services() and Configuration() coming from the base class.
 */
using BelteLin.Core.MultiTenancy;
using BelteLin.DependencyInjection;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Dapr;
using BelteLin.RPC.Dapr.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class RegistrationTests : SidecarTestBase
    {
        public RegistrationTests(SidecarFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void AddDaprRPC_RegistersEveryClientAndTheTenantStore()
        {
            IServiceCollection services = Services();
            services.AddDaprRPC(Configuration());
            using var provider = services.BuildServiceProvider();

            Assert.NotNull(provider.GetService<IBasicPlatFormServiceApi>());
            Assert.NotNull(provider.GetService<IDevOpsAdminServiceApi>());
            Assert.NotNull(provider.GetService<IDevelpomentServiceApi>());
            Assert.NotNull(provider.GetService<IFileServiceApi>());
            Assert.NotNull(provider.GetService<IMessageServiceApi>());
            Assert.NotNull(provider.GetService<IRegisterInfoServiceApi>());
            Assert.NotNull(provider.GetService<ITenantServiceApi>());
            Assert.NotNull(provider.GetService<ITenantDbConnServiceApi>());
            Assert.IsType<RpcDaprTenantStore>(provider.GetService<ITenantStore>());
        }

        [Fact]
        public void ATenantStoreRegisteredBefore_IsReplacedByATransientRpcDaprTenantStore()
        {
            IServiceCollection services = Services();
            // The earlier store's factory throws when resolved, so resolving it instead of the new
            // store fails the test.
            services.AddSingleton<ITenantStore>(_ => throw new InvalidOperationException("the earlier store was resolved"));
            services.AddDaprRPC(Configuration());
            using var provider = services.BuildServiceProvider();

            // Exactly one ITenantStore descriptor remains, so the earlier one is removed, not just
            // shadowed.
            Assert.Single(services, d => d.ServiceType == typeof(ITenantStore));
            var first = Assert.IsType<RpcDaprTenantStore>(provider.GetService<ITenantStore>());
            // Two resolutions from one provider give different instances, which holds for a
            // transient but not for a singleton.
            Assert.NotSame(first, provider.GetService<ITenantStore>());
        }

        [Fact]
        public async Task AnAppIdSetUnderRPCDapr_SendsTheCallsToThatApp_TheCallbackGetsTheBuilderAndTheBoundOption()
        {
            IServiceCollection services = Services();
            // The colon path puts Tenant_AppId under the RPC:Dapr section that the option binds
            // from.
            var configuration = Configuration(("RPC:Dapr:Tenant_AppId", "tenant-x"));
            IRPCBuilder seenBuilder = null;
            RPCDaprOption seenOption = null;

            IRPCBuilder builder = services.AddDaprRPC(configuration, (b, option) => (seenBuilder, seenOption) = (b, option));

            Assert.Same(builder, seenBuilder);
            Assert.Same(services, builder.Services);
            Assert.Same(configuration, builder.Configuration);
            // Only the id that was set changes; Admin_AppId keeps admin-webapi.
            Assert.Equal(("tenant-x", "admin-webapi"), (seenOption.Tenant_AppId, seenOption.Admin_AppId));
            using var provider = services.BuildServiceProvider();
            await provider.GetRequiredService<ITenantServiceApi>().GetTenantCode("9f1c");
            await provider.GetRequiredService<IDevOpsAdminServiceApi>().GetProcessTenants(Token);
            // App ids come back in call order: the tenant call went to tenant-x, the admin call to
            // the default.
            Assert.Equal(new[] { "tenant-x", "admin-webapi" }, Sidecar.Requests.Select(r => r.AppId));

            // A fresh collection with no settings shows the Tenant_AppId default, tenant.
            Services().AddDaprRPC(Configuration(), (b, option) => seenOption = option);
            Assert.Equal("tenant", seenOption.Tenant_AppId);
        }

        [Fact]
        public async Task TheJTBuilderOverload_ReadsTheSameSection()
        {
            IServiceCollection services = Services();
            RPCDaprOption seenOption = null;

            // This overload takes no configuration argument; it reads RPC:Dapr from the
            // configuration the JTBuilder was built with.
            new JTBuilder(services, Configuration(("RPC:Dapr:File_AppId", "files-x"))).AddDaprRPC((b, option) => seenOption = option);

            Assert.Equal("files-x", seenOption.File_AppId);
            using var provider = services.BuildServiceProvider();
            await provider.GetRequiredService<IFileServiceApi>().GetFileInfoAsync("f1", Token);
            // One call leaves exactly one recorded request, addressed to files-x.
            Assert.Equal("files-x", Assert.Single(Sidecar.Requests).AppId);
        }
    }
}
