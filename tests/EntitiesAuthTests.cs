using System;
using System.Linq;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using Xunit;
using static ElvaLor.Enterprise.Framework.AuthorizationError;

namespace ElvaLor.Enterprise.Tests
{
    [Collection(DatabaseCollection.Name)]
    public class EntitiesAuthTests
    {
        private const string Password = "password-hash";

        private static Account AddAccount(string role, Action<Account> set = null)
        {
            using var db = new LogEntities(false);
            var account = db.Accounts.Add(new Account { Name = EntitiesRulesTests.Unique("auth"), PasswordHash = Password }).Entity;
            (account.OrganizationUnit, account.Roles) = (db.GetDefaultUnit(), db.Roles.Where(r => r.Name == role).ToList());
            set?.Invoke(account);
            db.SaveChanges();
            return account;
        }

        private static Account Load(int id)
        {
            using var db = new LogEntities(false);
            return db.Accounts.Single(a => a.ID == id);
        }

        private static Task<AuthorizationResult> Login(string name, string password, string token = null) =>
            new EntitiesBasicAuthDataChecker().Check(new BasicAuthData(name, password, token));

        private static async Task<AuthorizationError> Check(Account account, string password, string token = null) =>
            (await Login(account.Name, password, token)).Error;

        private static async Task WithPolicy(Configuration.AccountPolicies policy, Func<Task> body)
        {
            var saved = Configuration.Current.AccountPolicy;
            Configuration.Current.AccountPolicy = policy;
            try
            {
                await body();
            }
            finally
            {
                Configuration.Current.AccountPolicy = saved;
            }
        }

        [Fact]
        public Task BasicAuthRightPasswordGivesRolesAndPermissionsAndResetsAttempts() =>
            WithPolicy(new Configuration.AccountPolicies(), async () =>
            {
                Assert.Equal(TokenHasWrongFormat, (await new EntitiesBasicAuthDataChecker().Check("user:password")).Error);
                Assert.Equal(AccessDenied, (await Login(EntitiesRulesTests.Unique("nobody"), Password)).Error);

                var observer = AddAccount(Resources.ObserverRoleName);
                Assert.Equal(PasswordInvalid, await Check(observer, "wrong"));
                var result = await Login(observer.Name, Password);
                Assert.Equal(NoError, result.Error);
                Assert.Equal(new[] { Resources.ObserverRoleName }, result.Info.Roles);
                Assert.Equal(15, result.Info.Permissions.Count());
                var stored = Load(observer.ID);
                Assert.Equal((0, true), (stored.WrongPasswordAttempts, stored.LastActivityTime.HasValue));

                var info = (await Login(AddAccount(Resources.NewAdminRoleName).Name, Password)).Info;
                Assert.Equal(new[] { Resources.NewAdminRoleName, Resources.OldAdminsRoleName }, info.Roles);
                Assert.Equal(new[] { RolePermissions.ActAllow }, info.Permissions);
            });

        [Theory]
        [InlineData(300)]
        [InlineData(-1)]
        public Task BasicAuthWrongPasswordsLockAtLimitUntilLockTimePasses(int lockForSeconds) =>
            WithPolicy(new Configuration.AccountPolicies { PasswordAttempts = 3, LockForSeconds = lockForSeconds }, async () =>
            {
                var (account, admin) = (AddAccount(Resources.ObserverRoleName), AddAccount(Resources.NewAdminRoleName));
                for (int i = 0; i < 2; i++)
                    Assert.Equal(PasswordInvalid, await Check(account, "wrong"));
                Assert.False(Load(account.ID).IsLocked);
                Assert.Equal(PasswordInvalid, await Check(account, "wrong"));
                for (int i = 0; i < 3; i++)
                    await Check(admin, "wrong");

                var locked = Load(account.ID);
                Assert.Equal((true, 0), (locked.IsLocked, locked.WrongPasswordAttempts));
                Assert.Equal(lockForSeconds > 0, Load(admin.ID).IsLocked);
                Assert.Equal(AccountLocked, await Check(account, Password));
                if (lockForSeconds > 0)
                    Assert.InRange(locked.LockedToTime.Value, DateTime.UtcNow.AddSeconds(250), DateTime.UtcNow.AddSeconds(310));
                else
                    Assert.Null(locked.LockedToTime);

                using (var db = new LogEntities(false))
                {
                    db.Accounts.Single(a => a.ID == account.ID).LockedToTime = locked.LockedToTime?.AddSeconds(-lockForSeconds - 1);
                    db.SaveChanges();
                }
                Assert.Equal(lockForSeconds > 0 ? NoError : AccountLocked, await Check(account, Password));
            });

