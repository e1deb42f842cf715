/*
 * Entry point that builds and runs the server as a generic host with Kestrel, usable as a Windows
 * service or under systemd. A static constructor sets up the logger and the handler for unhandled
 * exceptions before Main runs. CreateHostBuilder registers WinService as a hosted service, sets
 * logging to Trace, and opens one Kestrel listener for each of the two host entries in the server
 * configuration, with optional HTTPS using the server certificate. Startup then configures
 * services and the request pipeline.
 */
using System;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using ElvaLor.Enterprise.Server.Certificates;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog;
using ElvaLor.Enterprise.Server.Localization;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Http;
using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Server
{
    internal static class Program
    {
        /// <summary>
        /// Runs before Main, so the logger and exception hook exist before any other code logs.
        /// </summary>
        static Program()
        {
            // Logger initialization should be in static constructor,
            // because NLogManager should be initialized before first using in another code
            Logger = LogManager.GetCurrentClassLogger();
            Logger.Trace($"OS version '{RuntimeInformation.OSDescription} {RuntimeInformation.OSArchitecture}', " +
                $".NET version '{RuntimeInformation.FrameworkDescription}', runtime '{RuntimeInformation.RuntimeIdentifier}', " +
                $"process {RuntimeInformation.ProcessArchitecture}");
            
            // To log exceptions that are caught nowhere
            AppDomain.CurrentDomain.UnhandledException += AppDomainUncaughtExceptionHandler;
        }

        private static readonly NLog.Logger Logger;

        private static void Main(string[] args)
        {
            // Empty message separating runs in the log.
            Logger.Info("");
            try
            {
                Logger.Info("Creating service instance...");
                var host = CreateHostBuilder(args).Build();
                Logger.Info("Service instance created");
                Logger.Info("Run service...");
                // Blocks until the host shuts down.
                host.Run();
                Logger.Info("Service finished");
            }
            catch (Exception ex)
            {
                // A startup or run failure is logged as fatal and Main then returns.
                Logger.Fatal(ex, Resources.ServiceRunFailed);
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseWindowsService()
                .UseSystemd()
                .ConfigureServices(services => { services.AddHostedService<WinService>(); })
                .ConfigureLogging((_, builder) =>
                {
                    builder.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Trace);
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.ConfigureKestrel((a, serverOptions) =>
                    {
                        // HTTPS endpoints accept a client certificate when one is offered, and any
                        // presented certificate passes the validation callback.
                        serverOptions.ConfigureHttpsDefaults(options =>
                        {
                            options.ClientCertificateMode = Microsoft.AspNetCore.Server.Kestrel.Https.ClientCertificateMode.AllowCertificate;
                            options.ClientCertificateValidation = (_, _, _) => true;
                            options.AllowAnyClientCertificate();
                        });

                        var conf = Framework.Server.Configuration.Current;
                        // The certificate is read once while Kestrel is configured and shared by
                        // both listeners.
                        var serverCertificate = CertificatesManager.GetServerCertificate();

                        if (OperatingSystem.IsWindows())
                        {
                            // Workaround for .NET 5 https://github.com/dotnet/runtime/issues/23749
                            serverCertificate = new(CertificatesManager.GetServerCertificate().Export(X509ContentType.Pfx));
                        }

                        // An IP literal binds that address directly; any other value becomes a URI
                        // endpoint, for example a host name with port 8443 and UseHttps true gives
                        // an https URI on port 8443. HTTPS is applied only when UseHttps is set.
                        void Listen(Framework.Server.Configuration.HostConf hostConf)
                        {
                            if (IPAddress.TryParse(hostConf.Uri, out var ip))
                            {
                                serverOptions.Listen(ip, hostConf.Port, listenOptions =>
                                {
                                    if (hostConf.UseHttps)
                                    {
                                        listenOptions.UseHttps(serverCertificate);
                                    }
                                });
                            }
                            else
                            {
                                var url = new UriBuilder(hostConf.UseHttps ? "https" : "http", hostConf.Uri, hostConf.Port).Uri;

                                serverOptions.Listen(new Microsoft.AspNetCore.Connections.UriEndPoint(url), listenOptions =>
                                {
                                    if (hostConf.UseHttps)
                                    {
                                        listenOptions.UseHttps(serverCertificate);
                                    }
                                });
                            }
                        }

                        // Host and WebApiHost each get their own listener.
                        Listen(conf.Host);
                        Listen(conf.WebApiHost);
                    });
                    webBuilder.UseStartup<Startup>();
                });

        /// <summary>
        /// Handles uncaught exceptions in any part of the application.
        /// Logs them to the file system
        /// </summary>
        private static void AppDomainUncaughtExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // Cast to Exception, as the log call needs one.
            var exception = (Exception)args.ExceptionObject;
            Logger.Fatal(exception, Resources.UncaughtException);
        }
    }
}
