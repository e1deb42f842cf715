using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    /// <inheritdoc />
    public partial class InitialNetCore : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses the initial schema, so after it runs none of these tables remain. The
            // drop order matters: a table referenced by a foreign key can only be dropped after
            // every table that references it, or PostgreSQL rejects the drop. Link and child
            // tables therefore come first, and the tables they point at come afterwards.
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

            // From here the tables were referenced by the tables dropped above, so they could not
            // go any earlier. Moving one of these drops ahead of a table that still references it
            // makes the migration fail on that constraint.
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

            migrationBuilder.DropTable(
                name: "Aces");

            migrationBuilder.DropTable(
                name: "Macros");

            // ClientInfoes has to go before Clients and ClientTasks, the tables it is linked to,
            // which come later in this list.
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

            // Clients and ClientTasks are dropped only after ClientInfoes and the other
            // client-linked tables are gone.
            migrationBuilder.DropTable(
                name: "Clients");

            migrationBuilder.DropTable(
                name: "ClientTasks");

            migrationBuilder.DropTable(
                name: "OrganizationUnits");

            migrationBuilder.DropTable(
                name: "ContiguousGroups");

            // The storage and data-leak settings tables are dropped last because earlier tables
            // referenced them. Adding a table to the schema that references one of them means its
            // drop must be placed above these lines.
            migrationBuilder.DropTable(
                name: "NewStorages");

            migrationBuilder.DropTable(
                name: "Storages");

            // DLPObservationSettings comes after DLPObservationTargets, which was dropped near the
            // top.
            migrationBuilder.DropTable(
                name: "DLPObservationSettings");
        }
    }
}
