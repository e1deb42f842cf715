using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Cryptography.TOTP;
using ElvaLor.Enterprise.Entities;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// The console operator's org unit jobs over HTTP: units, contiguous groups and
    /// unlock codes.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class OrgUnitJobsTests
    {
        private readonly DatabaseFixture server;

        public OrgUnitJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);

        private static int DefaultUnitId()
        {
            using var db = new LogEntities(false);
            return db.GetDefaultUnit().ID;
        }

        /// <summary>
        /// A used storage, made through POST api/storage, holding the given settings for working
        /// clients; gives its id.
        /// </summary>
        private async Task<int> NewStorage(AuthenticationHeaderValue session, params (string Key, int Type, string Value)[] settings)
        {
            string name = Unique("policy");
            var body = new JObject
            {
                ["Name"] = name,
                ["IsUsed"] = true,
                ["Settings"] = new JArray(settings.Select(s => new JObject
                    { ["Key"] = s.Key, ["Type"] = s.Type, ["Value"] = s.Value, ["ClientType"] = (int)ClientType.WorkingClient }))
            };
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/storage", body.ToString())).StatusCode);
            using var db = new LogEntities(false);
            return db.ActualStorages.Single(s => s.Name == name).Id;
        }

        /// <summary>
        /// Creates a unit under the caller's unit through POST api/orgunit and gives its id.
        /// </summary>
        private async Task<int> NewUnit(AuthenticationHeaderValue session, string name, int storageId)
        {
            var created = await server.Send(session, HttpMethod.Post, "api/orgunit", $"{{\"Name\":\"{name}\",\"Storage\":{{\"Id\":{storageId}}}}}");
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            var unit = JToken.Parse(await (await server.Send(session, HttpMethod.Get, "api/orgunit/" + name)).Content.ReadAsStringAsync());
            return (int)unit["ID"];
        }

        private async Task<JToken> Json(AuthenticationHeaderValue session, string uri)
        {
            var response = await server.Send(session, HttpMethod.Get, uri);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The object a {"$ref":..} stands for (PreserveReferencesHandling.Objects).
        /// </summary>
        private static JToken Deref(JToken root, JToken token) =>
            token?["$ref"] is JToken id ? ((JContainer)root).DescendantsAndSelf().OfType<JObject>().First(o => (string)o["$id"] == (string)id) : token;

        [Fact]
        public async Task OrgUnitsAreCreatedReadChangedMovedAndDeletedWithoutCycles()
        {
            var session = await server.Login();
            int defaultId = DefaultUnitId();
            int storageId = (int)await Json(session, "api/storage/defaultid");
            string a = Unique("ou-a"), b = Unique("ou-b");
            int aId = await NewUnit(session, a, storageId);
            int bId = await NewUnit(session, b, storageId);

            var byName = await Json(session, "api/orgunit/" + a);
            Assert.Equal(defaultId, (int)Deref(byName, byName["ParentOrganizationUnit"])["ID"]);
            Assert.Equal(a, (string)(await Json(session, $"api/orgunit/{aId}"))["Name"]);
            Assert.Equal(EntitiesResources.DefaultOrgUnitName, (string)(await Json(session, "api/orgunit/default"))["Name"]);
            var tree = await Json(session, "api/orgunit");
            Assert.Subset(tree.Select(u => (string)Deref(tree, u)["Name"]).ToHashSet(), new HashSet<string> { a, b, EntitiesResources.DefaultOrgUnitName });

            // harmless mistakes on create
            var duplicate = await server.Send(session, HttpMethod.Post, "api/orgunit", $"{{\"Name\":\"{a}\",\"Storage\":{{\"Id\":{storageId}}}}}");
            Assert.Equal(HttpStatusCode.NotModified, duplicate.StatusCode);
            Assert.Equal("ORGUNIT_ALREADY_EXIST", duplicate.ReasonPhrase);
            var noStorage = await server.Send(session, HttpMethod.Post, "api/orgunit", $"{{\"Name\":\"{Unique("ou-c")}\",\"Storage\":{{\"Id\":999999}}}}");
            Assert.Equal(HttpStatusCode.NotFound, noStorage.StatusCode);
            Assert.Equal("STORAGE_NOT_FOUND", noStorage.ReasonPhrase);

            // rename A and give it other settings
            int otherStorageId = await NewStorage(session, ("HeartbeatPeriod", (int)SettingType.Int32, "30"));
            string renamed = Unique("ou-a2");
            var put = await server.Send(session, HttpMethod.Put, "api/orgunit", $"{{\"ID\":{aId},\"Name\":\"{renamed}\",\"Storage\":{{\"Id\":{otherStorageId}}}}}");
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            var changed = await Json(session, $"api/orgunit/{aId}");
            Assert.Equal(renamed, (string)changed["Name"]);
            Assert.Equal(otherStorageId, (int)Deref(changed, changed["NewStorage"])["Id"]);

            // what A holds: a used and an unused client, an account with a session, a removed account, a contact; B: an account with a session
            var client = DatabaseFixture.AddAgent();
            var unused = DatabaseFixture.AddAgent();
            string accountA = Unique("acc-a"), accountB = Unique("acc-b"), removed = Unique("acc-r");
            int contactId;
            using (var db = new LogEntities(false))
            {
                var unitA = db.OrganizationUnits.Single(u => u.ID == aId);
                db.Clients.Single(c => c.ID == client.ID).OrganizationUnit = unitA;
                var unusedClient = db.Clients.Single(c => c.ID == unused.ID);
                (unusedClient.OrganizationUnit, unusedClient.IsUsed) = (unitA, false);
                var contact = new Contact { Name = Unique("contact"), Mail = "ops@example.test", OrganizationUnit = unitA };
                db.Contacts.Add(contact);
                foreach (var (account, unit) in new[] { (accountA, unitA), (removed, unitA), (accountB, db.OrganizationUnits.Single(u => u.ID == bId)) })
                {
                    DatabaseFixture.CreateAccount(account, DatabaseFixture.AdminHash, EntitiesResources.NewAdminRoleName);
                    db.Accounts.Single(c => c.Name == account).OrganizationUnit = unit;
                }
                db.Accounts.Single(c => c.Name == removed).RemovalTime = DateTime.Now;
                db.SaveChanges();
                contactId = contact.ID;
            }
            var sessionA = await server.Login(accountA, DatabaseFixture.AdminHash);
            var sessionB = await server.Login(accountB, DatabaseFixture.AdminHash);
            var extended = await Json(session, "api/orgunit/extended");
            var extendedA = extended.Select(u => Deref(extended, u)).Single(u => (int)u["ID"] == aId);
            Assert.Equal(new[] { client.ID }, extendedA["Clients"].Select(c => (int)Deref(extended, c)["ID"]));
            Assert.Equal(otherStorageId, (int)Deref(extended, extendedA["Storage"])["Id"]);

            // B under A (B's account loses its session); then neither A under B, A under itself nor the default unit under B
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, $"api/orgunit/orgs/{aId}", $"[{bId}]")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(sessionB, HttpMethod.Get, "api/orgunit/default")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await server.Send(sessionA, HttpMethod.Get, "api/orgunit/default")).StatusCode);
            foreach (var (target, moved) in new[] { (bId, aId), (aId, aId), (bId, defaultId) })
            {
                var cyclic = await server.Send(session, HttpMethod.Put, $"api/orgunit/orgs/{target}", $"[{moved}]");
                Assert.Equal(HttpStatusCode.BadRequest, cyclic.StatusCode);
                Assert.Equal("CYCLIC_MOVING", cyclic.ReasonPhrase);
            }

            // A's log-in event names A and is stored by the security-events worker; let it land first
            for (int i = 0; i < 20; i++, await Task.Delay(250))
                using (var db = new LogEntities(false))
                    if (db.SecurityEvents.Any(e => e.OrganizationUnitId == aId && e.Action == SecurityEventAction.Login))
                        break;
            var ownUnit = await server.Send(session, HttpMethod.Delete, $"api/orgunit/{defaultId}");
            Assert.Equal("ACCESS_DENIED", ownUnit.ReasonPhrase);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/orgunit/{aId}")).StatusCode);
            var gone = await server.Send(session, HttpMethod.Get, $"api/orgunit/{aId}");
            Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
            Assert.Equal("ORGUNIT_NOT_FOUND", gone.ReasonPhrase);
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(sessionA, HttpMethod.Get, "api/orgunit/default")).StatusCode);

            using (var db = new LogEntities(false))
            {
                Assert.Equal(defaultId, db.OrganizationUnits.Include(u => u.ParentOrganizationUnit).Single(u => u.ID == bId).ParentOrganizationUnit.ID);
                Assert.Equal(defaultId, db.Clients.Include(c => c.OrganizationUnit).Single(c => c.ID == client.ID).OrganizationUnit.ID);
                foreach (string account in new[] { accountA, removed })
                    Assert.Equal(defaultId, db.Accounts.Include(c => c.OrganizationUnit).Single(c => c.Name == account).OrganizationUnit.ID);
                Assert.Equal(defaultId, db.Contacts.Include(c => c.OrganizationUnit).Single(c => c.ID == contactId).OrganizationUnit.ID);

                // no unit is its own ancestor; the default unit is a root
                var units = db.OrganizationUnits.Include(u => u.ParentOrganizationUnit).ToList();
                Assert.Null(units.Single(u => u.ID == defaultId).ParentOrganizationUnit);
                foreach (var unit in units)
                {
                    var seen = new HashSet<int>();
                    for (var up = unit; up != null; up = up.ParentOrganizationUnit)
                        Assert.True(seen.Add(up.ID), $"unit {unit.ID} is its own ancestor");
                }
            }
        }

        [Fact]
        public async Task ContiguousGroupsArePutListedRenamedAndRemoved()
        {
            var session = await server.Login();
            int defaultId = DefaultUnitId();
            int unitId = await NewUnit(session, Unique("ou-g"), (int)await Json(session, "api/storage/defaultid"));
            string name = Unique("group");

            var put = await server.Send(session, HttpMethod.Put, "api/orgunit/putcontiguous",
                $"[{{\"ID\":0,\"Name\":\"{name}\",\"Units\":[{{\"ID\":{defaultId}}},{{\"ID\":{unitId}}}]}}]");
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            var groups = await Json(session, "api/orgunit/getcontiguous");
            var group = groups.Single(g => (string)g["Name"] == name);
            Assert.True((bool)group["UserEditable"]);
            Assert.Equal(new[] { defaultId, unitId }, group["Units"].Select(u => (int)Deref(groups, u)["ID"]).OrderBy(i => i));

            string renamed = Unique("group2");
            put = await server.Send(session, HttpMethod.Put, "api/orgunit/putcontiguous",
                $"[{{\"ID\":{group["ID"]},\"Name\":\"{renamed}\",\"Units\":[{{\"ID\":{unitId}}}]}}]");
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            groups = await Json(session, "api/orgunit/getcontiguous");
            group = groups.Single(g => (string)g["ID"] == (string)group["ID"]);
            Assert.Equal(renamed, (string)group["Name"]);
            Assert.Equal(new[] { unitId }, group["Units"].Select(u => (int)Deref(groups, u)["ID"]));

            // harmless mistake: an unknown group id is skipped; the group left out is deleted
            put = await server.Send(session, HttpMethod.Put, "api/orgunit/putcontiguous", "[{\"ID\":999999,\"Name\":\"none\",\"Units\":[]}]");
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            groups = await Json(session, "api/orgunit/getcontiguous");
            Assert.DoesNotContain(groups, g => (string)g["Name"] == renamed || (int)g["ID"] == 999999);
            using var db = new LogEntities(false);
            Assert.Null(db.OrganizationUnits.Include(u => u.ContiguousGroup).Single(u => u.ID == unitId).ContiguousGroup);
        }

        [Fact]
        public async Task UnlockCodesAndOneTimePasswordsComeFromTheUnitsTotpKey()
        {
            var session = await server.Login();
            string key = new NewTOTPGenerator().GenerateTOTPKey();
            string name = Unique("ou-totp");
            int unitId = await NewUnit(session, name, await NewStorage(session,
                (EntitiesResources.TOTPKey, (int)SettingType.String, key), (EntitiesResources.TOTPEnable, (int)SettingType.Int32, "1")));

            var first = await Json(session, $"api/orgunit/{unitId}/unlockCode/3600");
            var second = await Json(session, $"api/orgunit/{unitId}/unlockCode/3600");
            var expected = new NewTOTPGenerator().GenerateTOTP(key, 3600, ((DateTime)first["ValidTo"]).AddSeconds(-1));
            Assert.Equal(expected.Code, (string)first["Code"]);
            Assert.Equal((string)first["Code"], (string)second["Code"]);
            Assert.Equal((string)first["Code"], (string)(await Json(session, $"api/orgunit/{name}/unlockCode/3600"))["Code"]);
            Assert.Equal((string)first["Code"], (string)(await Json(session, $"api/orgunit/totp?id={unitId}&timeInterval=3600"))["Code"]);
            var kbd = await Json(session, $"api/orgunit/totp?id={unitId}&timeInterval=3600&forKbd=1");
            Assert.Equal(new KbdTOTPGenerator().GenerateTOTP(key, 3600, ((DateTime)kbd["ValidTo"]).AddSeconds(-1)).Code, (string)kbd["Code"]);

            // harmless mistakes: an unknown unit; a unit whose settings hold no key
            foreach (var uri in new[] { "api/orgunit/999999/unlockCode/30", "api/orgunit/totp?id=999999&timeInterval=30" })
            {
                var unknown = await server.Send(session, HttpMethod.Get, uri);
                Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
                Assert.Equal("ORGUNIT_NOT_FOUND", unknown.ReasonPhrase);
            }
            int keyless = await NewUnit(session, Unique("ou-nokey"), await NewStorage(session, (EntitiesResources.TOTPEnable, (int)SettingType.Int32, "1")));
            foreach (var uri in new[] { $"api/orgunit/{keyless}/unlockCode/30", $"api/orgunit/totp?id={keyless}&timeInterval=30" })
                Assert.Equal("WRONG_KEY", (await server.Send(session, HttpMethod.Get, uri)).ReasonPhrase);
        }
    }
}
