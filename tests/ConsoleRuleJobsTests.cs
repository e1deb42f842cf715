using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Xunit;
using EntitiesResources = ElvaLor.Enterprise.Entities.Properties.Resources;
using ServerResources = ElvaLor.Enterprise.Server.Localization.Resources;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Console operator's jobs on roles, contacts, notification rules and SMTP settings, driven
    /// over HTTP against the started server.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ConsoleRuleJobsTests
    {
        private readonly DatabaseFixture server;

        public ConsoleRuleJobsTests(DatabaseFixture server)
        {
            this.server = server;
        }

        private static string Unique(string prefix) => EntitiesRulesTests.Unique(prefix);

        private static async Task<JToken> Json(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        private static void Is(HttpStatusCode code, string reason, HttpResponseMessage response)
        {
            Assert.Equal(code, response.StatusCode);
            Assert.Equal(reason, response.ReasonPhrase);
        }

        private static string TypeOf(Type type) => $"{type.FullName}, {type.Assembly.GetName().Name}";

        [Fact]
        public async Task RolesAreCreatedListedRenamedWithNewPermissionsAndDeletedButBuiltinRolesStay()
        {
            var session = await server.Login();
            string name = Unique("role");
            string body = $"{{\"Name\":\"{name}\",\"InternalRole\":false,\"Permissions\":[{{\"Value\":{(int)RolePermissions.RolesView}}}]}}";
            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Post, "api/roles", body));
            Is(HttpStatusCode.Found, "ROLE_ALREADY_EXIST", await server.Send(session, HttpMethod.Post, "api/roles", body));

            var listed = (await Json(await server.Send(session, HttpMethod.Get, "api/roles"))).Single(r => (string)r["Name"] == name);
            Assert.Equal((int)RolePermissions.RolesView, (int)listed["Permissions"].Single()["Value"]);
            int id = (int)listed["ID"];

            string renamed = name + "-2";
            body = $"{{\"ID\":{id},\"Name\":\"{renamed}\",\"InternalRole\":false,\"Permissions\":[{{\"Value\":{(int)RolePermissions.NotificationsView}}}],\"Accounts\":[]}}";
            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Put, "api/roles", body));
            using (var db = new LogEntities(false))
            {
                var role = db.Roles.Include(r => r.Permissions).Single(r => r.ID == id);
                Assert.Equal(renamed, role.Name);
                Assert.Equal(RolePermissions.NotificationsView, role.Permissions.Single().Value);
            }

            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Delete, $"api/roles/{id}"));
            Is(HttpStatusCode.NotFound, "ROLE_NOT_FOUND", await server.Send(session, HttpMethod.Delete, $"api/roles/{id}"));
            using (var db = new LogEntities(false))
            {
                Assert.False(db.Roles.Any(r => r.ID == id));
                foreach (var builtin in new[] { EntitiesResources.NewAdminRoleName, EntitiesResources.ObserverRoleName })
                {
                    int builtinId = db.Roles.Single(r => r.Name == builtin).ID;
                    Is(HttpStatusCode.NotModified, "DELETE_BUILTIN_ROLE", await server.Send(session, HttpMethod.Delete, $"api/roles/{builtinId}"));
                    Assert.True(db.Roles.Any(r => r.ID == builtinId));
                }
            }
        }

        [Fact]
        public async Task ContactsAreCreatedEditedMovedToAnotherUnitAndDeleted()
        {
            var session = await server.Login();
            int childId;
            using (var db = new LogEntities(false))
            {
                var child = EntitiesRulesTests.AddUnit(db, db.GetDefaultUnit());
                db.SaveChanges();
                childId = child.ID;
            }
            string name = Unique("contact");
            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Post, "api/contacts", $"{{\"Name\":\"{name}\",\"Mail\":\"alice@example.test\"}}"));
            var listed = (await Json(await server.Send(session, HttpMethod.Get, "api/contacts"))).Single(c => (string)c["Name"] == name);
            int id = (int)listed["ID"];
            using (var db = new LogEntities(false))
                Assert.Equal(EntitiesResources.DefaultOrgUnitName, db.Contacts.Include(c => c.OrganizationUnit).Single(c => c.ID == id).OrganizationUnit.Name);

            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Put, "api/contacts", $"{{\"ID\":{id},\"Name\":\"{name}-B\",\"Mail\":\"b@example.test\"}}"));
            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Put, $"api/contacts/orgs/{childId}", $"[{id}]"));
            var contact = await Json(await server.Send(session, HttpMethod.Get, $"api/contacts/{id}"));
            Assert.Equal((name + "-B", "b@example.test", childId), ((string)contact["Name"], (string)contact["Mail"], (int)contact["OrganizationUnit"]["ID"]));

            Is(HttpStatusCode.NotFound, "CONTACT_NOT_FOUND", await server.Send(session, HttpMethod.Get, "api/contacts/999999"));
            Is(HttpStatusCode.NotFound, "CONTACT_NOT_FOUND", await server.Send(session, HttpMethod.Put, "api/contacts", "{\"ID\":999999,\"Name\":\"x\",\"Mail\":\"x@example.test\"}"));

            Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Delete, $"api/contacts/{id}"));
            using (var db = new LogEntities(false))
                Assert.False(db.Contacts.Any(c => c.ID == id));
        }
        [Fact]
        public async Task NotificationsOfEveryRuleKindAreCreatedReadReplacedAndRemovedAndConsoleHeadersAreHandedOutOnce()
        {
            var session = await server.Login();
            var agent = DatabaseFixture.AddAgent();
            int contactId, unitId;
            using (var db = new LogEntities(false))
            {
                var contact = db.Contacts.Add(new Contact { Name = Unique("contact"), Mail = "ops@example.test", OrganizationUnit = db.GetDefaultUnit() }).Entity;
                db.SaveChanges();
                (contactId, unitId) = (contact.ID, contact.OrganizationUnit.ID);
            }
            JObject Body(string name, Type rule, string fields, int contact = 0)
            {
                var ruleJson = new JObject { ["$type"] = TypeOf(rule) };
                ruleJson.Merge(JObject.Parse(fields));
                return new JObject
                {
                    ["Name"] = name, ["IsActive"] = false, ["ShowInConsole"] = false, ["SendPeriod"] = "00:05:00", ["Theme"] = "Theme",
                    ["OrganizationUnit"] = new JObject { ["ID"] = unitId },
                    ["Contacts"] = new JArray(new JObject { ["ID"] = contact == 0 ? contactId : contact }),
                    ["NotificationRule"] = ruleJson
                };
            }

            var rules = new (Type, string)[]
            {
                (typeof(MinDiskSpaceRule), "{}"),
                (typeof(ClientConnectionControlRule), $"{{\"ClientID\":{agent.ID},\"Period\":600}}"),
                (typeof(OrgUnitConnectionControlRule), $"{{\"OrgUnitID\":{unitId},\"Period\":900}}"),
                (typeof(ClientLicenseRule), "{\"DaysBeforeExpiration\":30}"),
                (typeof(SecurityEventRule), "{\"SecurityEventsMask\":6}"),
                (typeof(EventRule), "{}"),
                (typeof(ProcessLaunchNameRule), "{\"ProcessName\":\"calc.exe\"}"),
                (typeof(ProcessLaunchDenyRule), "{}"),
                (typeof(VirusScanThreatsFoundRule), "{}"),
                (typeof(ActivityControlOffRule), "{}"),
                (typeof(PolicyViolationRule), "{\"SecurityEventsMask\":3}"),
            };
            foreach (var (rule, fields) in rules)
            {
                string name = Unique(rule.Name);
                Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Post, "api/notifications", Body(name, rule, fields).ToString()));
                int id = (int)(await Json(await server.Send(session, HttpMethod.Get, "api/notifications"))).Single(n => (string)n["Name"] == name)["ID"];
                var read = await Json(await server.Send(session, HttpMethod.Get, $"api/notifications/{id}"));
                Assert.Equal(TypeOf(rule), (string)read["NotificationRule"]["$type"]);
                foreach (var field in JObject.Parse(fields).Properties())
                    Assert.Equal(field.Value, read["NotificationRule"][field.Name]);
                Assert.Equal(contactId, (int)read["Contacts"].Single()["ID"]);

                var update = Body(name + "-2", rule, fields);
                update.AddFirst(new JProperty("ID", id));
                ((JObject)update["NotificationRule"]).Add("ID", read["NotificationRule"]["ID"]);
                Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Put, "api/notifications", update.ToString()));
                int replacedId;
                using (var db = new LogEntities(false))
                {
                    var replaced = db.Notifications.Include(n => n.NotificationRule).Include(n => n.Contacts).Single(n => n.Name == name + "-2");
                    Assert.IsType(rule, replaced.NotificationRule);
                    Assert.Equal(contactId, replaced.Contacts.Single().ID);
                    Assert.False(db.Notifications.Any(n => n.Name == name));
                    replacedId = replaced.ID;
                }

                Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Delete, $"api/notifications/{replacedId}"));
                using (var db = new LogEntities(false))
                {
                    Assert.False(db.Notifications.Any(n => n.ID == replacedId));
                    Assert.False(db.NotificationRules.Any(r => EF.Property<int>(r, "Notification_ID") == replacedId));
                    Assert.True(db.Contacts.Any(c => c.ID == contactId));
                }
            }

            Is(HttpStatusCode.NotFound, "NOTIFICATION_NOT_FOUND", await server.Send(session, HttpMethod.Get, "api/notifications/999999"));
            var noContact = await server.Send(session, HttpMethod.Post, "api/notifications", Body(Unique("none"), typeof(MinDiskSpaceRule), "{}", 999999).ToString());
            Assert.Equal(HttpStatusCode.NotFound, noContact.StatusCode);
            Assert.StartsWith("No Contacts with ID", await noContact.Content.ReadAsStringAsync());

            var sessionId = new Guid(Convert.FromBase64String(session.Parameter));
            using (var db = new LogEntities(false))
            {
                var own = db.Sessions.Find(sessionId);
                db.ConsoleNotifications.AddRange(new ConsoleNotification { Message = "first", Session = own }, new ConsoleNotification { Message = "second", Session = own });
                db.SaveChanges();
            }
            var headers = await Json(await server.Send(session, HttpMethod.Get, $"api/notifications/headers/{sessionId}"));
            Assert.Equal(new[] { "first", "second" }, headers.Select(h => (string)h["Message"]).OrderBy(m => m));
            foreach (var guid in new[] { sessionId, Guid.NewGuid() })
            {
                var none = await server.Send(session, HttpMethod.Get, $"api/notifications/headers/{guid}");
                Is(HttpStatusCode.OK, "NOTIFICATIONS_HEADERS_NOT_FOUND", none);
                Assert.Empty(JToken.Parse(await none.Content.ReadAsStringAsync()));
            }
        }

        [Fact]
        public async Task SmtpSettingsAreStoredAndReplacedAndTheTestMailReachesTheServer()
        {
            var session = await server.Login();
            using var receiver = new LoopbackSmtp();
            string mail = Unique("ops") + "@example.test";
            string Settings(int port, string email, string id = "") =>
                $"{{{id}\"Server\":\"127.0.0.1\",\"Port\":{port},\"UserLogin\":\"u\",\"UserPassword\":\"p\",\"Email\":\"{email}\",\"UseSSL\":false}}";
            try
            {
                Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Post, "api/notifications/smtp", Settings(receiver.Port, mail)));
                int id = (int)(await Json(await server.Send(session, HttpMethod.Get, "api/notifications/smtp"))).Single(s => (string)s["Email"] == mail)["ID"];
                Is(HttpStatusCode.OK, "OK", await server.Send(session, HttpMethod.Put, "api/notifications/smtp", Settings(receiver.Port, "new-" + mail, $"\"ID\":{id},")));
                using (var db = new LogEntities(false))
                {
                    Assert.Equal((short)receiver.Port, db.SMTPServers.Single(s => s.Email == "new-" + mail).Port);
                    Assert.False(db.SMTPServers.Any(s => s.Email == mail));
                }

                var sent = await server.Send(session, HttpMethod.Post, "api/notifications/smtptest", Settings(receiver.Port, mail));
                Assert.Equal("Mail was sent successfully", (string)await Json(sent));
                string received = null;
                for (int i = 0; i < 100 && received == null; i++, await Task.Delay(100))
                    received = receiver.Mails.FirstOrDefault(m => m.Contains("<" + mail + ">"));
                Assert.Contains("Subject: " + ServerResources.TestEmailSubject, received);

                int closed;
                using (var gone = new LoopbackSmtp())
                    closed = gone.Port;
                var failed = await server.Send(session, HttpMethod.Post, "api/notifications/smtptest", Settings(closed, mail));
                Assert.StartsWith("Test mail failed: ", (string)await Json(failed));
            }
            finally
            {
                using var db = new LogEntities(false);
                db.SMTPServers.RemoveRange(db.SMTPServers.Where(s => s.Email.EndsWith(mail)));
                db.SaveChanges();
            }
        }
    }
}
