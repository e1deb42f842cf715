using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Certificates;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Console-operator jobs on storages, named groups, settings resubmission, certificates,
    /// agent-account links and the local-users catalogue, driven over HTTP.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class StorageCertificateJobsTests
    {
        private readonly DatabaseFixture server;

        public StorageCertificateJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static async Task<JToken> Json(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        private static void AssertStatus(HttpResponseMessage response, HttpStatusCode status, string reason)
        {
            Assert.Equal(status, response.StatusCode);
            Assert.Equal(reason, response.ReasonPhrase);
        }

        /// <summary>
        /// Waits for the security-events worker (1 s) to write a matching event.
        /// </summary>
        private static async Task<bool> SecurityEventLogged(Expression<Func<SecurityEvent, bool>> match)
        {
            for (int i = 0; i < 50; i++)
            {
                using (var db = new LogEntities(false))
                    if (db.SecurityEvents.Any(match))
                        return true;
                await Task.Delay(200);
            }
            return false;
        }

        [Fact]
        public async Task StoragesAreCreatedReadAndDeleted()
        {
            var session = await server.Login();
            string name = Unique("Strict");
            string body = $"{{\"Name\":\"{name}\",\"Aces\":[],\"Acls\":[],\"Settings\":[{{\"Key\":\"Heartbeat\",\"Type\":0,\"Value\":\"30\",\"ClientType\":1000}}]}}";
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/storage", body)).StatusCode);
            AssertStatus(await server.Send(session, HttpMethod.Post, "api/storage", body), HttpStatusCode.Conflict, "STORAGE_ALREADY_EXIST");

            var created = (await Json(await server.Send(session, HttpMethod.Get, "api/storage"))).Single(s => (string)s["Name"] == name);
            int id = (int)created["Id"];
            Assert.Contains(created["Settings"], s => (string)s["Key"] == "Heartbeat" && (string)s["Value"] == "30");
            Assert.Contains(await Json(await server.Send(session, HttpMethod.Get, "api/storage/extended")), s => (int)s["Id"] == id);
            Assert.Equal(name, (string)(await Json(await server.Send(session, HttpMethod.Get, $"api/storage/{id}")))["Name"]);
            Assert.Empty(await Json(await server.Send(session, HttpMethod.Get, $"api/storage/orgunits/{id}")));
            var custom = await server.Send(session, HttpMethod.Get, "api/storage/custom");
            if (custom.StatusCode == HttpStatusCode.OK)
                Assert.DoesNotContain(await Json(custom), s => (int)s["Id"] == id);
            else
                AssertStatus(custom, HttpStatusCode.NotFound, "STORAGE_NOT_FOUND");

            int defaultId = (int)await Json(await server.Send(session, HttpMethod.Get, "api/storage/defaultid"));
            var byDefault = await Json(await server.Send(session, HttpMethod.Get, "api/storage/default"));
            Assert.Equal(defaultId, (int)byDefault["Id"]);
            Assert.Equal(EntitiesResources.DefaultStorageName, (string)byDefault["Name"]);
            var withUnits = (await Json(await server.Send(session, HttpMethod.Get, "api/storage/withorgunits"))).Single(s => (int)s["Id"] == defaultId);
            Assert.Contains(withUnits["OrganizationUnits"], u => (string)u["Name"] == EntitiesResources.DefaultOrgUnitName);
            // The seeded default storage (Server.Default.xml) holds no ACE named Administrators.
            Assert.Equal(JTokenType.Null, (await Json(await server.Send(session, HttpMethod.Get, "api/storage/administratorsace"))).Type);

            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/storage/{id}")).StatusCode);
            AssertStatus(await server.Send(session, HttpMethod.Get, $"api/storage/{id}"), HttpStatusCode.NotFound, "STORAGE_NOT_FOUND");
            Assert.False((bool)(await Json(await server.Send(session, HttpMethod.Get, $"api/storage/extended/{id}")))["IsUsed"]);
            AssertStatus(await server.Send(session, HttpMethod.Get, "api/storage/999999"), HttpStatusCode.NotFound, "STORAGE_NOT_FOUND");
            AssertStatus(await server.Send(session, HttpMethod.Delete, "api/storage/999999"), HttpStatusCode.NotFound, "STORAGE_NOT_FOUND");
            // the default storage, which units fall back to, is not deleted
            AssertStatus(await server.Send(session, HttpMethod.Delete, $"api/storage/{defaultId}"), HttpStatusCode.BadRequest, "FORBIDDEN_ACTION");
            Assert.Equal(defaultId, (int)await Json(await server.Send(session, HttpMethod.Get, "api/storage/defaultid")));
            Assert.True(await SecurityEventLogged(e => e.Action == SecurityEventAction.SettingsDeleted && e.SettingsName == name));
        }

        private static string GroupXml(string name) =>
            $"<Storage><Aces/><Acls/><NamedGroups><NamedGroup><Id>1</Id><Name>{name}</Name></NamedGroup></NamedGroups></Storage>";

        [Fact]
        public async Task NamedGroupsAreCreatedUpdatedAndDeleted()
        {
            var session = await server.Login();
            string name = Unique("G"), renamed = Unique("H");
            var create = new JObject { ["Data"] = GroupXml(name) }.ToString();
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/storage/createnewgroup", create)).StatusCode);

            var group = (await Json(await server.Send(session, HttpMethod.Get, "api/storage/groups"))).Single(g => (string)g["Name"] == name);
            int id = (int)group["Id"];
            var update = new JObject { ["Id"] = id, ["Data"] = GroupXml(renamed) }.ToString();
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/storage/updategroup", update)).StatusCode);
            Assert.Equal(renamed, (string)(await Json(await server.Send(session, HttpMethod.Get, $"api/storage/groups/{id}")))["Name"]);

            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/storage/deletegroup/{id}")).StatusCode);
            AssertStatus(await server.Send(session, HttpMethod.Get, $"api/storage/groups/{id}"), HttpStatusCode.NotFound, "GROUP_NOT_FOUND");
            AssertStatus(await server.Send(session, HttpMethod.Delete, "api/storage/deletegroup/999999"), HttpStatusCode.NotFound, "GROUP_NOT_FOUND");
        }

        [Fact]
        public async Task ResubmitMovesOverriddenDesktopAgentsToApplied()
        {
            var session = await server.Login();
            var desktop = DatabaseFixture.AddAgent(ClientType.Desktop);
            var other = DatabaseFixture.AddAgent(ClientType.Defender);
            using (var db = new LogEntities(false))
            {
                foreach (var info in db.ClientInfoes.Where(i => i.Client.ID == desktop.ID || i.Client.ID == other.ID))
                    info.ApplyState = ApplyStates.Override.ToString();
                db.SaveChanges();
            }

            var response = await server.Send(session, HttpMethod.Put, "api/storage/resubmit", $"[{desktop.ID},{other.ID}]");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            using (var db = new LogEntities(false))
            {
                // The alias names print as the APPLY_STATE_* names they stand for.
                Assert.Equal("APPLY_STATE_OK", db.Clients.Include(c => c.ClientInfo).Single(c => c.ID == desktop.ID).ClientInfo.ApplyState);
                Assert.Equal("APPLY_STATE_CHANGED", db.Clients.Include(c => c.ClientInfo).Single(c => c.ID == other.ID).ClientInfo.ApplyState);
            }
            Assert.True(await SecurityEventLogged(e => e.Action == SecurityEventAction.SettingsResubmitted && e.ClientName == desktop.Name));
            AssertStatus(await server.Send(session, HttpMethod.Put, "api/storage/resubmit", "[]"), HttpStatusCode.NotFound, "AGENT_NOT_FOUND");
        }

        [Fact]
        public async Task MarkedAgentIsToldToRefreshItsCertificate()
        {
            var session = await server.Login();
            var agent = DatabaseFixture.AddAgent();
            using var client = DatabaseFixture.Agent(agent.GUID);
            Assert.False((bool)await Json(await client.GetAsync($"api/certificates/{agent.GUID}")));

            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/certificates", $"[{agent.ID}]")).StatusCode);
            Assert.True((bool)await Json(await client.GetAsync($"api/certificates/{agent.GUID}")));
            Assert.True(await SecurityEventLogged(e => e.Action == SecurityEventAction.CertChanged && e.ClientName == agent.Name));
            AssertStatus(await server.Send(session, HttpMethod.Put, "api/certificates", "[]"), HttpStatusCode.NotFound, "AGENT_NOT_FOUND");
        }

        [Fact]
        public async Task NewCaIsGeneratedShownAndClearedAgain()
        {
            var session = await server.Login();
            string caName = CertificatesManager.GetCaCertificateName(true);
            string caPem = (string)(await Json(await server.Send(session, HttpMethod.Get, "api/certificates/ca")))["Certificate"];
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", caPem);
            AssertStatus(await server.Send(session, HttpMethod.Get, "api/certificates/canew"), HttpStatusCode.NotFound, "CERTIFICATE NOT FOUND");
            Assert.False((bool)await Json(await server.Send(session, HttpMethod.Get, "api/certificates/IsCaChangeRequired")));
            // On Linux the machine's root store is the system trust: no CA there has a private key.
            var caList = await Json(await server.Send(session, HttpMethod.Get, "api/certificates/calist"));
            if (!OperatingSystem.IsWindows())
                Assert.Empty(caList);
            AssertStatus(await server.Send(session, HttpMethod.Put, "api/certificates/selectca/0123456789ABCDEF"), HttpStatusCode.NotFound, "CERTIFICATE NOT FOUND");

            var agent = DatabaseFixture.AddAgent();
            try
            {
                var generated = await server.Send(session, HttpMethod.Post, "api/certificates/gennewca");
                Assert.Equal(HttpStatusCode.Accepted, generated.StatusCode);
                string thumbprint = (string)JToken.Parse(await generated.Content.ReadAsStringAsync());
                Assert.Equal(thumbprint, CertificatesManager.GetCaCertificate(false).Thumbprint);
                string newPem = (string)(await Json(await server.Send(session, HttpMethod.Get, "api/certificates/canew")))["Certificate"];
                Assert.NotEqual(caPem, newPem);
                Assert.True(File.Exists(Path.Combine(server.DataFolder, "ca_new.pem")));
                // Agents' certificates are now issued by the new CA and accepted.
                using (var client = DatabaseFixture.Agent(agent.GUID))
                    Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"api/certificates/{agent.GUID}")).StatusCode);

                // Keeping the current CA and naming no new CA clears the new one.
                Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, $"api/certificates/selectca/{caName}")).StatusCode);
                AssertStatus(await server.Send(session, HttpMethod.Get, "api/certificates/canew"), HttpStatusCode.NotFound, "CERTIFICATE NOT FOUND");
                Assert.False(File.Exists(Path.Combine(server.DataFolder, "ca_new.pem")));
            }
            finally
            {
                if (Configuration.Current.CaNewCertificate != null)
                    CertificatesManager.ClearCaNew();
            }
            Assert.Equal(caPem, (string)(await Json(await server.Send(session, HttpMethod.Get, "api/certificates/ca")))["Certificate"]);
            using (var client = DatabaseFixture.Agent(agent.GUID))
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"api/certificates/{agent.GUID}")).StatusCode);
        }

        [Fact]
        public async Task StartPromotesThePreparedCaWhenTheCaFileIsGoneAndKeepsIt()
        {
            var session = await server.Login();
            Assert.Equal(HttpStatusCode.Accepted, (await server.Send(session, HttpMethod.Post, "api/certificates/gennewca")).StatusCode);
            string newPem = (string)(await Json(await server.Send(session, HttpMethod.Get, "api/certificates/canew")))["Certificate"];
            var agent = DatabaseFixture.AddAgent();
            using var client = DatabaseFixture.Agent(agent.GUID);

            File.Delete(Path.Combine(server.DataFolder, "ca.pem"));
            CertificatesManager.CheckCertificatesChain();
            CertificatesManager.CheckCertificatesChain();
            Assert.Equal(newPem, (string)(await Json(await server.Send(session, HttpMethod.Get, "api/certificates/ca")))["Certificate"]);
            Assert.False(File.Exists(Path.Combine(server.DataFolder, "ca_new.pem")));
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"api/certificates/{agent.GUID}")).StatusCode);
        }

        [Fact]
        public async Task AgentsAreLinkedToConsoleAccounts()
        {
            var session = await server.Login();
            var first = DatabaseFixture.AddAgent();
            var second = DatabaseFixture.AddAgent();
            string name = Unique("linked");
            DatabaseFixture.CreateAccount(name, "h1", EntitiesResources.NewAdminRoleName);
            int accountId;
            using (var db = new LogEntities(false))
                accountId = db.Accounts.Single(a => a.Name == name).ID;

            string Links(int[] add, int[] remove) => new JObject { ["Id"] = accountId, ["toAddId"] = new JArray(add), ["toRemoveId"] = new JArray(remove) }.ToString();
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/clientaccounts/updateforaccount", Links(new[] { first.ID, second.ID }, new int[0]))).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/clientaccounts/updateforaccount", Links(new int[0], new[] { first.ID }))).StatusCode);
            var linked = await Json(await server.Send(session, HttpMethod.Get, $"api/clientaccounts/{accountId}"));
            Assert.Equal(new[] { second.GUID }, linked.Select(c => (Guid)c["GUID"]));

            var unknown = await server.Send(session, HttpMethod.Put, "api/clientaccounts/updateforaccount", "{\"Id\":999999,\"toAddId\":[],\"toRemoveId\":[]}");
            AssertStatus(unknown, HttpStatusCode.NotFound, "ACCOUNT_NOT_EXIST");
            Assert.Equal(999999, (int)JToken.Parse(await unknown.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task LocalUsersCatalogueListsTheUsersAgentsReported()
        {
            var session = await server.Login();
            var agent = DatabaseFixture.AddAgent();
            using (var client = DatabaseFixture.Agent(agent.GUID))
            {
                var users = new JArray(
                    new JObject { ["ComputerSID"] = "S-1-5-21-1", ["SamAccountName"] = "zoe", ["UserDisplayName"] = "Zoe", ["UserSID"] = "S-1-5-21-1-1001" },
                    new JObject { ["ComputerSID"] = "S-1-5-21-1", ["SamAccountName"] = "adam", ["UserDisplayName"] = "Adam", ["UserSID"] = "S-1-5-21-1-1002" });
                var posted = await client.PostAsync($"api/windowsaccounts/updatelocalusers/{agent.GUID}",
                    new StringContent(users.ToString(), System.Text.Encoding.UTF8, "application/json"));
                Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
            }

            var byClient = await Json(await server.Send(session, HttpMethod.Get, $"api/windowsaccounts/getlocalusersbyclient/{agent.GUID}"));
            Assert.Equal(new[] { "adam", "zoe" }, byClient.Select(u => (string)u["SamAccountName"]));
            var all = await Json(await server.Send(session, HttpMethod.Get, "api/windowsaccounts/getlocalusers"));
            Assert.Contains(all, u => (string)u["UserSID"] == "S-1-5-21-1-1002" && (string)u["Client"]?["GUID"] == agent.GUID.ToString());
            var unknown = await server.Send(session, HttpMethod.Get, "api/windowsaccounts/getlocaluser/nohost/S-1-0");
            Assert.Equal((HttpStatusCode.OK, "null"), (unknown.StatusCode, await unknown.Content.ReadAsStringAsync()));
        }
    }
}
