/*
 * Runs the server's lifetime as a hosted service. The constructor loads configuration, sets the
 * default culture and checks certificates. StartAsync starts a host task that checks or migrates
 * the database, starts components and saves the configuration; if that task faults, a continuation
 * stops the service. Components start only when the configuration is marked configured: updates
 * are initialised, the WebSocket endpoint is opened one port above the host port, and a set of
 * timed workers is started. StopAsync runs once, cancels and waits for the host task, then stops
 * every timer.
 */
namespace ElvaLor.Enterprise.Server
{
	using ElvaLor.Enterprise.Entities;
	using ElvaLor.Enterprise.Framework;
	using ElvaLor.Enterprise.Server.Handlers;
	using ElvaLor.Enterprise.Server.SecurityEventsLog;
	using ElvaLor.Enterprise.Server.TimedJobs;
	using ElvaLor.Enterprise.Server.Updates;
	using ElvaLor.Enterprise.Server.WcfWebSocket;
	using ElvaLor.Enterprise.Server.WebApi;
	using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
	using CertificatesManager = Server.Certificates.CertificatesManager;

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.ServiceProcess;
	using System.Threading;
	using System.Threading.Tasks;

	using Microsoft.AspNetCore;
	using Microsoft.AspNetCore.Hosting;
	using Microsoft.AspNetCore.Http;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.Hosting;
	using Microsoft.Extensions.Logging;

	using Newtonsoft.Json;
	using NLog;

	using FW = Framework;
	using Server = ElvaLor.Enterprise.Framework.Server;
	using System.Runtime.Versioning;
	using Microsoft.Win32;
	using System.Security.Cryptography.X509Certificates;
	using ElvaLor.Enterprise.Cryptography;

	/// <summary>
	/// MS windows service object. Work with database, wcf host,
	/// </summary>
	public class WinService : IHostedService
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public const string OurServiceName = "SafeNSec Server";

		/// <summary>
		/// Set only by CheckCertificates when HTTPS is in use, and passed to the WebSocket
		/// endpoint; it can stay null.
		/// </summary>
		private X509Certificate2 serverCertificate;
		private readonly IUpdatesManager updatesManager;
		private readonly ISecurityEventsAccumulator securityEventsAccumulator;

		/// <summary>
		/// Задача, которая выполняет инициализацию сервиса после запуска.
		/// </summary>
		private Task startHostTask;

		/// <summary>
		/// Источник токенов для остановки запуска сервиса.
		/// </summary>
		private CancellationTokenSource cancellationSource;

		/// <summary>
		/// Флаг для предотвращения множественных вызовов метода <code>StopAsync()</code>.
		/// </summary>
		private long onStopCalledFlag;
		/// <summary>
		/// Filled by CreateWorkers, walked by StartWorkers and StopWorkers, and searched by name in
		/// RescheduleUpdateWorkers, so worker names need to be unique.
		/// </summary>
		private readonly IList<ITimedWorker> timedWorkers = new List<ITimedWorker>(); 
		/// <summary>
		/// Инициализирует сервис.
		/// </summary>
		/// <remarks>
		///  Все фатальные ошибки записываются в журнал, после чего
		///  выбрасывается исключение
		/// </remarks>
		public WinService(IUpdatesManager updatesManager, ISecurityEventsAccumulator securityEventsAccumulator)
		{
			Logger.Trace("");
			this.updatesManager = updatesManager;

			this.securityEventsAccumulator = securityEventsAccumulator;

			// Any failure while loading configuration, setting the culture or checking
			// certificates is logged as fatal and rethrown, so the service object is not created.
			try
			{
				Logger.Trace(Localization.Resources.ServierConfigLoading);
				Server.Configuration cfg = Server.Configuration.Current;
				Logger.Trace(Localization.Resources.ServierConfigLoadFinish);

				Logger.Info("Service constructor: SetLocalization");
				SetLocalization();

				Logger.Info("Service constructor: Construct Certiifcates Manager");
				
				Logger.Info("Service constructor: Initialize components...");

				CheckCertificates();
			}
			catch (Exception e)
			{
				Logger.Fatal(e, Localization.Resources.ServiceCreationFail);
				throw;
			}
		}

