/*
 * Carries a service collection and a configuration together as one argument. The constructor
 * stores both references as given, and the get-only properties keep them unchanged afterwards.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BelteLin.DependencyInjection
{
    /// <summary>
    /// The application's services and configuration, for AddDaprRPC(JTBuilder).
    /// </summary>
    public class JTBuilder
    {
        public JTBuilder(IServiceCollection services, IConfiguration configuration)
        {
            Services = services;
            Configuration = configuration;
        }

        public IServiceCollection Services { get; }

        public IConfiguration Configuration { get; }
    }
}
