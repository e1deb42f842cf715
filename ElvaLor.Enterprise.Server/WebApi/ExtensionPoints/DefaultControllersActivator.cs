using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ElvaLor.Enterprise.Server.WebApi.ExtensionPoints
{
    /// <summary>
    /// Creates each controller through its public constructor: the server configuration, the
    /// update workers' reschedule action of the running service, and the registered services
    /// (security-events accumulator, updates manager) are handed in.
    /// </summary>
    public class DefaultControllersActivator : IControllerActivator
    {
        public object Create(ControllerContext context)
        {
            var services = context.HttpContext.RequestServices;
            var constructor = context.ActionDescriptor.ControllerTypeInfo.GetConstructors().First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, services)).ToArray();
            var controller = (ControllerBase)constructor.Invoke(arguments);
            controller.ControllerContext = context;
            return controller;
        }

        private static object Resolve(Type type, IServiceProvider services)
        {
            if (type == typeof(Framework.Server.Configuration))
                return Framework.Server.Configuration.Current;
            if (type == typeof(Action))
                return (Action)services.GetServices<IHostedService>().OfType<WinService>().Single().RescheduleUpdateWorkers;
            return services.GetRequiredService(type);
        }

        public void Release(ControllerContext context, object controller)
        {
            (controller as IDisposable)?.Dispose();
        }
    }
}