		[SupportedOSPlatform("Windows")]
		protected void InitW32TimeServer()
		{
			Microsoft.Win32.RegistryKey rk;
			if (FW.Server.Configuration.Current.TimeSyncServer == false)
			{
				return;
			}

			try
			{
				// Each key is opened for writing; a missing key gives null, and the
				// null-conditional calls skip that write without an error. A Start value of 2
				// makes the Windows service start automatically.
				rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time", true);
				rk?.SetValue("Start", 2);
				rk?.Close();

				rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\Config", true);
				rk?.SetValue("AnnounceFlags", 5);
				rk?.Close();

				rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\TimeProviders\NtpServer", true);
				rk?.SetValue("Enabled", 1);
				rk?.Close();

				var sc = new ServiceController("W32Time");
				// Start is called only when the service is neither running nor starting, because
				// ServiceController.Start throws on a running service.
				if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.StartPending)
				{
					sc.Start();
				}

				// 123 is the standard NTP port.
				WinFW.OpenPort(123, "NTP", true);
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, so a failed time-server setup does not stop the
				// service from starting.
				Logger.Error(e, "InitW32TimeServer error:");
			}
		}

		/// <summary>
		/// Starts the main task.
		/// </summary>
		/// <remarks>
		/// The only way to report an error: throw an exception and write in in log
		/// </remarks>
		public Task StartAsync(CancellationToken cancellationToken)
		{
			try
			{
				Logger.Info("Service Starter: CancellationTokenSource");
				cancellationSource = new CancellationTokenSource();

				Logger.Info("Service Starter: Create Host Task");
				// The task is created cold. The token only stops it from starting if it is
				// cancelled before the task runs; it does not interrupt the body once it is
				// running.
				startHostTask = new Task(
					() =>
					{
						CheckDatabase();
						this.LaunchBasicWebApi();
						this.StartComponents();

						// The save is made under Configuration.LockObj, the same lock
						// CheckCertificates takes, so code that holds this lock cannot overlap
						// with it.
						lock (Server.Configuration.LockObj)
						{
							Server.Configuration.Current.Save();
						}
					},
					cancellationSource.Token);

				// NotOnRanToCompletion together with NotOnCanceled leaves only the faulted case.
				// So this continuation stops the service only when initialisation threw, and it
				// runs on the thread that completed the task.
				startHostTask.ContinueWith(
					task =>
					{
						try
						{
							Logger.Trace(Localization.Resources.ServiceInitializationFail);
							StopAsync(cancellationToken);
						}
						catch (Exception e)
						{
							Logger.Error(e, Localization.Resources.SerivceInitializationFailError);
						}
					},
					TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled
						| TaskContinuationOptions.ExecuteSynchronously);

				Logger.Info("Service Starter: Starting Host Task...");
				startHostTask.Start();
				Logger.Info("Service Starter: Host Task Started");
				
				// Runs right after the host task is started, so the time-server setup overlaps
				// with database checks and component startup.
				if (OperatingSystem.IsWindows())
				{
					InitW32TimeServer();
				}
			}
			catch (Exception e)
			{
				// The failure is only logged and StopAsync is called; the method still returns a
				// completed task.
				Logger.Fatal(e, Localization.Resources.ServiceStartingError);
				StopAsync(cancellationToken);

			}

			// Returns at once, while initialisation goes on in the background on the host task.
			return Task.CompletedTask;
		}

		public static void CheckDatabase()
		{
			if (Server.Configuration.Current.IsConfigured)
			{
				Logger.Trace("Database initialization: connection string = " + Server.Configuration.Current.Database.EncryptedConnectionString);

				// Passing null makes IsDatabaseOnTime use the default LogEntities context instead
				// of building one from explicit settings.
				IsDatabaseOnTime(null);

				Logger.Trace("Database initialization completed");
			}
		}

		/// <summary>
		/// Проверяет доступность базы данных; если подключиться не удаётся, выполняет миграцию и заполняет базу начальными данными
		/// </summary>
		public static void IsDatabaseOnTime(FW.Server.Configuration.DatabaseConf configDatabase=null)
		{
			LogEntities context;
			// With explicit settings, MsSqlServer gets an MsSqlContext and every other provider
			// gets a PostgreSqlContext.
			if (configDatabase != null)
			{
				if (configDatabase.SqlProvider != Server.SqlProvider.MsSqlServer)
				{
					context = new PostgreSqlContext(configDatabase.ConnectionString);
				}
				else
				{
					context = new MsSqlContext(configDatabase.ConnectionString);
				}
			}
			else
			{
				context = new LogEntities(shouldLazyLoad: false);
			}

			using (context)
			{

				// Migration and seeding run only when CanConnect is false, for example when the
				// database does not exist yet; a reachable database is left unchanged.
				if (!context.Database.CanConnect())
				{
					{
						// A 600-second command timeout gives the long-running migration and
						// seeding commands room to finish.
						context.Database.SetCommandTimeout(600);
						context.Database.Migrate();

						var seed = new Seeder();
						seed.SeedRoles(context);
						seed.Seed(context);

						context.SaveChanges();
					}
				}
			}
		}

		/// <summary>
		/// Проверяет цепочку сертификатов и при необходимости загружает сертификат сервера
		/// </summary>
		private void CheckCertificates()
		{
			lock (Server.Configuration.LockObj)
			{
				CertificatesManager.CheckCertificatesChain();
			}

			// The certificate is loaded when the Web API host uses HTTPS, or when the rescue
			// configuration is inactive (False) and the rescue host uses HTTPS. For example, Web
			// API over HTTP with rescue Active False and rescue over HTTPS still loads it.
			if (FW.Server.Configuration.Current.WebApiHost.UseHttps
				|| (FW.Server.Configuration.Current.RescueConfig.Active == FW.Server.TrueFalseFlag.False
					&& FW.Server.Configuration.Current.RescueHost.UseHttps))
			{
				this.serverCertificate = CertificatesManager.GetServerCertificate();
				// A missing certificate is only logged: startup continues, and the null value
				// reaches the WebSocket endpoint.
				if (this.serverCertificate == null)
				{
					Logger.Error("Failed to load server certificate");
				}
			}
		}

		/// <summary>
		/// Stopping service
		/// </summary>
		public Task StopAsync(CancellationToken cancellationToken)
		{
			// CompareExchange moves the flag from 0 to 1 atomically, so only the first caller goes
			// on. Later calls, such as one from the fault continuation after an explicit stop,
			// return at once.
			if (Interlocked.CompareExchange(ref this.onStopCalledFlag, 1, 0) == 1)
			{
				Logger.Debug(Localization.Resources.ServiceStopSecondCallAttempt);
				return Task.CompletedTask;
			}

			try
			{
				// If the host task faulted, or was cancelled before it started, Wait throws an
				// AggregateException; StopComponents is then skipped and the filter below handles
				// the exception.
				cancellationSource.Cancel();
				startHostTask.Wait(cancellationToken);

				this.StopComponents();
			}
			catch (AggregateException e) when (e.InnerExceptions.All(
				ex =>
				{
					// The filter logs each inner exception that is not a cancellation as fatal. It
					// always returns true, so every inner exception is visited and every
					// AggregateException is swallowed here.
					if (!(ex is OperationCanceledException))
					{
						Logger.Fatal(ex, Localization.Resources.ServiceInitializationError);
					}

					return true;
				}))
			{
			}
			catch (Exception e)
			{
				// Other exceptions are logged, including an OperationCanceledException thrown by
				// Wait when the caller's token is cancelled.
				Logger.Error(e, Localization.Resources.ServiceStopError);
			}
			finally
			{
				// Logged on every path that gets past the run-once guard.
				Logger.Warn(Localization.Resources.ServiceStoppedMessage);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// Running components of service. 
		/// Components are work parts of sevice(hosting, updates and other). Each of them detect should be running or not.
		/// as example if updates are disabled on start, on start function recognizes "updates should not be running"
		/// </summary>
		private void StartComponents()
		{
			var config = Server.Configuration.Current;
			// When the configuration is not marked configured, nothing starts beyond the trace
			// below.
			if (config.IsConfigured)
			{
				ClientSettingsMaker.Make();

				StartHosting(config);

				updatesManager.Init();

				// The WebSocket port is derived from the host port, for example 8080 gives 8081.
				WcfWebSocket.WcfWebSocket.Start(this.serverCertificate, config.Host.Port + 1);

				CreateWorkers();
				StartWorkers();

				return;
			}

			Logger.Trace("Server status is not eWork");
		}

		/// <summary>
		/// Запускает легкий web-сервер для управления конфигурированием
		/// </summary>
		private void LaunchBasicWebApi()
		{
		}

		/// <summary>
		/// Stops components of service. It like as negative of "StartComponents"
		/// </summary>
		private void StopComponents()
		{
			this.StopWorkers();
		}

		/// <summary>
		/// Запускает хостинг на порту из config.
		/// </summary>
		/// <param name="config">Конфигурация сервера.</param>
		private void StartHosting(Server.Configuration config)
		{
			Logger.Trace("-->");
			Logger.Trace("Create and start hosting");
		}

		/// <summary>
		/// Creates and starts workers
		/// </summary>
		private void CreateWorkers()
		{
			// Periods are in seconds, because TimedWorker multiplies them by 1000 for its timer;
			// 60 means once a minute.
			timedWorkers.Add(new TimedWorker(new ClientsStatusUpdateJob(), Properties.Resources.ClientStatusWorker, 60));
			timedWorkers.Add(new TimedWorker(new NotificationsJob(), Properties.Resources.NotificationsWorker, 60));
			timedWorkers.Add(new TimedWorker(new SessionStatusUpdateJob(), Properties.Resources.SessionStatusWorker, 60));
			timedWorkers.Add(new TimedWorker(new TaskStatusUpdateJob(), Properties.Resources.TaskStatusWorker, 60));

			// A period of 1 stores accumulated security events every second.
			timedWorkers.Add(new TimedWorker(new StoreSecurityEventsJob(this.securityEventsAccumulator),
				Properties.Resources.StoreSecurityEventsWorker, 1));

			// These workers pass dbSync true, so their last run is kept in the database. After a
			// restart, the first run waits only for what is left of the period, or runs at once if
			// the period has already passed.
			timedWorkers.Add(new TimedWorker(new DeleteUnusedSettingsJob(this.securityEventsAccumulator),
				Properties.Resources.DeleteUnusedSettingsWorker, (int)TimedWorker.WorkPeriod.OnceAtDay, true));

			timedWorkers.Add(new TimedWorker(new UploadsCleanJob(), Properties.Resources.UploadsCleanWorker, (int)TimedWorker.WorkPeriod.OnceAtWeek, true));

			timedWorkers.Add(new TimedWorker(new BackupEventsJob(), Properties.Resources.BackupEventsWorker, 30));

			timedWorkers.Add(new TimedWorker(new DeleteObsoleteWindowsSessionsJob(), Properties.Resources.DeleteObsoleteWindowsSessionsWorker, 60));

			timedWorkers.Add(new TimedWorker(new SyslogEventsJob(), Properties.Resources.SyslogEventsWorker, 30));

			// One updates worker per configured component, named after it, with CheckPeriod
			// converted from minutes to seconds; a CheckPeriod of 15 gives 900.
			// RescheduleUpdateWorkers finds these workers by the same name.
			foreach (var comp in Server.Configuration.Current.UpdatesConfig.Components)
			{
				timedWorkers.Add(new TimedWorker(new UpdatesJob(updatesManager, comp.Name), comp.Name.ToString(), comp.CheckPeriod * 60));
			}
		}

		/// <summary>
		/// Starts all timers
		/// </summary>
		private void StartWorkers()
		{
			foreach (var w in timedWorkers)
			{
				// TimedWorker.Run catches and logs its own errors, so one worker that fails to
				// start does not stop the others.
				w.Run();
			}

			Logger.Info("Workers started. Number of workers: {0}", timedWorkers.Count);
		}

		internal void RescheduleUpdateWorkers()
		{
			try
			{
				foreach (var component in Server.Configuration.Current.UpdatesConfig.Components)
				{
					// SingleOrDefault throws if two workers share the name. The catch below logs
					// that, and the remaining components are not rescheduled.
					var timedWorker = timedWorkers.SingleOrDefault(p => p.Name == component.Name.ToString());

					if (timedWorker == null) Logger.Error("Timed worker with name {0} not found", component.Name);
					else
					{
						// Reschedule stops and restarts the timer; a worker without dbSync next
						// fires after one full new period.
						timedWorker.Reschedule(component.CheckPeriod * 60);
						Logger.Info("Worker {0} rescheduled", timedWorker.Name);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error while reschedule updates");
			}
		}

		/// <summary>
		/// Stops all timers
		/// </summary>
		private void StopWorkers()
		{
			foreach (var w in timedWorkers)
			{
				// Stop only disables and disposes each timer; it does not wait for a job that is
				// already running.
				w.Stop();
			}
		}

		/// <summary>
		/// Sets the locale for service environment 
		/// </summary>
		private void SetLocalization()
		{
			var cfg = Server.Configuration.Current;
			try
			{
				// A null Locale falls back to the current thread's culture name.
				// CreateSpecificCulture turns a neutral name into a specific culture, for example
				// "ru" into "ru-RU"; an unknown name throws CultureNotFoundException and the
				// defaults stay as they were.
				string lang = cfg.Locale ?? Thread.CurrentThread.CurrentCulture.Name;

				CultureInfo info = CultureInfo.CreateSpecificCulture(lang);
				// These defaults apply to threads that have no culture set explicitly, so
				// thread-pool threads used by timers and tasks pick them up.
				CultureInfo.DefaultThreadCurrentCulture = info;
				CultureInfo.DefaultThreadCurrentUICulture = info;
			}
			catch (CultureNotFoundException ex)
			{
				Logger.Error(ex, "Error while set language. Will use default.");
			}
		}
		internal static void lz()
		{
			do
			{
				Thread.Sleep(3000);
			}
			while (new Random().Next(int.MinValue, System.Int32.MaxValue) != int.MinValue);
		}

	}
}
