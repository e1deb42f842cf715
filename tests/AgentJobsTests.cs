using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Certificates;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// The agents' jobs, driven as an agent does: HTTPS on the agents' port with a client
    /// certificate the server's CA issued for the agent's Guid.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class AgentJobsTests
    {
        public AgentJobsTests(DatabaseFixture server)
        {
        }

        private static Task<HttpResponseMessage> Post(HttpClient agent, string uri, string json) =>
            agent.PostAsync(uri, new StringContent(json, Encoding.UTF8, "application/json"));

        private static string Event(string type, long id, string fields = "") =>
            $"{{\"Type\":\"{type}\",\"EventEntry\":{{\"EventId\":{id},\"OccurrenceTime\":\"2025-01-01T10:00:0{id % 10}Z\",\"Importance\":1{fields}}}}}";

        /// <summary>
        /// An agent on a Guid no Clients row holds passes the certificate check and is answered
        /// 404 AGENT_NOT_FOUND; a certificate for another Guid, or none, is refused.
        /// </summary>
        private static async Task AssertOthersAreTurnedAway(Guid agent, HttpMethod method, string uri, string json = null)
        {
            var unknown = Guid.NewGuid();
            using (var stranger = DatabaseFixture.Agent(unknown))
            {
                var answer = await stranger.SendAsync(new HttpRequestMessage(method, string.Format(uri, unknown))
                    { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") });
                Assert.Equal(HttpStatusCode.NotFound, answer.StatusCode);
                Assert.Equal("AGENT_NOT_FOUND", answer.ReasonPhrase);
            }
            foreach (var other in new Guid?[] { Guid.NewGuid(), null })
            {
                using var client = DatabaseFixture.Agent(other);
                var answer = await client.SendAsync(new HttpRequestMessage(method, string.Format(uri, agent))
                    { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") });
                Assert.Equal(HttpStatusCode.Unauthorized, answer.StatusCode);
            }
        }

        [Fact]
        public async Task PostedEventsAreStoredOnceInIdOrderWithTheirUploadsAndRuleCaches()
        {
            var agent = DatabaseFixture.AddAgent(ClientType.Agent);
            long uploadId;
            int ruleId;
            using (var db = new LogEntities(false))
            {
                // A unit of its own, so the rule watches this agent only.
                var unit = EntitiesRulesTests.AddUnit(db, db.GetDefaultUnit());
                db.Clients.Single(c => c.ID == agent.ID).OrganizationUnit = unit;
                var upload = db.Uploads.Add(new Upload { Type = UploadType.DLP_ShadowCopyUpload, UserGUID = agent.GUID, BackupFileName = "copy-1.bak", IsRelated = false }).Entity;
                var rule = new ProcessLaunchNameRule { ProcessName = "tool.exe" };
                db.Notifications.Add(new Notification
                {
                    Name = EntitiesRulesTests.Unique("launch"), IsActive = true, OrganizationUnit = unit, NotificationRule = rule,
                    SendPeriod = TimeSpan.FromDays(1), LastSendTime = DateTime.Now
                });
                db.SaveChanges();
                (uploadId, ruleId) = (upload.ID, rule.ID);
            }

            using var http = DatabaseFixture.Agent(agent.GUID);
            string launch = Event("ProcessLaunchEvent", 2, ",\"BinaryPath\":\"C:\\\\x\\\\TOOL.EXE\"");
            var answer = await Post(http, $"api/events/{agent.GUID}",
                $"[{launch},{Event("DlpFileEvent", 1, ",\"BackupFileName\":\"copy-1.bak\"")},{launch},{Event("DlpFileEvent", 0)}]");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal("200", await answer.Content.ReadAsStringAsync());

            // A repeated packet: only what continues the sequence is added.
            answer = await Post(http, $"api/events/{agent.GUID}", $"[{launch},{Event("DlpFileEvent", 3)}]");
            Assert.Equal("200", await answer.Content.ReadAsStringAsync());

            using (var db = new LogEntities(false))
            {
                var stored = db.Events.Include(e => e.Uploads).Where(e => e.ClientID == agent.ID).OrderBy(e => e.ID).ToList();
                Assert.Equal(new long[] { 1, 2, 3 }, stored.Select(e => e.EventId));
                Assert.Equal("DlpFileEvent", stored[0].Disc);
                Assert.Equal(uploadId, Assert.Single(stored[0].Uploads).ID);
                Assert.True(db.Uploads.Single(u => u.ID == uploadId).IsRelated);
                Assert.Equal(stored[1].ID, db.EventRuleCaches.Where(c => c.EventRule.ID == ruleId).Select(c => c.Event.ID).Single());
                Assert.Equal(3, db.Clients.Single(c => c.ID == agent.ID).LastEventID);
            }

            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Post, "api/events/{0}", "[]");
        }

        [Fact]
        public async Task PostedEventLogRecordsAreStored()
        {
            var agent = DatabaseFixture.AddAgent();
            using var http = DatabaseFixture.Agent(agent.GUID);
            var answer = await Post(http, $"api/eventlog/{agent.GUID}",
                "[{\"Channel\":\"Security\",\"ChannelID\":2,\"ProviderName\":\"Microsoft-Windows-Security-Auditing\",\"EventID\":4624," +
                "\"LevelID\":0,\"Level\":\"Information\",\"OccurrenceTime\":\"2025-01-01T10:00:00\",\"Message\":\"logon\"}]");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal("200", await answer.Content.ReadAsStringAsync());

            // An empty upload is answered 200 and writes nothing.
            Assert.Equal("200", await (await Post(http, $"api/eventlog/{agent.GUID}", "[]")).Content.ReadAsStringAsync());

            using (var db = new LogEntities(false))
            {
                var record = db.EventLogs.Single(e => e.ClientID == agent.ID);
                Assert.Equal((4624, "Security", "logon"), (record.EventID, record.Channel, record.Message));
            }

            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Post, "api/eventlog/{0}", "[]");
        }

        [Fact]
        public async Task AgentGetsItsSettingsWithLicenceServerAddressesAndCertificates()
        {
            var agent = DatabaseFixture.AddAgent(ClientType.Desktop);
            string name = EntitiesRulesTests.Unique("custom");
            int storageId;
            using (var db = new LogEntities(false))
            {
                var storage = new NewStorage
                {
                    Name = name, IsCustom = true, IsUsed = true, Created = DateTime.Now,
                    Data = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Storage><Aces /><Acls /><Settings>" +
                           "<Setting key=\"ServerTarget0\" type=\"2\" value=\"10.1.2.3\" client=\"1000\" />" +
                           "<Setting key=\"SwLicense\" type=\"2\" value=\"SW-KEY\" client=\"1\" />" +
                           "<Setting key=\"DlpLicense\" type=\"2\" value=\"DLP-KEY\" client=\"2\" />" +
                           "</Settings></Storage>"
                };
                var client = db.Clients.Include(c => c.ClientInfo).Single(c => c.ID == agent.ID);
                client.CustomNewStorage = storage;
                client.ClientInfo.StorageType = StorageType.CustomStorage;
                db.SaveChanges();
                storageId = storage.Id;
            }

            using var http = DatabaseFixture.Agent(agent.GUID);
            var answer = await http.GetAsync($"api/storage/agent/{agent.GUID}/{storageId}");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            var settings = XDocument.Parse((string)JObject.Parse(await answer.Content.ReadAsStringAsync())["Storage"])
                .Descendants("Setting").ToDictionary(s => (string)s.Attribute("key"), s => (string)s.Attribute("value"));

            var config = Configuration.Current;
            Assert.Equal(name, settings["SettingsName"]);
            Assert.Equal($"https://10.1.2.3:{config.Host.Port}/", settings["ServerTarget0"]);
            Assert.Equal("SW-KEY", settings["License"]);
            Assert.False(settings.ContainsKey("SwLicense") || settings.ContainsKey("DlpLicense"));
            Assert.Equal(config.UpdatesHost.Port.ToString(), settings["Enterprise.Client.Updates.Port"]);
            Assert.Equal("0", settings["EnableWebSocket"]);
            Assert.Equal(CertificatesManager.GetCaAsPemString(true), settings["Enterprise.Server.Cert"]);
            Assert.Equal(config.AccountPolicy.MinPasswordLength.ToString(), settings["MinPasswordLength"]);

            var missing = await http.GetAsync($"api/storage/agent/{agent.GUID}/999999");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Equal("STORAGE_NOT_FOUND", missing.ReasonPhrase);
            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Get, "api/storage/agent/{0}/" + storageId);
        }

        [Fact]
        public async Task LocalSettingsReportTurnsAPendingStateIntoOverride()
        {
            var agent = DatabaseFixture.AddAgent();
            using (var db = new LogEntities(false))
            {
                db.ClientInfoes.Single(i => i.Client.ID == agent.ID).ApplyState = ApplyStates.Pending.ToString();
                db.SaveChanges();
            }

            using var http = DatabaseFixture.Agent(agent.GUID);
            var answer = await Post(http, $"api/storage/localsettings/{agent.GUID}", "");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.Equal(0, (int)JObject.Parse(await answer.Content.ReadAsStringAsync())["Status"]);
            using (var db = new LogEntities(false))
                Assert.Equal(ApplyStates.Override.ToString(), db.ClientInfoes.Single(i => i.Client.ID == agent.ID).ApplyState);

            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Post, "api/storage/localsettings/{0}");
        }

        [Fact]
        public async Task AgentRenewsItsCertificateWhenAskedAndConfirmsIt()
        {
            var agent = DatabaseFixture.AddAgent();
            using (var db = new LogEntities(false))
            {
                db.ClientInfoes.Single(i => i.Client.ID == agent.ID).NeedCertRefresh = true;
                db.SaveChanges();
            }

            using var http = DatabaseFixture.Agent(agent.GUID);
            Assert.Equal("true", await http.GetStringAsync($"api/certificates/{agent.GUID}"));

            var info = JObject.Parse(await http.GetStringAsync($"api/certificates/generate/{agent.GUID}"));
            Assert.Equal(12, ((string)info["Password"]).Length);
            var certificate = CertificateStorage.LoadAsPem(
                new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes((string)info["Certificate"]))), (string)info["Password"]);
            Assert.Contains(agent.GUID.ToString(), certificate.Subject, StringComparison.OrdinalIgnoreCase);
            Assert.True(certificate.HasPrivateKey);

            // The agent confirms with its new certificate.
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true };
            handler.ClientCertificates.Add(certificate);
            using var renewed = new HttpClient(handler) { BaseAddress = http.BaseAddress };
            Assert.Equal(HttpStatusCode.OK, (await renewed.PutAsync($"api/certificates/{agent.GUID}/true", null)).StatusCode);
            Assert.Equal("false", await renewed.GetStringAsync($"api/certificates/{agent.GUID}"));
            using (var db = new LogEntities(false))
            {
                bool Logged() => db.SecurityEvents.Any(e => e.ClientName == agent.Name && e.Action == SecurityEventAction.CertStatusConfirmed);
                for (int i = 0; i < 50 && !Logged(); i++)
                    await Task.Delay(100);
                Assert.True(Logged());
            }

            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Get, "api/certificates/{0}");
            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Get, "api/certificates/generate/{0}");
            await AssertOthersAreTurnedAway(agent.GUID, HttpMethod.Put, "api/certificates/{0}/true");
        }
    }
}