        [Fact]
        public Task BasicAuthRefusesExpiredPasswordAndExpiredAccount() =>
            WithPolicy(new Configuration.AccountPolicies { IsPasswordInfinite = false }, async () =>
            {
                var stale = AddAccount(Resources.ObserverRoleName, a => a.PasswordValidToTime = DateTime.UtcNow.AddDays(-1));
                var fresh = AddAccount(Resources.ObserverRoleName, a => a.PasswordValidToTime = DateTime.UtcNow.AddDays(1));
                var ended = AddAccount(Resources.ObserverRoleName, a => a.AccountValidTo = DateTime.UtcNow.AddMinutes(-1));

                Assert.Equal(PasswordExpired, await Check(stale, Password));
                Assert.Equal(NoError, await Check(fresh, Password));
                Assert.Equal(AccountLocked, await Check(ended, Password));
                Assert.True(Load(ended.ID).IsLocked);
            });

        [Fact]
        public Task TwoFactorAuthBindsFirstTokenThenRequiresItAndRefusesDuplicates() =>
            WithPolicy(new Configuration.AccountPolicies { TwoFactorAuth = true }, async () =>
            {
                var (first, second) = (AddAccount(Resources.ObserverRoleName), AddAccount(Resources.ObserverRoleName));
                var token = EntitiesRulesTests.Unique("token");

                Assert.Equal(TokenNotProvided, await Check(first, Password));
                Assert.Equal(NoError, await Check(first, Password, token));
                Assert.Equal(token, Load(first.ID).TokenHash);
                Assert.Equal(TokenRequired, await Check(first, Password));
                Assert.Equal(PasswordInvalid, await Check(first, Password, "other-token"));
                Assert.Equal(1, Load(first.ID).WrongPasswordAttempts);
                Assert.Equal(DuplicateTokenFound, await Check(second, Password, token));
                Assert.Null(Load(second.ID).TokenHash);
                Assert.Equal(NoError, await Check(first, Password, token));
            });

        [Fact]
        public async Task SessionCheckGivesRegisteredSessionsAccountAndUnit()
        {
            var sessionId = Guid.NewGuid();
            var before = DateTime.Now.AddHours(-1);
            Account account;
            using (var db = new LogEntities(false))
            {
                account = new Account { Name = EntitiesRulesTests.Unique("session"), OrganizationUnit = EntitiesRulesTests.AddUnit(db) };
                account.Roles = db.Roles.Where(r => r.Name == Resources.ObserverRoleName).ToList();
                db.Sessions.Add(new Session { SessionId = sessionId, SessionAccount = account, SessionIp = "127.0.0.1", StartTime = before, LastRequestTime = before });
                db.SaveChanges();
            }

            var checker = new EntitiesSessionChecker();
            var result = await checker.Check(sessionId);
            Assert.Equal(NoError, result.Error);
            Assert.Equal((sessionId, account.Name, account.OrganizationUnit.ID), (result.Info.SessionId, result.Info.Username, result.Info.OrgUnitId));
            Assert.Equal(new[] { Resources.ObserverRoleName }, result.Info.Roles);
            using (var db = new LogEntities(false))
                Assert.True(db.Sessions.Single(s => s.SessionId == sessionId).LastRequestTime > before.AddMinutes(30));

            Assert.Equal(NoSuchSessionRegistered, (await checker.Check(Guid.NewGuid())).Error);
            Assert.Equal(SessionIdHasWrongFormat, (await checker.Check(sessionId.ToString())).Error);
        }
    }
}
