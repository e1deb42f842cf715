using System;
using System.Collections.Generic;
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
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// The console operator's account jobs over HTTP: log-in and sessions, managing accounts,
    /// changing one's own password and token, reading one's profile.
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
        public async Task LoginKeepsOneSessionPerAccountRefusesAndLocksBadCredentialsAndIdleSessionsEnd()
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
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.Login && e.SessionIDHash == sessionHash));
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.SessionEnd && e.SessionIDHash == sessionHash));
            Assert.Equal(HttpStatusCode.Unauthorized, (await server.Send(second, HttpMethod.Put, "api/console/heartbeat")).StatusCode);

            Refused(await LogIn(Unique("nobody"), "h"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");

            string name = NewObserver("login", out string hash);
            var saved = Configuration.Current.AccountPolicy;
            try
            {
                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { PasswordAttempts = 2, LockForSeconds = -1 };
                Refused(await LogIn(name, "wrong"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");
                Assert.Equal(1, Stored(name).WrongPasswordAttempts);
                Refused(await LogIn(name, "wrong"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");
                Assert.True(Stored(name).IsLocked);
                Refused(await LogIn(name, hash), HttpStatusCode.Unauthorized, "ACCOUNT_LOCKED");

                // Two-factor: the first token sent is bound to the account and asked for afterwards.
                string other = NewObserver("login", out string otherHash);
                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { TwoFactorAuth = true };
                Refused(await LogIn(other, otherHash), HttpStatusCode.Unauthorized, "NO_TOKEN");
                Assert.Equal(HttpStatusCode.OK, (await LogIn(other, otherHash + ":" + Unique("token"))).StatusCode);
                Refused(await LogIn(other, otherHash), HttpStatusCode.Unauthorized, "NEED_TOKEN");

                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { IsPasswordInfinite = false };
                using (var db = new LogEntities(false))
                {
                    db.Accounts.Single(a => a.Name == other).PasswordValidToTime = DateTime.UtcNow.AddDays(-1);
                    db.SaveChanges();
                }
                Refused(await LogIn(other, otherHash), HttpStatusCode.Unauthorized, "PASSWORD_EXPIRED");
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.Unauthorize && e.EventAccountName == name && e.UnauthCause == UnauthorizeCause.WrongPassword));
            Assert.NotNull(await StoredEvent(e => e.Action == SecurityEventAction.Unauthorize && e.EventAccountName == name && e.UnauthCause == UnauthorizeCause.AccountLocked));
        }

        [Fact]
        public async Task ParallelHeartbeatsAllAnswer()
        {
            // The pipeline hashes every request's session id through one shared hasher.
            var session = await server.Login();
            var answers = await Task.WhenAll(Enumerable.Range(0, 16).Select(_ => Task.Run(async () =>
            {
                var codes = new List<HttpStatusCode>();
                for (int i = 0; i < 25; i++)
                    codes.Add((await server.Send(session, HttpMethod.Put, "api/console/heartbeat")).StatusCode);
                return codes;
            })));
            Assert.All(answers.SelectMany(a => a), code => Assert.Equal(HttpStatusCode.OK, code));
        }

        // Accounts met twice (e.g. through their roles) come as $ref; the serializer resolves them.
        private async Task<List<Account>> Listed(AuthenticationHeaderValue session) =>
            JsonConvert.DeserializeObject<List<Account>>(await (await server.Send(session, HttpMethod.Get, "api/accounts")).Content.ReadAsStringAsync(),
                new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.Objects });

        [Fact]
        public async Task AccountsAreListedCreatedUpdatedMovedAndRemovedWithinTheGuards()
        {
            var session = await server.Login();
            string name = Unique("account"), observer = EntitiesResources.ObserverRoleName;
            string body = $"{{\"Name\":\"{name}\",\"PasswordHash\":\"h2\",\"Roles\":[{{\"Name\":\"{observer}\"}}]}}";
            Assert.Equal(HttpStatusCode.OK, (await server.Send(session, HttpMethod.Post, "api/accounts", body)).StatusCode);
            Refused(await server.Send(session, HttpMethod.Post, "api/accounts", body), HttpStatusCode.Found, "ACCOUNT_ALREADY_EXIST");
            Assert.Equal(HttpStatusCode.NotFound, (await server.Send(session, HttpMethod.Post, "api/accounts", body.Replace(name, Unique("account")).Replace(observer, "nope"))).StatusCode);

            var created = (await Listed(session)).Single(a => a.Name == name);
            Assert.Equal(observer, created.Roles.Single().Name);
            int id = created.ID;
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
            Assert.DoesNotContain(await Listed(session), a => a.Name == name);
            Refused(await LogIn(name, "h2"), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");

            var admin = Stored(DatabaseFixture.AdminName);
            Refused(await server.Send(session, HttpMethod.Delete, $"api/accounts/{admin.ID}"), HttpStatusCode.NotModified, "DELETE_SELF_ACCOUNT");
            Refused(await server.Send(session, HttpMethod.Put, $"api/accounts/orgs/{child}", $"[{admin.ID}]"), HttpStatusCode.NotModified, "MOVE_SELF_ACCOUNT");
            // The only-admin guard: admin accounts other tests left are taken out of the role meanwhile.
            using (var db = new LogEntities(false))
            {
                var adminRole = db.Roles.Include(r => r.Accounts).Single(r => r.Name == EntitiesResources.NewAdminRoleName);
                var others = adminRole.Accounts.Where(a => a.ID != admin.ID).ToList();
                others.ForEach(a => adminRole.Accounts.Remove(a));
                db.SaveChanges();
                try
                {
                    string demote = $"{{\"ID\":{admin.ID},\"Name\":\"{admin.Name}\",\"PasswordHash\":\"{admin.PasswordHash}\",\"OrganizationUnit\":{{\"ID\":{admin.OrganizationUnit.ID}}},\"Roles\":[{{\"Name\":\"{observer}\"}}]}}";
                    Refused(await server.Send(session, HttpMethod.Put, "api/accounts", demote), HttpStatusCode.NotModified, "ONLY_ONE_ADMIN");
                }
                finally
                {
                    others.ForEach(a => adminRole.Accounts.Add(a));
                    db.SaveChanges();
                }
            }
            Assert.Equal(EntitiesResources.NewAdminRoleName, Stored(DatabaseFixture.AdminName).Roles.Single().Name);
        }

        private static string PasswordChange(string name, string oldHash, string newHash, string winPassword = null) =>
            new JObject { ["AccountName"] = name, ["OldPasswordHash"] = oldHash, ["NewPasswordHash"] = newHash, ["NewEncWinPassword"] = winPassword }.ToString();

        [Fact]
        public async Task OwnPasswordWindowsPasswordAndTokenChangeByThePolicy()
        {
            string name = NewObserver("password", out string p1);
            string p2 = Hash("2" + name), p3 = Hash("3" + name), p4 = Hash("4" + name);
            Refused(await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, "wrong", p2)), HttpStatusCode.Unauthorized, "AuthorizationFailed");
            Refused(await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(Unique("nobody"), p1, p2)), HttpStatusCode.NotFound, "ACCOUNT_NOT_FOUND");
            using (var db = new LogEntities(false))
            {
                db.WindowsAccounts.Add(new WindowsAccount { WindowsUserSID = "S-1-5-21-" + Guid.NewGuid().ToString("N"), AccountId = Stored(name).ID });
                db.SaveChanges();
            }

            var saved = Configuration.Current.AccountPolicy;
            try
            {
                var policy = Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { ForbidOldPasswordCount = 3 };
                Assert.Equal(HttpStatusCode.OK, (await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p1, p2))).StatusCode);
                Refused(await LogIn(name, p1), HttpStatusCode.Unauthorized, "INCORRECT_LOGIN_OR_PASSWORD");
                await server.Login(name, p2);
                Refused(await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p2, p2)), HttpStatusCode.Conflict, "3");
                // A password used again after leaving the window is judged by its newest use.
                policy.ForbidOldPasswordCount = 1;
                foreach (var (from, to) in new[] { (p2, p1), (p1, p2), (p2, p1) })
                    Assert.Equal(HttpStatusCode.OK, (await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, from, to))).StatusCode);
                Refused(await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p1, p1)), HttpStatusCode.Conflict, "1");
                Assert.Equal(HttpStatusCode.OK, (await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p1, p2))).StatusCode);

                Assert.Equal(HttpStatusCode.OK, (await server.Send(null, HttpMethod.Put, "api/accounts/passwordwin", PasswordChange(name, p2, p3, "encrypted"))).StatusCode);
                var changed = Stored(name);
                Assert.Equal((p3, "encrypted"), (changed.PasswordHash, changed.WindowsAccounts.Single().WindowsUserPassword));

                policy.MinPasswordPeriodDays = 1;
                Assert.Equal(HttpStatusCode.OK, (await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p3, p4))).StatusCode);
                Assert.Equal(HttpStatusCode.PreconditionFailed, (await server.Send(null, HttpMethod.Put, "api/accounts/password", PasswordChange(name, p4, p1))).StatusCode);

                // The token is changed only by the account's own session, and only if the policy lets users do it.
                string token = new JObject { ["AccountName"] = name, ["OldPasswordHash"] = p4, ["TokenHash"] = Unique("token"), ["TokenName"] = "key" }.ToString();
                var own = await server.Login(name, p4);
                Refused(await server.Send(own, HttpMethod.Put, "api/accounts/token", token), HttpStatusCode.Forbidden, "ACCESS_DENIED");
                policy.TokenPolicy.AllowUserToChangeToken = true;
                Refused(await server.Send(null, HttpMethod.Put, "api/accounts/token", token), HttpStatusCode.Forbidden, "ACCESS_DENIED");
                Refused(await server.Send(await server.Login(), HttpMethod.Put, "api/accounts/token", token), HttpStatusCode.Forbidden, "ACCESS_DENIED");
                Assert.Equal(HttpStatusCode.OK, (await server.Send(own, HttpMethod.Put, "api/accounts/token", token)).StatusCode);
                Assert.Equal(("key", (string)JObject.Parse(token)["TokenHash"]), (Stored(name).TokenName, Stored(name).TokenHash));
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
        }

        [Fact]
        public async Task UserInfoChecksCredentialsWithoutASession()
        {
            string name = NewObserver("userinfo", out string hash);
            var answer = await server.Console.GetAsync($"api/accounts/userinfo/{name}/{hash}/none");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            var account = JToken.Parse(await answer.Content.ReadAsStringAsync());
            Assert.Equal((name, EntitiesResources.ObserverRoleName), ((string)account["Name"], (string)account["Roles"].Single()["Name"]));
            var denied = await server.Console.GetAsync($"api/accounts/userinfo/{name}/wrong/none");
            Refused(denied, HttpStatusCode.Forbidden, "ACCESS_DENIED");
            Assert.DoesNotContain(hash, await denied.Content.ReadAsStringAsync());
            Refused(await server.Console.GetAsync($"api/accounts/userinfo/{Unique("nobody")}/{hash}/none"), HttpStatusCode.NotFound, "ACCOUNT_NOT_FOUND");

            using (var db = new LogEntities(false))
            {
                db.Accounts.Single(a => a.Name == name).TokenHash = "token";
                db.SaveChanges();
            }
            var saved = Configuration.Current.AccountPolicy;
            try
            {
                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { TwoFactorAuth = true };
                Refused(await server.Console.GetAsync($"api/accounts/userinfo/{name}/{hash}/none"), HttpStatusCode.Forbidden, "ACCESS_DENIED");
                Refused(await server.Console.GetAsync($"api/accounts/userinfo/{name}/{hash}/token"), HttpStatusCode.OK, "OK");
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
        }
    }
}
