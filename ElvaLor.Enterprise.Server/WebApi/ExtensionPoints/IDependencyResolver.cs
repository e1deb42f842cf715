/*
 * Supplies a service instance for a requested type, typed as object.
 */
using System;

namespace ElvaLor.Enterprise.Server.WebApi.ExtensionPoints
{
    public interface IDependencyResolver
    {
        public object GetService(Type serviceType);
    }
}
