using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Handed to the AddDaprRPC callback, so that the caller can add to or replace the
    /// registrations.
    /// </summary>
    public interface IRPCBuilder
    {
        IServiceCollection Services { get; }

        IConfiguration Configuration { get; }
    }

    /// <summary>
    /// The builder that AddDaprRPC returns.
    /// </summary>
    public class DefaultRPCBuilder : IRPCBuilder
    {
        public DefaultRPCBuilder(IServiceCollection services, IConfiguration configuration)
        {
            Services = services;
            Configuration = configuration;
        }

        public IServiceCollection Services { get; }

        public IConfiguration Configuration { get; }
    }
}
