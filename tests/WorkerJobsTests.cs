using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.TimedJobs;
using ElvaLor.Enterprise.Server.Updates;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;
using R = ElvaLor.Enterprise.Entities.Properties.Resources;
using TS = ElvaLor.Enterprise.Entities.Domain.Tasks.ClientInfoTaskStatus;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// The service's timed workers: a test gives a worker its input, runs its job and reads the result.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class WorkerJobsTests
    {
        private readonly DatabaseFixture server;
        public WorkerJobsTests(DatabaseFixture server) => this.server = server;

        private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N");
        private static Client Agent(string status = null) => DatabaseFixture.AddAgent(status: status);
        private async Task<Guid> Login(string name, string role = null)
        {
            DatabaseFixture.CreateAccount(name, DatabaseFixture.AdminHash, role ?? R.ObserverRoleName);
            return SessionOf(await server.Login(name, DatabaseFixture.AdminHash));
        }
        private static Guid SessionOf(AuthenticationHeaderValue session) => new Guid(Convert.FromBase64String(session.Parameter));
        private ISecurityEventsAccumulator Accumulator => server.Host.Services.GetRequiredService<ISecurityEventsAccumulator>();

        private static void Db(Action<LogEntities> action)
        {
            using var db = new LogEntities(false);
            action(db);
            db.SaveChanges();
        }

        private static Event NewEvent(int clientId, long eventId = 1) => new Event
        {
            Disc = EventType.StatusEvent.ToString(), ClientID = clientId, EventId = eventId, Importance = 1,
            OccurrenceTime = DateTime.UtcNow, StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow, KeyLoggerTime = DateTime.UtcNow
        };

        [Fact]
        public void ClientStatusFollowsTheHeartbeatAndRecordsEachChangeOnce()
        {
            var (late, back, unmeasured) = (Agent(), Agent(R.CLIENT_STATUS_INACTIVE), Agent());
            Db(db =>
            {
                db.ClientInfoes.Where(i => i.ID == late.ClientInfo.ID || i.ID == unmeasured.ClientInfo.ID).ToList()
                    .ForEach(i => i.OccurrenceTime = DateTime.Now.AddMinutes(-10));
                var unit = db.OrganizationUnits.Add(new OrganizationUnit { Name = Unique("unit"), NewStorage = new NewStorage
                    { Name = Unique("storage"), IsUsed = true, Created = DateTime.Now, Data = "<Storage><Aces /><Acls /><Settings /></Storage>" } }).Entity;
                db.Clients.Single(c => c.ID == unmeasured.ID).OrganizationUnit = unit;
            });

            new ClientsStatusUpdateJob().Do();
            new ClientsStatusUpdateJob().Do();

            using var check = new LogEntities(false);
            string Status(Client c) => check.ClientInfoes.Single(i => i.ID == c.ClientInfo.ID).StatusStringID;
            List<Event> Events(Client c) => check.Events.Where(e => e.ClientID == c.ID).ToList();
            Assert.Equal(R.CLIENT_STATUS_INACTIVE, Status(late));
            Assert.Equal(-1, Assert.Single(Events(late)).EventId);
            Assert.Equal(R.CLIENT_STATUS_ACTVE, Status(back));
            var active = Assert.Single(Events(back));
            Assert.Equal((-2L, "StatusEvent", R.CLIENT_STATUS_ACTVE), (active.EventId, active.Disc, active.StatusStringID));
            // No heartbeat in the unit's storage: the comparison is false, the client stays active.
            Assert.Equal(R.CLIENT_STATUS_ACTVE, Status(unmeasured));
            Assert.Empty(Events(unmeasured));
        }

        [Fact]
        public async Task DueNotificationIsMailedToItsContactsAndShownInTheConsole()
        {
            string theme = Unique("theme");
            var smtp = new LoopbackSmtp();
            List<SMTPServer> saved = null;
            int id = 0;
            try
            {
                Db(db =>
                {
                    var unit = db.GetDefaultUnit();
                    var notification = db.Notifications.Add(new Notification
                    {
                        Name = theme, Theme = theme, IsActive = true, ShowInConsole = true, SendPeriod = TimeSpan.FromMinutes(5),
                        LastSendTime = DateTime.Now.AddHours(-1), OrganizationUnit = unit, NotificationRule = new SecurityEventRule(new[] { SecurityEventAction.Login }),
                        Contacts = { new Contact { Name = theme, Mail = "ops@example.test", OrganizationUnit = unit }, new Contact { Name = theme + "-no-mail", OrganizationUnit = unit } }
                    }).Entity;
                    saved = db.SMTPServers.AsNoTracking().ToList();
                    db.SMTPServers.RemoveRange(db.SMTPServers);
                    db.SMTPServers.Add(new SMTPServer { Server = "127.0.0.1", Port = (short)smtp.Port, Email = "server@example.test", UserLogin = "u", UserPassword = "p" });
                    db.SaveChanges();
                    id = notification.ID;
                });
                var session = await server.Login();
                new StoreSecurityEventsJob(Accumulator).Do();

                new NotificationsJob().Do();

                // One mail for the contact with an address; the one without is skipped.
                string mail = Assert.Single(smtp.Mails, m => m.Contains("Subject: " + theme));
                Assert.Equal(new[] { "RCPT TO:<ops@example.test>" }, mail.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("RCPT")));
                var headers = JToken.Parse(await (await server.Send(session, HttpMethod.Get, $"api/notifications/headers/{SessionOf(session)}")).Content.ReadAsStringAsync());
                Assert.Contains(headers, h => (string)h["Message"] == Entities.Localization.Resources.NotificationHeader);
                using var db = new LogEntities(false);
                Assert.True(db.Notifications.Single(n => n.ID == id).LastSendTime > DateTime.Now.AddMinutes(-1));
                Assert.False(db.SecurityEventRuleCaches.Any(c => c.EventRule.Notification.ID == id));
            }
            finally
            {
                smtp.Dispose();
                Db(db =>
                {
                    db.Notifications.Where(n => n.ID == id).ToList().ForEach(n => n.IsActive = false);
                    db.SMTPServers.RemoveRange(db.SMTPServers);
                    db.SMTPServers.AddRange(saved ?? new List<SMTPServer>());
                });
            }
        }

        [Fact]
        public async Task IdleConsoleSessionEndsWithASessionEndEvent()
        {
            string idle = Unique("idle"), busy = Unique("busy");
            var (idleSession, busySession) = (await Login(idle), await Login(busy));
            Db(db =>
            {
                db.Sessions.Single(s => s.SessionId == idleSession).LastRequestTime = DateTime.Now.AddSeconds(-121);
                db.Sessions.Single(s => s.SessionId == busySession).LastRequestTime = DateTime.Now.AddSeconds(-100);
            });

            new SessionStatusUpdateJob().Do();

            using var db = new LogEntities(false);
            Assert.False(db.Sessions.Any(s => s.SessionId == idleSession));
            Assert.True(db.Sessions.Any(s => s.SessionId == busySession));
            var end = db.SecurityEvents.Single(e => e.EventAccountName == idle && e.Action == SecurityEventAction.SessionEnd);
            Assert.Equal(new Sha256Hasher().Hash(idleSession), end.SessionIDHash);
            Assert.Equal(db.GetDefaultUnit().ID, end.OrganizationUnitId);
            Assert.False(db.SecurityEvents.Any(e => e.EventAccountName == busy && e.Action == SecurityEventAction.SessionEnd));
        }

        [Fact]
        public async Task QueuedSecurityEventsAreStoredOnlyWithTheirRequestData()
        {
            string name = Unique("login");
            var session = await Login(name);
            Accumulator.LogEvent(new SecurityEvent { Action = SecurityEventAction.Login, EventAccountName = name + "-no-data" }, null);

            new StoreSecurityEventsJob(Accumulator).Do();

            using var db = new LogEntities(false);
            var login = db.SecurityEvents.Single(e => e.EventAccountName == name && e.Action == SecurityEventAction.Login);
            Assert.Equal(new Sha256Hasher().Hash(session), login.SessionIDHash);
            Assert.Equal(db.GetDefaultUnit().ID, login.OrganizationUnitId);
            Assert.False(db.SecurityEvents.Any(e => e.EventAccountName == name + "-no-data"));
        }

        [Fact]
        public void DailyHousekeepingRemovesUnusedClientsWithTheirRowsAndAppliesTheAccountPolicies()
        {
            var job = new DeleteUnusedSettingsJob(Accumulator);
            var unused = Agent();
            string removedLongAgo = Unique("removed"), removedLately = Unique("removed"), expired = Unique("expired");
            Db(db =>
            {
                var unit = db.GetDefaultUnit();
                db.Clients.Single(c => c.ID == unused.ID).IsUsed = false;
                db.Events.AddRange(NewEvent(unused.ID, 1), NewEvent(unused.ID, 2));
                db.EventLogs.Add(new EventLog { ClientID = unused.ID, Channel = "Security", EventID = 4624, Level = "Information", OccurrenceTime = DateTime.UtcNow, Message = "m" });
                db.Uploads.Add(new Upload { Type = UploadType.DLP_ScreensUpload, UserGUID = unused.GUID, Metadata = "m", UploadData = new byte[] { 1 } });
                db.Accounts.Add(new Account { Name = removedLongAgo, OrganizationUnit = unit, RemovalTime = DateTime.UtcNow.AddDays(-1100) });
                db.Accounts.Add(new Account { Name = removedLately, OrganizationUnit = unit, RemovalTime = DateTime.UtcNow.AddDays(-10) });
                db.Accounts.Add(new Account { Name = expired, OrganizationUnit = unit, AccountValidTo = DateTime.UtcNow.AddDays(-1) });
            });
            bool Exists(Client c) { using var db = new LogEntities(false); return db.Clients.Any(x => x.ID == c.ID); }

            // One unused storage or client goes per run; unused rows other tests left go first.
            for (int i = 0; i < 10 && Exists(unused); i++)
                job.Do();

            using var check = new LogEntities(false);
            Assert.False(Exists(unused));
            Assert.False(check.ClientInfoes.Any(i => i.ID == unused.ClientInfo.ID));
            Assert.False(check.Events.Any(e => e.ClientID == unused.ID) || check.EventLogs.Any(e => e.ClientID == unused.ID) || check.Uploads.Any(u => u.UserGUID == unused.GUID));
            Assert.True(check.Accounts.Single(a => a.Name == expired).IsLocked);
            Assert.False(check.Accounts.Any(a => a.Name == removedLongAgo));
            Assert.True(check.Accounts.Any(a => a.Name == removedLately));
        }

        [Fact]
        public void UploadsCleanUpDropsUnrelatedUploadsOlderThanTheNewestRelatedOne()
        {
            var agent = Agent();
            Upload New(bool related, UploadType type) => new Upload { Type = type, UserGUID = agent.GUID, IsRelated = related, Metadata = "m", UploadData = new byte[] { 1 } };
            var uploads = new[] { New(false, UploadType.DLP_ScreensUpload), New(true, UploadType.DLP_ScreensUpload), New(false, UploadType.DLP_ScreensUpload), New(false, UploadType.DLP_ShadowCopyUpload) };
            foreach (var upload in uploads)
                Db(db => db.Uploads.Add(upload));

            new UploadsCleanJob().Do();

            using var db = new LogEntities(false);
            Assert.Equal(uploads.Skip(1).Select(u => u.ID), db.Uploads.Where(u => u.UserGUID == agent.GUID).OrderBy(u => u.ID).Select(u => u.ID));
        }

        [Fact]
        public void WindowsSessionsIdleForTwoHeartbeatsAreDeleted()
        {
            var agent = Agent();
            WindowsSession Session(int idleSeconds, Account account) => new WindowsSession
                { Account = account, ClientId = agent.ID, StartTime = DateTime.UtcNow, LastActivityTime = DateTime.UtcNow.AddSeconds(-idleSeconds) };
            WindowsSession obsolete = null, alive = null;
            Db(db =>
            {
                var account = new Account { Name = Unique("windows"), OrganizationUnit = db.GetDefaultUnit() };
                (obsolete, alive) = (db.WindowsSessions.Add(Session(600, account)).Entity, db.WindowsSessions.Add(Session(60, account)).Entity);
            });

            new DeleteObsoleteWindowsSessionsJob().Do();

            using var db = new LogEntities(false);
            Assert.False(db.WindowsSessions.Any(s => s.Id == obsolete.Id));
            Assert.True(db.WindowsSessions.Any(s => s.Id == alive.Id));
        }

        [Fact]
        public void DueEventsBackupWritesTheNewEventsAndMovesTheLastId()
        {
            var config = Configuration.Current;
            var (savedEvents, savedSecurity) = (config.BackupEventsPolicy, config.BackupSecurityEventsPolicy);
            string folder = Path.Combine(Path.GetTempPath(), Unique("backup"));
            Directory.CreateDirectory(folder);
            long marker = Random.Shared.NextInt64(1, long.MaxValue);
            try
            {
                var evt = NewEvent(Agent().ID, marker);
                Db(db => db.Events.Add(evt));
                var yesterday = DateTime.Now.AddDays(-1);
                config.BackupEventsPolicy = new Configuration.BackupPolicy { BackupTurnedOn = true, BackupPath = folder, LastBackupTime = yesterday, LastEventID = evt.ID - 1 };
                config.BackupSecurityEventsPolicy = new Configuration.BackupPolicy { BackupTurnedOn = true, BackupPath = folder, LastBackupTime = yesterday, LastEventID = int.MaxValue };

                new BackupEventsJob().Do();

                string file = Assert.Single(Directory.GetFiles(folder));
                Assert.StartsWith(DateTime.Now.ToString("dd-MM-yy") + "_Events" + evt.ID + "-", Path.GetFileName(file));
                Assert.Contains($"EventId=\"{marker}\"", File.ReadAllText(file));
                Assert.True(config.BackupEventsPolicy.LastEventID >= evt.ID);
                // Nothing new among the security events: no file, only the backup time moves.
                Assert.Equal(int.MaxValue, config.BackupSecurityEventsPolicy.LastEventID);
                Assert.Equal(DateTime.Today, config.BackupSecurityEventsPolicy.LastBackupTime.Date);
                Assert.Equal(DateTime.Today, XmlExtensions.Load<Configuration>(Path.Combine(server.DataFolder, "Server.xml")).BackupEventsPolicy.LastBackupTime.Date);
            }
            finally
            {
                (config.BackupEventsPolicy, config.BackupSecurityEventsPolicy) = (savedEvents, savedSecurity);
                config.Save();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task SyslogForwardingSendsNewRecordsAsRfc5424AndMovesTheLastIds()
        {
            using var collector = new LoopbackSyslog();
            var agent = Agent();
            var evt = NewEvent(agent.ID);
            var secEvent = new SecurityEvent { Action = SecurityEventAction.Login, EventAccountName = Unique("syslog") };
            var winEvent = new EventLog { ClientID = agent.ID, EventID = 4624, LevelID = 2, Channel = "Security", OccurrenceTime = DateTime.UtcNow };
            try
            {
                Db(db =>
                {
                    var settings = new SyslogServerSettingsHelper(db);
                    db.AddRange(evt, secEvent, winEvent);
                    db.SaveChanges();
                    (settings.EventLastID, settings.SecEventLastID, settings.WinEventLastID) = (evt.ID - 1, secEvent.ID - 1, winEvent.ID.Value - 1);
                    (settings.SyslogHost, settings.SyslogPort, settings.SyslogProtocol) = ("127.0.0.1", collector.Port, SyslogProtocolType.UDP);
                    (settings.SyslogEventsEnabled, settings.SyslogSecEventsEnabled, settings.SyslogWinEventsEnabled) = (true, true, true);
                });

                new SyslogEventsJob().Do();

                // PRI = Local0 (16) * 8 + severity (Warning 4, Informational 6, Error 3), version 1.
                var expected = new List<(int Pri, string MsgId, long? Id)> { (132, "EVENT", evt.ID), (134, "SECEVENT", secEvent.ID), (131, "WINEVENT", winEvent.ID) };
                for (string m; expected.Count > 0 && (m = await collector.Receive()) != null;)
                    expected.RemoveAll(e => m.StartsWith($"<{e.Pri}>1 ") && m.Contains($" SoftControl {Environment.ProcessId} {e.MsgId} [fields@") && m.Contains($" ID=\"{e.Id}\""));
                Assert.Empty(expected);
                using (var db = new LogEntities(false))
                {
                    var settings = new SyslogServerSettingsHelper(db);
                    Assert.True(settings.EventLastID >= evt.ID && settings.SecEventLastID >= secEvent.ID && settings.WinEventLastID >= winEvent.ID);
                    // A kind whose Syslog*Enabled is not "1" is not forwarded.
                    settings.SetServerSettingValue("SyslogEventsEnabled", "true");
                    (settings.SyslogSecEventsEnabled, settings.SyslogWinEventsEnabled) = (false, false);
                }
                Db(db => db.Events.Add(NewEvent(agent.ID)));
                long lastId = new SyslogServerSettingsHelper(new LogEntities(false)).EventLastID;

                new SyslogEventsJob().Do();

                Assert.Null(await collector.Receive(500));
                Assert.Equal(lastId, new SyslogServerSettingsHelper(new LogEntities(false)).EventLastID);
            }
            finally
            {
                // No endpoint writes the syslog settings: the test's rows are all there are.
                Db(db => db.ServerSettings.RemoveRange(db.ServerSettings.Where(x => x.Key.StartsWith("Syslog"))));
            }
        }

        [Fact]
        public void TaskStatusFollowsItsSubtasks()
        {
            var (first, second, rejected) = (Agent(), Agent(), Agent(R.CLIENT_STATUS_REJECTED));
            ScanClientTask Task(TS status, params (Client client, TS status)[] subtasks) => new ScanClientTask
            {
                Status = status, CreationDate = DateTime.Now, StartDate = DateTime.Now,
                ClientTasks = subtasks.Select(s => new ClientinfoClientTask { ClientInfoID = s.client.ClientInfo.ID, Status = s.status }).ToList()
            };
            var running = Task(TS.Pending, (first, TS.Completed), (second, TS.InProcess));
            var onRejected = Task(TS.InProcess, (first, TS.Completed), (rejected, TS.Pending));
            var canceled = Task(TS.Canceled, (first, TS.Canceled));
            Db(db => db.Tasks.AddRange(running, onRejected, canceled));

            new TaskStatusUpdateJob().Do();

            using var db = new LogEntities(false);
            TS Status(ScanClientTask t) => db.Tasks.Single(x => x.ID == t.ID).Status;
            Assert.Equal(TS.InProcess, Status(running));
            Assert.Equal(TS.Completed, Status(onRejected));
            Assert.Equal(TS.CompleteError, db.ClientInfoClientTasks.Single(t => t.TaskID == onRejected.ID && t.ClientInfoID == rejected.ClientInfo.ID).Status);
            // A canceled task is final, though its canceled subtasks alone would make it completed.
            Assert.Equal(TS.Canceled, Status(canceled));
        }

        [Fact]
        public async Task ComponentAutoUpdateFetchesAsItsModeSaysAndItsWorkerIsRescheduledFromTheConsole()
        {
            var log = new NLog.Targets.MemoryTarget(Unique("log")) { Layout = "${message}" };
            NLog.LogManager.Configuration.AddRuleForAllLevels(log);
            NLog.LogManager.ReconfigExistingLoggers();
            using var web = LoopbackHttp.UpdateServer();
            var components = Configuration.Current.UpdatesConfig.Components;
            var component = new UpdateComponent { Name = UpdateComponentName.Modules, CheckPeriod = 15, Mode = ComponentUpdateMode.Disable, DestinationDir = "Modules", Url = web.Url };
            var service = server.Host.Services.GetServices<IHostedService>().OfType<WinService>().Single();
            var workers = (IList<ITimedWorker>)typeof(WinService).GetField("timedWorkers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            var manager = server.Host.Services.GetRequiredService<IUpdatesManager>();
            var job = new UpdatesJob(manager, component.Name);
            // The worker CreateWorkers makes for a configured component.
            var worker = new Server.TimedWorker(job, "Modules", component.CheckPeriod * 60);
            try
            {
                components.Add(component);
                workers.Add(worker);
                // the start caches the last update info of every configured component
                manager.Init();

                job.Do();
                Assert.Contains("Updates for component Modules is turned off", log.Logs);
                Assert.Empty(web.Requests);
                component.Mode = ComponentUpdateMode.UpdateOnly;
                job.Do();
                Assert.Equal(new[] { "LastVersion.xml" }, web.Requests);
                Assert.True(manager.CheckComponentsSemaphoreStatus());

                var body = Newtonsoft.Json.JsonConvert.SerializeObject(new UpdateComponent
                    { Name = UpdateComponentName.Modules, CheckPeriod = 5, Mode = ComponentUpdateMode.Auto, DestinationDir = "Modules", Url = web.Url });
                var answer = await server.Send(await server.Login(), HttpMethod.Put, "api/updates/settings", body);
                Assert.Equal("\"Update newCfg saved\"", await answer.Content.ReadAsStringAsync());
                Assert.Equal(5, components.Single(c => c.Name == UpdateComponentName.Modules).CheckPeriod);
                Assert.Contains("Reschedule timed worker Modules: new period 300", log.Logs);
                Assert.Contains("Worker Modules rescheduled", log.Logs);

                // the worker's tick downloads the modules now that the mode is Auto
                worker.OnTimeElapsed(null);
                foreach (string file in new[] { "LastVersion.xml", "a.bin", "b.bin" })
                    Assert.Equal(web.Files[file], File.ReadAllBytes(Path.Combine(server.DataFolder, "Modules", file)));
                var info = manager.GetAvailableUpdatesInfo().Single(i => i.ComponentName == UpdateComponentName.Modules);
                Assert.Equal((ComponentUpdateStatus.Updated, "2.1.0"), (info.Status, info.NewVersion));
            }
            finally
            {
                worker.Stop();
                workers.Remove(worker);
                components.RemoveAll(c => c.Name == UpdateComponentName.Modules);
                Configuration.Current.Save();
                NLog.LogManager.Configuration.RemoveTarget(log.Name);
                NLog.LogManager.ReconfigExistingLoggers();
            }
        }
    }
}
