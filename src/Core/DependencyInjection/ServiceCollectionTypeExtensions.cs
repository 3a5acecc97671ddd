using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace BelteLin.Core.DependencyInjection
{
    public static class ServiceCollectionTypeExtensions
    {
        /// <summary>
        /// Registers T as itself and as each interface it implements, the lifetime marker aside.
        /// ITransientDependency is the one lifetime marker, so the registrations are transient.
        /// With [Dependency(ReplaceServices = true)] they replace earlier registrations of the
        /// same service types.
        /// </summary>
        public static IServiceCollection AddType<T>(this IServiceCollection services)
        {
            Type type = typeof(T);
            bool replace = type.GetCustomAttribute<DependencyAttribute>()?.ReplaceServices == true;
            var serviceTypes = type.GetInterfaces()
                .Where(i => i != typeof(ITransientDependency))
                .Prepend(type);
            foreach (Type serviceType in serviceTypes)
            {
                if (replace)
                {
                    services.RemoveAll(serviceType);
                }
                services.Add(new ServiceDescriptor(serviceType, type, ServiceLifetime.Transient));
            }
            return services;
        }
    }
}
