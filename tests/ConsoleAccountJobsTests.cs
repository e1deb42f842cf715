using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// The console operator's account jobs over HTTP: log-in and sessions (J01), managing accounts
    /// (J02), changing one's own password and token (J03), reading one's profile (J04).
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ConsoleAccountJobsTests
    {
        private readonly DatabaseFixture server;

        public ConsoleAccountJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => EntitiesRulesTests.Unique(prefix);

        private static string Hash(string password) => Sha256Hasher.GetSaltyPasswordHash(password);

        private static string NewObserver(string prefix, out string hash)
        {
            string name = Unique(prefix);
            hash = Hash(name);
            DatabaseFixture.CreateAccount(name, hash, EntitiesResources.ObserverRoleName);
            return name;
        }

        private Task<HttpResponseMessage> LogIn(string name, string hash)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/console/getsessionid");
            request.Headers.Authorization = DatabaseFixture.Basic(name, hash);
            return server.Console.SendAsync(request);
        }

        private static void Refused(HttpResponseMessage response, HttpStatusCode status, string reason)
        {
            Assert.Equal(status, response.StatusCode);
            Assert.Equal(reason, response.ReasonPhrase);
        }

        private static Account Stored(string name)
        {
            using var db = new LogEntities(false);
            return db.Accounts.Include(a => a.Roles).Include(a => a.OrganizationUnit).Include(a => a.WindowsAccounts)
                .Include(a => a.Sessions).Single(a => a.Name == name);
        }

        private static async Task<SecurityEvent> StoredEvent(Func<SecurityEvent, bool> match)
        {
            for (int i = 0; i < 50; i++)
            {
                using (var db = new LogEntities(false))
                {
                    var found = db.SecurityEvents.AsNoTracking().AsEnumerable().LastOrDefault(match);
                    if (found != null)
                        return found;
                }
                await Task.Delay(100);
            }
            return null;
        }

        private static void SetLastRequest(Guid sessionId, DateTime time)
        {
            using var db = new LogEntities(false);
            db.Sessions.Single(s => s.SessionId == sessionId).LastRequestTime = time;
            db.SaveChanges();
        }

        [Fact]
        public async Task J01_LoginKeepsOneSessionPerAccountRefusesAndLocksBadCredentialsAndIdleSessionsEnd()
        {
            var answer = await LogIn(DatabaseFixture.AdminName, DatabaseFixture.AdminHash);
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            var info = JObject.Parse(await answer.Content.ReadAsStringAsync());
            Assert.Equal(DatabaseFixture.AdminName, (string)info["Username"]);
            Assert.Contains((int)RolePermissions.ActAllow, info["Permissions"].Values<int>());
            var first = new SessionAuthHeaderHelper().Generate(Guid.Parse((string)info["SessionId"]));

            var second = await server.Login();
            var sessionId = (Guid)new SessionAuthHeaderHelper().Parse(second);
            Assert.Equal(sessionId, Stored(DatabaseFixture.AdminName).Sessions.Single().SessionId);
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(first, HttpMethod.Put, "api/console/heartbeat")).StatusCode);

            // The heartbeat keeps a session the worker would otherwise end as idle.
            SetLastRequest(sessionId, DateTime.Now.AddMinutes(-5));
            Assert.Equal(HttpStatusCode.OK, (await server.Send(second, HttpMethod.Put, "api/console/heartbeat")).StatusCode);
            new SessionStatusUpdateJob().Do();
            Assert.Single(Stored(DatabaseFixture.AdminName).Sessions);

            SetLastRequest(sessionId, DateTime.Now.AddMinutes(-3));
            new SessionStatusUpdateJob().Do();
            Assert.Empty(Stored(DatabaseFixture.AdminName).Sessions);
            string sessionHash = new Sha256Hasher().Hash(sessionId);
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.SessionEnd && e.SessionIDHash == sessionHash));
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(second, HttpMethod.Put, "api/console/heartbeat")).StatusCode);

            Refused(await LogIn(Unique("nobody"), "h"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");

            string name = NewObserver("j01", out string hash);
            var saved = Configuration.Current.AccountPolicy;
            try
            {
                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { PasswordAttempts = 2, LockForSeconds = -1 };
                Refused(await LogIn(name, "wrong"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");
                Assert.Equal(1, Stored(name).WrongPasswordAttempts);
                Refused(await LogIn(name, "wrong"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");
                Assert.True(Stored(name).IsLocked);
                Refused(await LogIn(name, hash), HttpStatusCode.Unauthorized, "ACCOUNT_LOCKED");
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.Unauthorize && e.EventAccountName == name && e.UnauthCause == UnauthorizeCause.WrongPassword));
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.Unauthorize && e.EventAccountName == name && e.UnauthCause == UnauthorizeCause.AccountLocked));
        }
        [Fact]
        public async Task J02_AccountsAreListedCreatedUpdatedMovedAndRemovedWithinTheGuards()
        {
            var session = await server.Login();
            string name = Unique("j02"), observer = EntitiesResources.ObserverRoleName;
            string body = $"{{\"Name\":\"{name}\",\"PasswordHash\":\"h2\",\"Roles\":[{{\"Name\":\"{observer}\"}}]}}";
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/accounts", body)).StatusCode);
            Refused(await server.Send(session, HttpMethod.Post, "api/accounts", body), HttpStatusCode.OK, "ACCOUNT_ALREADY_EXIST");
            Assert.Equal(HttpStatusCode.NotFound, (await server.Send(session, HttpMethod.Post, "api/accounts", body.Replace(name, Unique("j02")).Replace(observer, "nope"))).StatusCode);

            var listed = JToken.Parse(await (await server.Send(session, HttpMethod.Get, "api/accounts")).Content.ReadAsStringAsync());
            var created = listed.Single(a => (string)a["Name"] == name);
            Assert.Equal(observer, (string)created["Roles"].Single()["Name"]);
            int id = (int)created["ID"];
            var single = await server.Send(session, HttpMethod.Get, $"api/accounts/{id}");
            Assert.Equal(name, (string)JToken.Parse(await single.Content.ReadAsStringAsync())["Name"]);
            Refused(await server.Send(session, HttpMethod.Get, "api/accounts/999999"), HttpStatusCode.NotFound, "ACCOUNT_NOT_FOUND");

            // Only Windows accounts already bound can be changed; sending none unbinds them all.
            string sid = "S-1-5-21-" + Guid.NewGuid().ToString("N");
            using (var db = new LogEntities(false))
            {
                db.WindowsAccounts.Add(new WindowsAccount { WindowsUserSID = sid, WindowsUserLogin = "old", AccountId = id });
                db.SaveChanges();
            }
            string unit = Stored(name).OrganizationUnit.ID.ToString(), agentRole = EntitiesResources.NewAgentAccount;
            string update = $"{{\"ID\":{id},\"Name\":\"{name}\",\"PasswordHash\":\"h2\",\"OrganizationUnit\":{{\"ID\":{unit}}}," +
                $"\"Roles\":[{{\"Name\":\"{agentRole}\"}}],\"WindowsAccounts\":[{{\"WindowsUserSID\":\"{sid}\",\"WindowsUserLogin\":\"new\"}}]}}";
            Refused(await server.Send(session, HttpMethod.Put, "api/accounts", update.Replace(sid, "S-1-other")), HttpStatusCode.BadRequest, "FORBIDDEN_ACTION");
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/accounts", update)).StatusCode);
            var updated = Stored(name);
            Assert.Equal(agentRole, updated.Roles.Single().Name);
            Assert.Equal("new", updated.WindowsAccounts.Single().WindowsUserLogin);
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, "api/accounts", update.Replace($"{{\"WindowsUserSID\":\"{sid}\",\"WindowsUserLogin\":\"new\"}}", ""))).StatusCode);
            Assert.Empty(Stored(name).WindowsAccounts);

            // Moving an account ends its session.
            await server.Login(name, "h2");
            int child;
            using (var db = new LogEntities(false))
            {
                var added = EntitiesRulesTests.AddUnit(db, db.GetDefaultUnit());
                db.SaveChanges();
                child = added.ID;
            }
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Put, $"api/accounts/orgs/{child}", $"[{id}]")).StatusCode);
            var moved = Stored(name);
            Assert.Equal(child, moved.OrganizationUnit.ID);
            Assert.Empty(moved.Sessions);

            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Delete, $"api/accounts/{id}")).StatusCode);
            var removed = Stored(name);
            Assert.NotNull(removed.RemovalTime);
            Assert.Empty(removed.Roles);
            listed = JToken.Parse(await (await server.Send(session, HttpMethod.Get, "api/accounts")).Content.ReadAsStringAsync());
            Assert.DoesNotContain(listed, a => (string)a["Name"] == name);
            Refused(await LogIn(name, "h2"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");

            var admin = Stored(DatabaseFixture.AdminName);
            Refused(await server.Send(session, HttpMethod.Delete, $"api/accounts/{admin.ID}"), HttpStatusCode.NotModified, "DELETE_SELF_ACCOUNT");
            Refused(await server.Send(session, HttpMethod.Put, $"api/accounts/orgs/{child}", $"[{admin.ID}]"), HttpStatusCode.NotModified, "MOVE_SELF_ACCOUNT");
            int admins;
            using (var db = new LogEntities(false))
                admins = db.Accounts.Include(a => a.Roles).AsEnumerable().Count(a => a.IsAdmin());
            // Other tests may add admins; with another admin the guard rightly lets the change through.
            if (admins == 1)
            {
                string demote = $"{{\"ID\":{admin.ID},\"Name\":\"{admin.Name}\",\"PasswordHash\":\"{admin.PasswordHash}\",\"OrganizationUnit\":{{\"ID\":{admin.OrganizationUnit.ID}}},\"Roles\":[{{\"Name\":\"{observer}\"}}]}}";
                Refused(await server.Send(session, HttpMethod.Put, "api/accounts", demote), HttpStatusCode.NotModified, "ONLY_ONE_ADMIN");
            }
            Assert.Equal(EntitiesResources.NewAdminRoleName, Stored(DatabaseFixture.AdminName).Roles.Single().Name);
        }
    }
}
