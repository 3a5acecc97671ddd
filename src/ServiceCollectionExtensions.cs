using BelteLin.Core.DependencyInjection;
using BelteLin.DependencyInjection;
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Dapr.Implementation;
using Dapr.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace BelteLin.RPC.Dapr
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// 使用Dapr RPC
        /// </summary>
        /// <param name="services"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static IRPCBuilder AddDaprRPC(this IServiceCollection services, IConfiguration configuration, Action<IRPCBuilder, RPCDaprOption> action = null, string sectionPath = "RPC:Dapr")
        {
            // Missing or partial sections still bind, so any option not set in configuration keeps
            // its default from RPCDaprOption.
            var section = configuration.GetSection(sectionPath);
            services.Configure<RPCDaprOption>(section);

            // Each client is a singleton, so one instance serves the whole application lifetime;
            // it must not hold per-request state.
            services.AddSingleton<IBasicPlatFormServiceApi, BasicPlatFormServiceApi>();

            //Admin
            services.AddSingleton<IDevelpomentServiceApi, DevelpomentServiceApi>();
            services.AddSingleton<IDevOpsAdminServiceApi, DevOpsAdminServiceApi>();

            //FileService
            services.AddSingleton<IFileServiceApi, FileServiceApi>();
            //MessageService
            services.AddSingleton<IMessageServiceApi, MessageServiceApi>();

            services.AddSingleton<IRegisterInfoServiceApi, RegisterInfoServiceApi>();

            services.AddSingleton<ITenantServiceApi, TenantServiceApi>();
            services.AddSingleton<ITenantDbConnServiceApi, TenantDbConnServiceApi>();
            // The tenant store is registered through AddType rather than as a singleton, so its
            // lifetime is decided by that helper.
            services.AddType<RpcDaprTenantStore>();

            // The callback runs after every client is registered, so it can add to or replace
            // those registrations.
            var result = new DefaultRPCBuilder(services, configuration);
            if (action != null)
            {
                // This is a separate snapshot bound directly from the section, not the IOptions
                // instance; changes the callback makes to it do not reach the registered options.
                // A missing section yields the defaults.
                var option = section.Get<RPCDaprOption>() ?? new RPCDaprOption();
                action(result, option);
            }
            return result;
        }

        /// <summary>
        /// 使用Dapr RPC
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public static IRPCBuilder AddDaprRPC(this JTBuilder builder, Action<IRPCBuilder, RPCDaprOption> action, string sectionPath = "RPC:Dapr")
        {
            // Delegates to the collection overload with the builder's own configuration, so both
            // overloads read the same section path.
            return AddDaprRPC(builder.Services, builder.Configuration, action, sectionPath);
        }
    }
}
