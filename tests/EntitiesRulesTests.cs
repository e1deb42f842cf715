using System;
using System.Collections.Generic;
using System.Linq;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework.Server;
using Microsoft.EntityFrameworkCore;
using Xunit;
using Rights = ElvaLor.Enterprise.Entities.CascadeAccessHelper.AccessRights;
using static ElvaLor.Enterprise.Entities.SecurityEventAction;

namespace ElvaLor.Enterprise.Tests
{
    [Collection(DatabaseCollection.Name)]
    public class EntitiesRulesTests
    {
        internal static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N");

        internal static OrganizationUnit AddUnit(LogEntities db, OrganizationUnit parent = null) =>
            db.OrganizationUnits.Add(new OrganizationUnit { Name = Unique("unit"), ParentOrganizationUnit = parent, NewStorage = db.GetDefaultStorage() }).Entity;

        private static void Is(string rights, Rights r) =>
            Assert.Equal(rights, (r.CanView ? "V" : "-") + (r.CanModify ? "M" : "-") + (r.CanRemove ? "R" : "-") + (r.CanAdd ? "A" : "-"));

        [Fact]
        public void CascadeAccessCoversOwnUnitAndDescendantsAndLetsDescendantsSeeSomeAncestorObjects()
        {
            using var db = new LogEntities(false);
            var top = AddUnit(db);
            var mid = AddUnit(db, top);
            var (leaf, other) = (AddUnit(db, mid), AddUnit(db));
            db.SaveChanges();
            var access = new CascadeAccessHelper(db);

            Is("VM-A", access.CheckOrgUnitAccess(mid.ID, mid));
            Is("VMRA", access.CheckOrgUnitAccess(top.ID, leaf));
            Is("----", access.CheckOrgUnitAccess(leaf.ID, mid));
            Is("----", access.CheckOrgUnitAccess(other.ID, mid));

            foreach (var check in new Func<int, OrganizationUnit, Rights>[]
            {
                (caller, unit) => access.CheckAccountAccess(caller, new Account { OrganizationUnit = unit }),
                (caller, unit) => access.CheckClientAccess(caller, new Client { OrganizationUnit = unit }),
                (caller, unit) => access.CheckSavedImageAccess(caller, new SavedImage { OrganizationUnit = unit }),
                (caller, unit) => access.CheckNotificationAccess(caller, new Notification { OrganizationUnit = unit }),
            })
            {
                Is("VMRA", check(mid.ID, mid));
                Is("VMRA", check(top.ID, leaf));
                Is("----", check(leaf.ID, mid));
                Is("----", check(other.ID, mid));
            }
            Is("V---", access.CheckClientAccess(mid.ID, null));

            Is("VMRA", access.CheckContactAccess(top.ID, new Contact { OrganizationUnit = mid }));
            Is("V---", access.CheckContactAccess(leaf.ID, new Contact { OrganizationUnit = top }));
            Is("----", access.CheckContactAccess(other.ID, new Contact { OrganizationUnit = mid }));

            // An ancestor's task is visible only while it targets a client the caller can see.
            ClientTask TaskOn(OrganizationUnit unit, OrganizationUnit clientUnit) => new ClientTask
            {
                OrganizationUnit = unit,
                ClientTasks = new List<ClientinfoClientTask> { new() { ClientInfo = new() { Client = new() { OrganizationUnit = clientUnit } } } }
            };
            Is("VMRA", access.CheckTaskAccess(top.ID, TaskOn(leaf, other)));
            Is("V---", access.CheckTaskAccess(mid.ID, TaskOn(top, leaf)));
            Is("----", access.CheckTaskAccess(mid.ID, TaskOn(top, other)));
            Is("----", access.CheckTaskAccess(mid.ID, TaskOn(other, mid)));

            Rights SecEvent(int caller, SecurityEventAction action, OrganizationUnit unit)
            {
                var e = new SecurityEvent { Action = action };
                typeof(SecurityEvent).GetProperty(nameof(SecurityEvent.OrganizationUnit)).SetValue(e, unit);
                return access.CheckSecEventAccess(caller, e);
            }
            Is("VMRA", SecEvent(other.ID, SessionStart, null));
            Is("VMRA", SecEvent(top.ID, SessionStart, leaf));
            Is("----", SecEvent(leaf.ID, SessionStart, top));
            Is("VMRA", SecEvent(leaf.ID, CreateContact, top));
            Is("----", SecEvent(other.ID, CreateContact, top));
            Is("VMRA", SecEvent(other.ID, DeleteRolePermissionSecEvnt, top));
        }

