using BelteLin.Caching.Abstractions;
using BelteLin.Core.MultiTenancy;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Dapr;
using BelteLin.RPC.Dapr.Implementation;
using BelteLin.RPC.Dapr.Stubs;
using Dapr.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void AddDaprRPC_RegistersEveryClientAndTheTenantStore()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddHttpContextAccessor();
            services.AddSingleton(new DaprClientBuilder().Build());
            services.AddSingleton<IRedisCachingProvider, InMemoryRedisCachingProvider>();
            services.AddDaprRPC(new ConfigurationBuilder().AddInMemoryCollection().Build());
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
    }
}
