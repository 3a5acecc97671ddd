using System;

namespace BelteLin.Core.DependencyInjection
{
    /// <summary>
    /// How AddType registers a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DependencyAttribute : Attribute
    {
        /// <summary>
        /// The class's registrations replace any earlier ones of the same service types.
        /// </summary>
        public bool ReplaceServices { get; set; }
    }

    /// <summary>
    /// Marks a class that AddType registers as transient.
    /// </summary>
    public interface ITransientDependency
    {
    }
}
