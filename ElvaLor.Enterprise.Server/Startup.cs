/*
 * Configures dependency injection and the HTTP request pipeline for the web host built in Program.
 * Update and security event services are registered as singletons, and controllers use Newtonsoft
 * JSON with reference preservation and type names resolved through ProgramTypesBinder. The default
 * controller activator is replaced. Requests pass through request logging, routing, authentication
 * and authorization before reaching controller endpoints.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ElvaLor.Enterprise.Server.Handlers;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.Updates;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server
{
    internal class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            // Singletons, so each resolved use shares one UpdatesManager and one
            // SecurityEventsAccumulator, including the accumulator passed to
            // DeleteUnusedSettingsJob.
            services.AddSingleton<IUpdatesManager, UpdatesManager>();
            services.AddSingleton<ISecurityEventsAccumulator, SecurityEventsAccumulator>();

            services.AddControllers()
                .AddNewtonsoftJson(options =>
                {
                    // With PreserveReferencesHandling.Objects, repeated and cyclic references are
                    // written as $id and $ref instead of failing on loops.
                    options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;
                    options.SerializerSettings.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
                    // Object types are written as $type and read back, with ProgramTypesBinder
                    // deciding which names map to which types.
                    options.SerializerSettings.TypeNameHandling = TypeNameHandling.Objects;
                    options.SerializerSettings.SerializationBinder = new ProgramTypesBinder();
                })
                .Services.Replace(ServiceDescriptor.Transient<IControllerActivator, DefaultControllersActivator>());
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            // Registered first, so it sees every request before routing and authentication.
            app.UseMiddleware<RequestLoggingMiddleware>();
            app.Use(async (context, next) =>
            {
                await next.Invoke();
            });

            // Routing must come before the authentication and authorization calls so the selected
            // endpoint is known to them, and before UseEndpoints.
            app.UseRouting();

            // Authentication runs before authorization, so the caller's identity is set when
            // access is checked.
            app.UseScAuthentication();
            app.UseScAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