        [Fact]
        public void AccountPoliciesLockIdleAndExpiredUnlockTimedOutAndForgetOldRemovals()
        {
            var saved = Configuration.Current.AccountPolicy;
            try
            {
                Configuration.Current.AccountPolicy = new Configuration.AccountPolicies { DoLockUnused = false, LockUnusedAfterDays = 30 };
                var now = DateTime.UtcNow;
                var accounts = new List<Account>();
                using (var db = new LogEntities(false))
                {
                    var unit = db.GetDefaultUnit();
                    void New(Action<Account> set, string role = null)
                    {
                        var a = new Account { Name = Unique("policy"), OrganizationUnit = unit, Roles = db.Roles.Where(r => r.Name == role).ToList() };
                        set(a);
                        accounts.Add(db.Accounts.Add(a).Entity);
                    }
                    New(a => a.LastActivityTime = now.AddDays(-40));
                    New(a => a.LastActivityTime = now.AddDays(-40), Resources.NewAdminRoleName);
                    New(a => a.LastActivityTime = now.AddDays(-10));
                    New(a => (a.IsLocked, a.LockedToTime) = (true, now.AddMinutes(-1)));
                    New(a => (a.IsLocked, a.LockedToTime) = (true, now.AddHours(1)));
                    New(a => a.AccountValidTo = now.AddDays(-1));
                    New(a => a.RemovalTime = now.AddDays(-1100));
                    New(a => a.RemovalTime = now.AddDays(-10));
                    db.SaveChanges();
                }
                List<Account> Reload()
                {
                    using var db = new LogEntities(false);
                    return accounts.Select(a => db.Accounts.SingleOrDefault(x => x.ID == a.ID)).ToList();
                }

                using (var db = new LogEntities(false))
                    new AccountPoliciesHelper(db).LockInactiveAccounts();
                Assert.False(Reload()[0].IsLocked);

                Configuration.Current.AccountPolicy.DoLockUnused = true;
                using (var db = new LogEntities(false))
                    new AccountPoliciesHelper(db).ManageAccountPolicies();
                var after = Reload();
                Assert.Equal(new bool?[] { true, false, false, false, true, true, null, false }, after.Select(a => a?.IsLocked));
                Assert.Null(after[3].LockedToTime);
                Assert.NotNull(after[4].LockedToTime);
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
        }

        [Fact]
        public void NewStorageRoundTripKeepsSettingsPerClientTypeAndRecordedAceOrder()
        {
            var first = new Ace { Uid = 1, Name = "first" };
            var second = new Ace { Uid = 2, Name = "second" };
            var acl = new Acl { Uid = 10, Aces = new List<Ace> { first, second } };
            var storage = new Storage { Name = Unique("storage"), IsCustom = true, Aces = new List<Ace> { first, second }, Acls = new List<Acl> { acl } };
            storage.CreateAceOrderInAcls();
            acl.AcesOrder.Single(o => o.Ace == first).IndexNumber = 1;
            acl.AcesOrder.Single(o => o.Ace == second).IndexNumber = 0;
            storage.AddSetting<int?>(Resources.Heartbeat, 30, ClientType.Common);
            storage.AddSetting(Resources.DlpLicense, "dlp-key", ClientType.Dlp);
            storage.Settings.Add(new Setting { Key = "legacy", Type = (int)SettingType.String, Value = "old", IsDlp = true });

            var loaded = new NewStorage(storage).GetStorage();

            Assert.Equal((storage.Name, true), (loaded.Name, loaded.IsCustom));
            Assert.Equal(new[] { "second", "first" }, loaded.Acls.Single().Aces.Select(a => a.Name));
            Assert.Equal(30, loaded.GetSetting<int?>(Resources.Heartbeat, ClientType.Common));
            Assert.Null(loaded.GetSetting<string>(Resources.Heartbeat, ClientType.Common));
            Assert.Equal("dlp-key", loaded.GetSetting<string>(Resources.DlpLicense, ClientType.Dlp));
            Assert.Null(loaded.GetSetting<string>(Resources.DlpLicense, ClientType.Common));
            Assert.Equal("old", loaded.GetSetting<string>("legacy", ClientType.Dlp));
            Assert.Null(loaded.GetSetting<string>("legacy", ClientType.SysWatch));
        }

        [Fact]
        public void LicenseDaysOrderNumericallyWithExpiredAndNoInfoBelowZero()
        {
            LicenseDays expired = "LICENSE_EXPIRED", noInfo = "LICENSE_NO_INFO", zero = "0", nine = "9", ten = "10";

            Assert.Equal(new[] { "LICENSE_EXPIRED", "LICENSE_NO_INFO", "0", "9", "10" },
                new[] { ten, nine, noInfo, zero, expired }.OrderBy(d => d).Select(d => (string)d));
            Assert.True(nine < ten && ten > nine && expired < noInfo && noInfo < zero);
            Assert.True(nine >= "9" && nine <= "9" && !(nine >= ten));
            Assert.True(nine == "9" && nine != "09");
            Assert.Equal(0, ((LicenseDays)"not a number").CompareTo(zero));
            Assert.Equal(0, nine.CompareTo(null));
        }

        [Fact]
        public void ClientLicenseRuleCachesClientsNearExpiryAndReportsThoseStillDue()
        {
            Client ClientWith(string days) => new Client { Name = Unique("client"), ClientInfo = new ClientInfo { DaysBeforeExpiration = days } };
            var (soon, expired, renewed, retired) = (ClientWith("7"), ClientWith("LICENSE_EXPIRED"), ClientWith("3"), ClientWith("2"));
            var rule = new ClientLicenseRule { DaysBeforeExpiration = 7 };
            rule.Notification = new Notification { Name = "licences", LastSendTime = DateTime.Now.AddDays(-1), SendPeriod = TimeSpan.FromHours(1), NotificationRule = rule };
            Assert.False(rule.Notification.ReadyToSend());

            foreach (var client in new[] { soon, expired, renewed, retired, ClientWith("9"), ClientWith("LICENSE_NO_INFO"), soon })
                rule.Notify(client, client.ClientInfo.DaysBeforeExpiration);
            Assert.Equal(new[] { soon, expired, renewed, retired, soon }, rule.ClientLicenseRuleCaches.Select(p => p.Client));
            Assert.True(rule.Notification.ReadyToSend());

            renewed.ClientInfo.DaysBeforeExpiration = "300";
            retired.IsUsed = false;
            var body = rule.BuildBody();
            Assert.Single(body.Split(soon.Name).Skip(1));
            Assert.Contains(expired.Name, body);
            Assert.Contains(Entities.Localization.Resources.ResourceManager.GetString("LICENSE_EXPIRED"), body);
            Assert.DoesNotContain(renewed.Name, body);
            Assert.DoesNotContain(retired.Name, body);
        }

        [Fact]
        public void ConnectionRulesFireForClientsSilentPastThePeriodAndSkipClientsThatNeverReported()
        {
            using var db = new LogEntities(false);
            var unit = new OrganizationUnit { NewStorage = db.GetDefaultStorage() };
            Client LastSeen(DateTime? time)
            {
                var client = new Client { OrganizationUnit = unit, ClientInfo = new ClientInfo { OccurrenceTime = time } };
                unit.Clients.Add(client);
                return client;
            }
            var silent = LastSeen(DateTime.Now.AddHours(-1));
            Assert.True(new ClientConnectionControlRule { Client = silent, Period = 600 }.CacheNotEmpty());
            Assert.True(new OrgUnitConnectionControlRule { OrgUnit = unit, Period = 600 }.CacheNotEmpty());

            var neverReported = LastSeen(null);
            Assert.False(new ClientConnectionControlRule { Client = neverReported, Period = 600 }.CacheNotEmpty());
            Assert.False(new OrgUnitConnectionControlRule { OrgUnit = unit, Period = 600 }.CacheNotEmpty());
        }

        [Fact]
        public void DenyRuleCachesDeniedLaunchesOfClientsItsUnitSeesAndClearCacheEmptiesIt()
        {
            int ownerId, strangerId;
            string clientName = Unique("client");
            using (var db = new LogEntities(false))
            {
                var top = AddUnit(db);
                var client = new Client { GUID = Guid.NewGuid(), Name = clientName, OrganizationUnit = AddUnit(db, top) };
                ProcessLaunchDenyRule RuleOn(OrganizationUnit unit)
                {
                    var rule = new ProcessLaunchDenyRule();
                    db.Notifications.Add(new Notification { Name = Unique("deny"), OrganizationUnit = unit, NotificationRule = rule, LastSendTime = DateTime.Now.AddDays(-1) });
                    return rule;
                }
                var (owner, stranger) = (RuleOn(top), RuleOn(AddUnit(db)));
                Event Launch(string decision) => new Event { Client = client, Disc = nameof(EventType.ProcessLaunchEvent), DecisionStringID = decision, OccurrenceTime = DateTime.UtcNow };
                var (denied, allowed) = (Launch("DENY"), Launch("ALLOW"));
                db.Events.AddRange(denied, allowed);
                db.SaveChanges();

                NotificationHelper.CreateNotificationIfNecessary(db, denied);
                NotificationHelper.CreateNotificationIfNecessary(db, allowed);
                db.SaveChanges();
                (ownerId, strangerId) = (owner.ID, stranger.ID);
            }

            IQueryable<ProcessLaunchDenyRule> Rules(LogEntities db) => db.NotificationRules.OfType<ProcessLaunchDenyRule>()
                .Include(r => r.Notification).Include(r => r.EventRuleCaches).ThenInclude(c => c.Event).ThenInclude(e => e.Client);
            using (var db = new LogEntities(false))
            {
                var owner = Rules(db).Single(r => r.ID == ownerId);
                Assert.Equal(new[] { "DENY" }, owner.EventRuleCaches.Select(c => c.Event.DecisionStringID));
                Assert.False(Rules(db).Single(r => r.ID == strangerId).CacheNotEmpty());
                Assert.Contains(clientName, owner.BuildBody());

                owner.ClearCache(db);
                db.SaveChanges();
            }
            using (var db = new LogEntities(false))
                Assert.False(Rules(db).Single(r => r.ID == ownerId).CacheNotEmpty());
        }
    }
}
