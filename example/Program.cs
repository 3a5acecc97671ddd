/*
 * Runs a console demo of the RPC library. It loads appsettings.json and builds a DI container with
 * logging, a DaprClient, an in-memory cache and the AddDaprRPC registrations. It then looks up
 * tenant t1 through ITenantStore and prints its connection strings. Last, it calls three service
 * clients with one bearer token and prints each result's error code and data. Every registration
 * must come before BuildServiceProvider, because each later lookup goes through that one provider.
 */
using BelteLin.Caching.Abstractions;
using BelteLin.Core.MultiTenancy;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Dapr.Stubs;
using Dapr.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Example
{
    /// <summary>
    /// An application's part: it registers the library, finds a tenant and makes three client
    /// calls through the sidecar at DAPR_HTTP_PORT (3500 when unset).
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            // AddJsonFile without optional set to true needs appsettings.json in the base
            // directory, and the built configuration is what AddDaprRPC reads.
            IConfiguration configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();

            var services = new ServiceCollection();
            services.AddLogging(logging => logging.AddConsole());
            services.AddHttpContextAccessor();
            services.AddSingleton(new DaprClientBuilder().Build());
            // Supplies the IRedisCachingProvider that the library calls, here kept in memory.
            services.AddSingleton<IRedisCachingProvider, InMemoryRedisCachingProvider>();
            // The callback only prints the tenant app id option and adds no registrations of its
            // own.
            services.AddDaprRPC(configuration, (builder, option) =>
                Console.WriteLine($"Tenant app id from RPC:Dapr: {option.Tenant_AppId}"));
            using var provider = services.BuildServiceProvider();

            var tenant = await provider.GetRequiredService<ITenantStore>().FindByCodeAsync("t1");
            Console.WriteLine($"Tenant {tenant.Code}: {tenant.Name}");
            foreach (var connection in tenant.ConnectionStrings)
            {
                Console.WriteLine($"  {connection.Key} = {connection.Value}");
            }

            const string token = "Bearer demo-token";
            var signPictures = await provider.GetRequiredService<IBasicPlatFormServiceApi>().GetSignPicture("u1,u2", token);
            // Code "0" means success, and joining a dictionary prints each entry as [key, value].
            Console.WriteLine($"Sign pictures ({signPictures.ErrorCode.Code}): {string.Join(", ", signPictures.DataContext)}");

            var processTenants = await provider.GetRequiredService<IDevOpsAdminServiceApi>().GetProcessTenants(token);
            Console.WriteLine($"Process tenants ({processTenants.ErrorCode.Code}): {string.Join(", ", processTenants.DataContext)}");

            var download = await provider.GetRequiredService<IFileServiceApi>().FileDownloadAsync("f1", token);
            Console.WriteLine($"File f1 ({download.ErrorCode.Code}): {Encoding.UTF8.GetString(download.DataContext.Bytes)}");
        }
    }
}
