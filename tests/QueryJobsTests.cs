using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Updates;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Console jobs that read agents' events as long operations, saved images, update management
    /// and the rescue settings.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class QueryJobsTests
    {
        private readonly DatabaseFixture server;

        public QueryJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Logs in an administrator of a new org unit below the default one: it may not see
        /// agents of the default unit.
        /// </summary>
        private async Task<AuthenticationHeaderValue> ChildUnitOperator()
        {
            string name = Unique("child");
            using (var db = new LogEntities(false))
            {
                db.Accounts.Add(new Account
                {
                    Name = name,
                    PasswordHash = DatabaseFixture.AdminHash,
                    OrganizationUnit = new OrganizationUnit { Name = Unique("unit"), ParentOrganizationUnit = db.GetDefaultUnit(), NewStorage = db.GetDefaultStorage() },
                    Roles = new List<Role> { db.Roles.Single(r => r.Name == EntitiesResources.NewAdminRoleName) }
                });
                db.SaveChanges();
            }
            return await server.Login(name);
        }

        private async Task<JToken> Track(AuthenticationHeaderValue session, string uri)
        {
            var response = await server.Send(session, HttpMethod.Get, uri);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Starts a long query, checks that its id cannot be taken again while its result waits,
        /// reads the result once finished and checks that it can be read only once.
        /// </summary>
        private async Task<JArray> LongOp(AuthenticationHeaderValue session, string start, string track, string tables = "")
        {
            var id = Guid.NewGuid();
            string body = $"{{{tables}\"LongOpID\":\"{id}\",\"FromId\":0,\"Count\":1000000}}";
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, start, body)).StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, (await server.Send(session, HttpMethod.Put, start, body)).StatusCode);

            var state = await Track(session, $"{track}/{id}");
            for (int i = 0; i < 100 && (int)state["State"] == (int)TrackedRequestOnServer.TrackedRequestState.trs_InProgress; i++)
            {
                await Task.Delay(100);
                state = await Track(session, $"{track}/{id}");
            }
            Assert.Equal((int)TrackedRequestOnServer.TrackedRequestState.trs_Finished, (int)state["State"]);
            Assert.Equal((int)TrackedRequestOnServer.TrackedRequestState.trs_NotFound, (int)(await Track(session, $"{track}/{id}"))["State"]);
            return (JArray)state["Result"]["$values"];
        }

        [Fact]
        public async Task EventsQueryGivesTheCallersVisibleEventsWithTheirDetails()
        {
            var agent = DatabaseFixture.AddAgent();
            Event settings, scan;
            string record = Unique("logon"), name = Unique("operator");
            using (var db = new LogEntities(false))
            {
                db.EventLogs.Add(new EventLog { ClientID = agent.ID, Channel = "Security", EventID = 4624, Level = "Information", OccurrenceTime = DateTime.UtcNow, Message = record });
                settings = new Event { ClientID = agent.ID, EventId = 1, Disc = "ChangingSettingsEvent", OccurrenceTime = DateTime.UtcNow, Message = Unique("settings") };
                scan = new Event { ClientID = agent.ID, EventId = 2, Disc = "VirusScanEvent", OccurrenceTime = DateTime.UtcNow, Message = Unique("scan") };
                db.Events.AddRange(settings, scan);
                db.SettingsEventsInfoes.Add(new SettingsEventExInfo { Event = settings, SettingName = "SettingsName", SettingValue = "Strict" });
                db.InfectedPaths.Add(new InfectedPath { Event = scan, Path = "C:\\Temp", InfectedFiles = new List<InfectedFile> { new InfectedFile { Name = "eicar.com", Virus = "EICAR-Test" } } });
                db.SaveChanges();
                // a rewritten row moves in the table; the pages keep the events' order
                settings.OccurrenceTime = settings.OccurrenceTime.AddMinutes(-1);
                db.SaveChanges();
            }
            DatabaseFixture.CreateAccount(name, DatabaseFixture.AdminHash, EntitiesResources.NewAdminRoleName);
            var session = await server.Login(name);
            // without a session the permission check answers before the action's own "no session id"
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(null, HttpMethod.Put, "api/events/filteredevents", $"{{\"LongOpID\":\"{Guid.NewGuid()}\"}}")).StatusCode);

            var events = (await LongOp(session, "api/events/filteredevents", "api/events/trackedop"))
                .Where(e => (string)e["ClientGUID"] == agent.GUID.ToString()).ToList();
            Assert.Equal(new[] { settings.Message, scan.Message }, events.Select(e => (string)e["Message"]));
            Assert.Equal("Strict", (string)events.Single(e => (string)e["Message"] == settings.Message)["PrintDesc"]);
            Assert.Equal("VirusScanEvent", (string)events.Single(e => (string)e["Message"] == scan.Message)["EventType"]);

            var infected = JArray.Parse(await (await server.Send(session, HttpMethod.Get, $"api/events/infected/{scan.ID}")).Content.ReadAsStringAsync());
            Assert.Equal("EICAR-Test", (string)infected.Single()["Virus"]);
            var details = JArray.Parse(await (await server.Send(session, HttpMethod.Get, $"api/events/settingseventexinfoes/{settings.ID}")).Content.ReadAsStringAsync());
            Assert.Equal("Strict", (string)details.Single()["SettingValue"]);

            var child = await ChildUnitOperator();
            Assert.DoesNotContain(await LongOp(child, "api/events/filteredevents", "api/events/trackedop"), e => (string)e["ClientGUID"] == agent.GUID.ToString());
            var denied = await server.Send(child, HttpMethod.Get, $"api/events/infected/{scan.ID}");
            Assert.Equal((HttpStatusCode.Forbidden, "access denied"), (denied.StatusCode, denied.ReasonPhrase));

            // integrated events: one list with the items of the chosen tables; the log-in is recorded by the security-events worker shortly
            const string all = "\"EventsTable\":true,\"SecurityEventsTable\":true,\"EventLogsTable\":true,";
            bool IsLogin(JToken e) => (string)e["EventAccountName"] == name && (int)e["Action"] == (int)SecurityEventAction.Login;
            var items = new JArray();
            for (int i = 0; i < 20 && !items.Any(IsLogin); i++, await Task.Delay(250))
                items = await LongOp(session, "api/events/integratedevents", "api/events/trackedop", all);
            Assert.Contains(items, IsLogin);
            Assert.Equal(new[] { settings.Message, scan.Message, record }.OrderBy(m => m),
                items.Where(e => (string)e["ClientGUID"] == agent.GUID.ToString()).Select(e => (string)e["Message"]).OrderBy(m => m));
            var logs = await LongOp(session, "api/events/integratedevents", "api/events/trackedop", "\"EventLogsTable\":true,");
            Assert.Contains(logs, e => (string)e["Message"] == record);
            Assert.All(logs, e => Assert.StartsWith(typeof(Entities.Domain.EventLog.FullEventLog).FullName + ",", (string)e["$type"]));
            Assert.DoesNotContain(await LongOp(child, "api/events/integratedevents", "api/events/trackedop", all), e => (string)e["ClientGUID"] == agent.GUID.ToString());

            // an aborted query is gone, whether or not it had finished
            var id = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/events/integratedevents", $"{{{all}\"LongOpID\":\"{id}\",\"FromId\":0,\"Count\":10}}")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Get, $"api/events/abortop/{id}")).StatusCode);
            Assert.Equal((int)TrackedRequestOnServer.TrackedRequestState.trs_NotFound, (int)(await Track(session, $"api/events/trackedop/{id}"))["State"]);
        }

        [Fact]
        public async Task EventLogQueryGivesTheCallersVisibleRecords()
        {
            var agent = DatabaseFixture.AddAgent();
            string message = Unique("logon"), later = Unique("logoff");
            using (var db = new LogEntities(false))
            {
                var first = new EventLog { ClientID = agent.ID, Channel = "Security", EventID = 4624, Level = "Information", OccurrenceTime = DateTime.UtcNow, TimeZoneBias = 180, Message = message };
                db.EventLogs.AddRange(first, new EventLog { ClientID = agent.ID, Channel = "Security", EventID = 4634, Level = "Information", OccurrenceTime = DateTime.UtcNow, Message = later });
                db.SaveChanges();
                // a rewritten row moves in the table; the pages keep the records' order
                first.OccurrenceTime = first.OccurrenceTime.AddMinutes(-1);
                db.SaveChanges();
            }
            var session = await server.Login();

            var records = (await LongOp(session, "api/eventlog/filter", "api/eventlog/TrackedOp")).Where(e => (string)e["ClientGUID"] == agent.GUID.ToString()).ToList();
            Assert.Equal(new[] { message, later }, records.Select(e => (string)e["Message"]));
            var record = records[0];
            Assert.Equal((agent.GUID.ToString(), agent.Name, 4624, 180), ((string)record["ClientGUID"], (string)record["ClientName"], (int)record["EventID"], (int)record["TimeZoneBias"]));
            Assert.DoesNotContain(await LongOp(await ChildUnitOperator(), "api/eventlog/filter", "api/eventlog/TrackedOp"), e => (string)e["Message"] == message);

            // an aborted query is gone, whether or not it had finished
            var id = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/eventlog/filter", $"{{\"LongOpID\":\"{id}\",\"FromId\":0,\"Count\":10}}")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Get, $"api/eventlog/AbortOp/{id}")).StatusCode);
            Assert.Equal((int)TrackedRequestOnServer.TrackedRequestState.trs_NotFound, (int)(await Track(session, $"api/eventlog/TrackedOp/{id}"))["State"]);
        }

        [Fact]
        public async Task SecurityLogQueryHoldsTheLogin()
        {
            string name = Unique("auditor");
            DatabaseFixture.CreateAccount(name, DatabaseFixture.AdminHash, EntitiesResources.NewAdminRoleName);
            await server.Login(name);
            await server.Login(name);
            var session = await server.Login(name);

            // the logins are recorded by the security-events worker within a second or so
            var logins = new List<JToken>();
            for (int i = 0; i < 20 && logins.Count < 3; i++, await Task.Delay(250))
                logins = (await LongOp(session, "api/secevent/filteredevents", "api/secevent/trackedop"))
                    .Where(e => (string)e["EventAccountName"] == name && (int)e["Action"] == (int)SecurityEventAction.Login).ToList();
            Assert.Equal(3, logins.Count);

            // a rewritten row moves in the table; the pages keep the events' order
            int oldest = logins.Min(e => (int)e["ID"]);
            using (var db = new LogEntities(false))
            {
                var rewritten = db.SecurityEvents.Single(e => e.ID == oldest);
                rewritten.OccurenceTime = rewritten.OccurenceTime.AddMinutes(-1);
                db.SaveChanges();
            }
            var ids = (await LongOp(session, "api/secevent/filteredevents", "api/secevent/trackedop")).Select(e => (int)e["ID"]).ToList();
            Assert.Contains(oldest, ids);
            Assert.Equal(ids.OrderBy(id => id), ids);

            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Get, $"api/secevent/abortop/{Guid.NewGuid()}")).StatusCode);
        }

        [Fact]
        public async Task SavedImageIsCreatedPinnedComparedAndDeleted()
        {
            var agent = DatabaseFixture.AddAgent();
            var session = await server.Login();
            string name = Unique("baseline");

            var noTarget = await server.Send(session, HttpMethod.Post, "api/savedImages/new", "{}");
            Assert.Equal((HttpStatusCode.BadRequest, "Error. TargetClientID is null"), (noTarget.StatusCode, noTarget.ReasonPhrase));
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/savedImages/new",
                $"{{\"TargetClientID\":{agent.ID},\"Image\":{{\"Name\":\"{name}\",\"Comment\":\"$CLIENT_NAME at $CREATION_TIME\"}}}}")).StatusCode);

            var image = JArray.Parse(await (await server.Send(session, HttpMethod.Get, "api/savedImages")).Content.ReadAsStringAsync())
                .Single(i => (string)i["Name"] == name);
            int imageId = (int)image["ID"];
            Assert.Equal(agent.Name + " at $CREATION_TIME", (string)image["Comment"]);
            using (var db = new LogEntities(false))
            {
                Assert.Equal(db.GetDefaultUnit().ID, (int)image["OrganizationUnitId"]);
                Assert.IsType<ProfileInfoTask>(db.ClientInfoClientTasks.Include(t => t.Task).Single(t => t.ClientInfoID == agent.ClientInfo.ID).Task);
            }

            async Task<JToken> TaskOf(SavedImagesTask.SavedImagesTaskType type) =>
                JArray.Parse(await (await server.Send(session, HttpMethod.Get, "api/savedImages/tasks")).Content.ReadAsStringAsync())
                    .Single(t => (int?)t["ImageID"] == imageId && (int)t["TaskType"] == (int)type);
            var create = await TaskOf(SavedImagesTask.SavedImagesTaskType.Create);
            Assert.Equal((agent.ID, (int)SavedImagesTask.ProgressStates.InProgress), ((int)create["TargetClientID"], (int)create["ProgressState"]));
            int createId = (int)create["ID"];
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/savedImages/tasks/pin", createId.ToString())).StatusCode);
            Assert.True((bool)(await TaskOf(SavedImagesTask.SavedImagesTaskType.Create))["Pinned"]);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/savedImages/tasks/unpin", createId.ToString())).StatusCode);
            Assert.False((bool)(await TaskOf(SavedImagesTask.SavedImagesTaskType.Create))["Pinned"]);

            // only the known clients the caller may modify get a compare task
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/savedImages/compare",
                $"{{\"Task\":{{\"ImageID\":{imageId}}},\"ClientIds\":[{agent.ID},999999]}}")).StatusCode);
            var compare = await TaskOf(SavedImagesTask.SavedImagesTaskType.Compare);
            Assert.Equal(agent.ID, (int)compare["TargetClientID"]);

            var inUse = await server.Send(session, HttpMethod.Delete, $"api/savedImages/{imageId}");
            Assert.Equal((HttpStatusCode.Conflict, "There are tasks that refers to this image"), (inUse.StatusCode, inUse.ReasonPhrase));
            foreach (var task in new[] { createId, (int)compare["ID"] })
                Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/savedImages/tasks/{task}")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/savedImages/{imageId}")).StatusCode);
            var gone = await server.Send(session, HttpMethod.Delete, $"api/savedImages/{imageId}");
            Assert.Equal((HttpStatusCode.NotFound, "SAVEDIMAGE_NOT_FOUND"), (gone.StatusCode, gone.ReasonPhrase));
        }

        [Fact]
        public async Task UpdateSettingsAreReadAndSetAndARequestedUpdateIsRecorded()
        {
            var components = Configuration.Current.UpdatesConfig.Components;
            var component = new UpdateComponent { Name = UpdateComponentName.AntiSpam, Mode = ComponentUpdateMode.Disable, CheckPeriod = 15, DestinationDir = "AntiSpam", Url = "http://127.0.0.1:9/" };
            lock (Configuration.LockObj)
                components.Add(component);
            try
            {
                // the start caches the last update info of every configured component
                server.Host.Services.GetRequiredService<IUpdatesManager>().Init();
                var session = await server.Login();

                var settings = JToken.Parse(await (await server.Send(session, HttpMethod.Get, "api/updates/Settings")).Content.ReadAsStringAsync());
                Assert.Equal(15, (int)settings["Components"].Single(c => (int)c["Name"] == (int)UpdateComponentName.AntiSpam)["CheckPeriod"]);

                string put = "{\"Name\":" + (int)UpdateComponentName.AntiSpam + ",\"CheckPeriod\":5,\"Mode\":0,\"DestinationDir\":\"AntiSpam\",\"Url\":\"http://127.0.0.1:9/\",\"AdditionalUrls\":[],\"Proxy\":{\"Enabled\":0,\"Url\":\"127.0.0.1\",\"Port\":9,\"Username\":\"proxy\",\"Password\":\"secret\"}}";
                Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/updates/settings", put)).StatusCode);
                settings = JToken.Parse(await (await server.Send(session, HttpMethod.Get, "api/updates/Settings")).Content.ReadAsStringAsync());
                Assert.Equal(5, (int)settings["Components"].Single(c => (int)c["Name"] == (int)UpdateComponentName.AntiSpam)["CheckPeriod"]);
                Assert.Contains("CheckPeriod=\"5\" Name=\"AntiSpam\"", File.ReadAllText(Path.Combine(server.DataFolder, "Server.xml")));
                var unknown = await server.Send(session, HttpMethod.Put, "api/updates/settings", put.Replace("\"Name\":" + (int)UpdateComponentName.AntiSpam, "\"Name\":" + (int)UpdateComponentName.BaseDelta));
                Assert.Equal((HttpStatusCode.NotFound, "Update settings for component BaseDelta not found"), (unknown.StatusCode, unknown.ReasonPhrase));

                Assert.Equal("true", await (await server.Send(session, HttpMethod.Get, "api/updates/SemaphoreStatus")).Content.ReadAsStringAsync());
                async Task<JToken> Update(HttpMethod method, string uri)
                {
                    var answer = await server.Send(session, method, uri, method == HttpMethod.Put ? ((int)UpdateComponentName.AntiSpam).ToString() : null);
                    Assert.Equal(("Updates requested", "true"), (answer.ReasonPhrase, await answer.Content.ReadAsStringAsync()));
                    var info = JArray.Parse(await (await server.Send(session, HttpMethod.Get, "api/updates/ActualInfo")).Content.ReadAsStringAsync())
                        .Single(i => (int)i["ComponentName"] == (int)UpdateComponentName.AntiSpam);
                    var history = JArray.Parse(await (await server.Send(session, HttpMethod.Get, "api/updates/History")).Content.ReadAsStringAsync());
                    Assert.Equal((int)info["Id"], (int)history.First(i => (int)i["ComponentName"] == (int)UpdateComponentName.AntiSpam)["Id"]);
                    return info;
                }
                // no update server answers: the utility's error is recorded as failed
                var failed = await Update(HttpMethod.Get, "api/updates/RequestUpdate/AntiSpam");
                Assert.Equal((int)ComponentUpdateStatus.Failed, (int)failed["Status"]);
                Assert.StartsWith("No update URL answered: http://127.0.0.1:9/", (string)failed["Message"]);

                using var web = LoopbackHttp.UpdateServer();
                components.Single(c => c.Name == UpdateComponentName.AntiSpam).Url = web.Url;
                string destination = Path.Combine(server.DataFolder, "AntiSpam");
                // a check fetches the module list alone, past the disabled proxy
                var check = await Update(HttpMethod.Get, "api/updates/RequestUpdate/AntiSpam");
                Assert.Equal(("2.1.0", (int)ComponentUpdateStatus.Unknown), ((string)check["NewVersion"], (int)check["Status"]));
                Assert.Equal(new[] { "LastVersion.xml" }, web.Requests);
                Assert.False(Directory.Exists(destination));
                var download = await Update(HttpMethod.Put, "api/updates/DownloadUpdate/AntiSpam");
                Assert.Equal(("2.1.0", (int)ComponentUpdateStatus.Updated, 4), ((string)download["NewVersion"], (int)download["Status"], (int)download["UpdatesSize"]));
                foreach (string file in new[] { "LastVersion.xml", "a.bin", "b.bin" })
                    Assert.Equal(web.Files[file], File.ReadAllBytes(Path.Combine(destination, file)));

                var notConfigured = await server.Send(session, HttpMethod.Put, "api/updates/DownloadUpdate/BaseDelta", ((int)UpdateComponentName.BaseDelta).ToString());
                Assert.Equal(("Component not found", "false"), (notConfigured.ReasonPhrase, await notConfigured.Content.ReadAsStringAsync()));
                Assert.Equal("false", await (await server.Send(session, HttpMethod.Put, "api/updates/InstallSC")).Content.ReadAsStringAsync());
            }
            finally
            {
                lock (Configuration.LockObj)
                {
                    components.RemoveAll(c => c.Name == UpdateComponentName.AntiSpam);
                    Configuration.Current.Save();
                }
            }
        }

        [Fact]
        public async Task RescueSettingsListTheConfiguredAddresses()
        {
            var rescue = Configuration.Current.RescueConfig.Components;
            Assert.Equal("[]", await (await server.Console.GetAsync("api/rescue")).Content.ReadAsStringAsync());
            lock (Configuration.LockObj)
                rescue.Add(new RescueAddress { Uri = "10.0.0.9", Port = 8443 });
            try
            {
                var response = await server.Console.GetAsync("api/rescue");
                Assert.Equal((HttpStatusCode.OK, "Send rescue server info"), (response.StatusCode, response.ReasonPhrase));
                var address = JArray.Parse(await response.Content.ReadAsStringAsync()).Single();
                Assert.Equal(("10.0.0.9", 8443), ((string)address["Uri"], (int)address["Port"]));
            }
            finally
            {
                lock (Configuration.LockObj)
                    rescue.Clear();
            }
        }
    }
}
