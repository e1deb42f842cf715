using System.Linq;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    [Collection(DatabaseCollection.Name)]
    public class SeedTests
    {
        [Fact]
        public void MigrationAndSeedLeaveRolesDefaultUnitAndStorage()
        {
            using var context = new LogEntities(false);

            Assert.Single(context.Database.GetAppliedMigrations());
            var roles = context.Roles.Include(r => r.Permissions).ToList();
            Assert.Equal(4, roles.Count);
            Assert.Equal(new[] { RolePermissions.ActAllow }, roles.Single(r => r.Name == Resources.NewAdminRoleName).Permissions.Select(p => p.Value));
            Assert.Equal(15, roles.Single(r => r.Name == Resources.ObserverRoleName).Permissions.Count);
            Assert.True(roles.Single(r => r.Name == Resources.ActiveAgentAccount).InternalRole);

            var unit = context.GetDefaultUnit();
            Assert.Null(context.OrganizationUnits.Include(u => u.ParentOrganizationUnit).Single(u => u.ID == unit.ID).ParentOrganizationUnit);
            Assert.Equal(Resources.DefaultStorageName, unit.NewStorage.Name);

            var storage = unit.NewStorage.GetStorage();
            Assert.Equal(new[] { "127.0.0.1" }, storage.GetServerIpsAsList());
            Assert.Equal(60, storage.GetSetting<int?>(Resources.HeartbeatPeriod, ClientType.Common));
            Assert.Equal(string.Empty, storage.GetSetting<string>(Resources.SwLicense, ClientType.SysWatch));
        }
    }
}
