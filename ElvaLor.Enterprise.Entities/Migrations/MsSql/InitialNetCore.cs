/*
 * Drops every table of the EnterpriseEntities SQL Server schema when Entity Framework Core
 * migrates the database back past this migration. The single Down override calls
 * MigrationBuilder.DropTable once per table, and the builder only records these operations. The
 * migrator later turns them into DROP TABLE statements and runs them in the order written here. No
 * data is kept: each table's rows are lost with the table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    public partial class InitialNetCore : Migration
    {
        /// <summary>
        /// Runs when the database is reverted to a state before this migration. SQL Server refuses
        /// to drop a table while a foreign key in another table still references it. So if this
        /// list is reordered or extended, any table holding such a foreign key must stay above the
        /// table it points to.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The name passed to DropTable must match the table name in the database exactly. Each
            // name here appears once, so each table is dropped once.
            migrationBuilder.DropTable(
                name: "AceOrders");

            migrationBuilder.DropTable(
                name: "AclAces");

            migrationBuilder.DropTable(
                name: "Attributes");

            migrationBuilder.DropTable(
                name: "Certificates");

            migrationBuilder.DropTable(
                name: "ClientAccounts");

            migrationBuilder.DropTable(
                name: "ClientLicenseRuleCaches");

            migrationBuilder.DropTable(
                name: "CommandTaskResponses");

            migrationBuilder.DropTable(
                name: "ConsoleNotifications");

            migrationBuilder.DropTable(
                name: "DLPObservationTargets");

            migrationBuilder.DropTable(
                name: "EventLogs");

            migrationBuilder.DropTable(
                name: "EventRuleCaches");

            migrationBuilder.DropTable(
                name: "ExtendedInfoStatus");

            migrationBuilder.DropTable(
                name: "Groups");

            migrationBuilder.DropTable(
                name: "InfectedFiles");

            migrationBuilder.DropTable(
                name: "LocalUsersCatalogs");

            migrationBuilder.DropTable(
                name: "ModuleIdentities");

            migrationBuilder.DropTable(
                name: "NetworkAddresses");

            migrationBuilder.DropTable(
                name: "NotificationContact");

            // Path and Paths are two separate tables with their own DropTable calls. Renaming or
            // merging either one would leave a table behind or make the drop fail.
            migrationBuilder.DropTable(
                name: "Path");

            migrationBuilder.DropTable(
                name: "Permissions");

            migrationBuilder.DropTable(
                name: "Privileges");

            migrationBuilder.DropTable(
                name: "RoleAccounts");

            migrationBuilder.DropTable(
                name: "SavedImagesTasks");

            migrationBuilder.DropTable(
                name: "ScUsers");

            migrationBuilder.DropTable(
                name: "SecurityEventRuleCaches");

            migrationBuilder.DropTable(
                name: "ServerSettings");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "SettingsEventExInfoes");

            migrationBuilder.DropTable(
                name: "SMTPServers");

            migrationBuilder.DropTable(
                name: "TimedWorkers");

            migrationBuilder.DropTable(
                name: "TimeIntervals");

            migrationBuilder.DropTable(
                name: "UpdatesInfoes");

            migrationBuilder.DropTable(
                name: "UploadEvents");

            migrationBuilder.DropTable(
                name: "Usbs");

            migrationBuilder.DropTable(
                name: "Users");

            migrationBuilder.DropTable(
                name: "Values");

            migrationBuilder.DropTable(
                name: "WindowsAccounts");

            migrationBuilder.DropTable(
                name: "WindowsSessions");

            // Acls is dropped only after AceOrders and AclAces, which come earlier in the list. If
            // either of them references Acls, that reference is already gone by this point.
            migrationBuilder.DropTable(
                name: "Acls");

            migrationBuilder.DropTable(
                name: "ClientinfoClientTasks");

            migrationBuilder.DropTable(
                name: "Sessions");

            migrationBuilder.DropTable(
                name: "InfectedPaths");

            migrationBuilder.DropTable(
                name: "Accesses");

            migrationBuilder.DropTable(
                name: "VerInfoes");

            migrationBuilder.DropTable(
                name: "Contacts");

            migrationBuilder.DropTable(
                name: "Paths");

            migrationBuilder.DropTable(
                name: "Roles");

            migrationBuilder.DropTable(
                name: "SavedImages");

            migrationBuilder.DropTable(
                name: "NotificationRules");

            migrationBuilder.DropTable(
                name: "SecurityEvents");

            migrationBuilder.DropTable(
                name: "Uploads");

            // Aces follows AceOrders and AclAces for the same reason. Any table naming it in a
            // foreign key has already been removed.
            migrationBuilder.DropTable(
                name: "Aces");

            migrationBuilder.DropTable(
                name: "Macros");

            migrationBuilder.DropTable(
                name: "ClientInfoes");

            migrationBuilder.DropTable(
                name: "Accounts");

            migrationBuilder.DropTable(
                name: "Events");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "Keys");

            // Clients comes after ClientAccounts, ClientLicenseRuleCaches, ClientinfoClientTasks
            // and ClientInfoes, which are all dropped earlier. ClientTasks is still dropped after
            // Clients.
            migrationBuilder.DropTable(
                name: "Clients");

            migrationBuilder.DropTable(
                name: "ClientTasks");

            migrationBuilder.DropTable(
                name: "OrganizationUnits");

            migrationBuilder.DropTable(
                name: "ContiguousGroups");

            migrationBuilder.DropTable(
                name: "NewStorages");

            migrationBuilder.DropTable(
                name: "Storages");

            // DLPObservationSettings is the last table dropped, well after DLPObservationTargets.
            // When this call runs, nothing else created in the list remains to reference it.
            migrationBuilder.DropTable(
                name: "DLPObservationSettings");
        }
    }
}
