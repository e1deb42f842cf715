/*
 * Maps the domain entities onto a relational schema that already exists, on SQL Server or
 * PostgreSQL depending on the provider the constructors receive, and adds a few lookup and cleanup
 * helpers. Every constructor ends in the one that builds the options, and OnConfiguring then adds
 * the migrations service and the warning setting on top of them. DeleteUnusedStorages and
 * DeleteUnusedClients only queue removals in this context, so the caller has to run SaveChanges
 * between calls and call again until they return false. DeleteObsoleteWindowsSessions saves its
 * own work. OnModelCreating fixes the table, key, index and constraint names, the shadow foreign
 * keys, the join tables and the discriminators so that they match the schema.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ElvaLor.ClassesExtensions;
using System;
using System.Linq;
using System.Collections.Generic;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Cryptography;
using Group = ElvaLor.Enterprise.Entities.Group;
using Microsoft.EntityFrameworkCore.Proxies;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Migrations;
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable AutoPropertyCanBeMadeGetOnly.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global

#pragma warning disable 1591


namespace ElvaLor.Enterprise.Entities
{
    using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
    using ElvaLor.Enterprise.Entities.Properties;
    using System.ComponentModel.DataAnnotations.Schema;
    using Framework.Server;
    using Domain.Tasks;

    /// <summary>
    /// An instance tracks the entities it loads, and each cleanup method works only on that
    /// tracker. Queued removals are therefore written only by SaveChanges on the same instance. As
    /// with any DbContext, one instance should not be shared by threads running at the same time.
    /// </summary>
    public class LogEntities : DbContext
    {
        /// <summary>
        /// Static, so one value is shared by every LogEntities instance in the process, whatever
        /// thread created it. Setting it does not change the options of a context that has already
        /// been built.
        /// </summary>
        public static bool UseLogging { get; set; }

        /// <summary>
        /// For an entity without ToTable in OnModelCreating, EF Core takes the table name from its
        /// DbSet property name. Renaming a set such as Accounts therefore also renames its table in
        /// the model, and the model then no longer matches the database.
        /// </summary>
        public DbSet<Account> Accounts { get; set; }
        public DbSet<Ace> Aces { get; set; }
        /// <summary>
        /// The table of ClientInfo comes from this property name, ClientInfoes, which is the same
        /// name used in its key constraint PK_dbo.ClientInfoes below.
        /// </summary>
        public DbSet<ClientInfo> ClientInfoes { get; set; }
        public DbSet<ClientLicenseRuleCache> ClientLicenseRuleCaches { get; set; }
        /// <summary>
        /// FindClient and DeleteUnusedClients both read this set and both filter on IsUsed. A
        /// client row is never removed while its IsUsed is true.
        /// </summary>
        public DbSet<Client> Clients { get; set; }
        /// <summary>
        /// NewStorages and Storages are separate entity types with separate tables.
        /// OrganizationUnit has a nullable foreign key to each, and Client has a custom link to
        /// each.
        /// </summary>
        public DbSet<NewStorage> NewStorages { get; set; }
        public DbSet<Storage> Storages { get; set; }
        public DbSet<ServerSetting> ServerSettings { get; set; }
        /// <summary>
        /// Group is the alias set at the top of the file, so this resolves to
        /// ElvaLor.Enterprise.Entities.Group even if another Group type is in scope through the
        /// imported namespaces.
        /// </summary>
        public DbSet<Group> Groups { get; set; }

        /// <summary>
        /// Lists only the storages marked as used. This is an unsaved query, so each enumeration
        /// reads the database again.
        /// </summary>
        [NotMapped] public IQueryable<NewStorage> ActualStorages => NewStorages.Where(p => p.IsUsed);

        public DbSet<Contact> Contacts { get; set; }
        public DbSet<EventRuleCache> EventRuleCaches { get; set; }
        public DbSet<SecurityEventRuleCache> SecurityEventRuleCaches { get; set; }
        /// <summary>
        /// Events and EventLogs are the tables that DeleteUnusedClients trims in batches of 50000
        /// rows with raw SQL, outside the change tracker.
        /// </summary>
        public DbSet<Event> Events { get; set; }
        public DbSet<EventLog> EventLogs { get; set; }
        public DbSet<InfectedFile> InfectedFiles { get; set; }
        public DbSet<InfectedPath> InfectedPaths { get; set; }
        /// <summary>
        /// SettingsEventExInfo is mapped with ToTable to SettingsEventExInfoes, so this set's name
        /// does not decide its table.
        /// </summary>
        public DbSet<SettingsEventExInfo> SettingsEventsInfoes { get; set; }
        public DbSet<NotificationRule> NotificationRules { get; set; }
        public DbSet<Notification> Notifications { get; set; }
        public DbSet<OrganizationUnit> OrganizationUnits { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Session> Sessions { get; set; }
        public DbSet<SMTPServer> SMTPServers { get; set; }
        public DbSet<SecurityEvent> SecurityEvents { get; set; }
        /// <summary>
        /// The set is typed as the base Domain.ClientTask. Queries on it return rows of every
        /// registered subtype from the ClientTasks table, each one materialized as the type its
        /// Discriminator names.
        /// </summary>
        public DbSet<Domain.ClientTask> Tasks { get; set; }
        /// <summary>
        /// ToTable below maps this set to ClientinfoClientTasks, with a lower-case i, rather than
        /// to the property name.
        /// </summary>
        public DbSet<ClientinfoClientTask> ClientInfoClientTasks { get; set; }
        public DbSet<CommandTaskResponse> CommandTaskResponses { get; set; }
        /// <summary>
        /// ToTable maps the property UpdatesHistory to the table UpdatesInfoes, so the two names
        /// differ on purpose.
        /// </summary>
        public DbSet<Domain.UpdatesInfo> UpdatesHistory { get; set; }
        public DbSet<Permission> Permissions { get; set; }
        /// <summary>
        /// ToTable maps this set to the singular table ExtendedInfoStatus. FindClient loads these
        /// rows through ClientInfo.ExInfoStatuses.
        /// </summary>
        public DbSet<ExtendedInfoStatus> ExtendedStatuses { get; set; }
        public DbSet<ConsoleNotification> ConsoleNotifications { get; set; }
        public DbSet<Upload> Uploads { get; set; }
        /// <summary>
        /// Keyed by Name rather than by a numeric ID, so Find and Remove on this set take a worker
        /// name.
        /// </summary>
        public DbSet<TimedWorker> TimedWorkers { get; set; }
        public DbSet<SavedImage> SavedImages { get; set; }
        public DbSet<SavedImagesTask> SavedImagesTasks { get; set; }
        public DbSet<WindowsAccount> WindowsAccounts { get; set; }
        /// <summary>
        /// DeleteObsoleteWindowsSessions reads and trims this set. It reaches each session's
        /// storage through Client, OrganizationUnit and NewStorage.
        /// </summary>
        public DbSet<WindowsSession> WindowsSessions { get; set; }
        /// <summary>
        /// ToTable maps this set to the LocalUsersCatalogs table.
        /// </summary>
        public DbSet<LocalUsersCatalog> LocalUsers { get; set; }
        /// <summary>
        /// An OrganizationUnit points to a group through the nullable ContiguousGroup_ID, and a
        /// group reaches its units through Units.
        /// </summary>
        public DbSet<ContiguousGroup> ContiguousGroups { get; set; }

        /// <summary>
        /// The code writes local DateTime values into timestamp without time zone columns.
        /// </summary>
        static LogEntities()
        {
            // A static constructor runs once per process and before the first instance exists, so
            // the switch is in place before any LogEntities connects. AppContext switches are
            // process-wide, so this one also applies to any other Npgsql use in the same process.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        /// <summary>
        /// Every context migrates with its provider's migrations; the snapshots were made by an
        /// older EF, so the model drift check only warns.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // OnConfiguring runs on the builder that already holds the options passed to the base
            // constructor. Both settings are therefore added on top of the provider and logging
            // chosen there, whichever constructor created the context.
            optionsBuilder.ReplaceService<IMigrationsAssembly, ProviderMigrationsAssembly>()
                .ConfigureWarnings(w => w.Log(RelationalEventId.PendingModelChangesWarning));
        }

        /// <summary>
        /// Lazy loading is off by default, so callers must Include each navigation they read.
        /// </summary>
        public LogEntities(bool shouldLazyLoad = false)
            : this(Configuration.Current.Database, shouldLazyLoad)
        {
        }

        /// <summary>
        /// ConnectionString and SqlProvider are read from configDatabase before the base
        /// constructor runs, so a null configDatabase throws NullReferenceException at
        /// construction. The parameterless constructor reads Configuration.Current.Database each
        /// time it is called, so a later change of configuration affects only contexts created
        /// after it.
        /// </summary>
        public LogEntities(Configuration.DatabaseConf configDatabase, bool useLazyLoading = false)
            : this(configDatabase.ConnectionString, configDatabase.SqlProvider, useLazyLoading)
        {
        }

        /// <summary>
        /// The order of the builder calls does not matter, but every constructor ends up here, so
        /// the logging and the provider are chosen in one place.
        /// </summary>
        public LogEntities(string connectionString, SqlProvider provider, bool useLazyLoading = false)
            : base(new DbContextOptionsBuilder<LogEntities>().UseLazyLoading(useLazyLoading).UseLogging().UseSql(provider, connectionString).Options)
        {
        }

        /// <summary>
        /// Returns null when no storage has the default name. If more than one does,
        /// SingleOrDefault throws.
        /// </summary>
        public NewStorage GetDefaultStorage()
        {
            // The name comparison is turned into SQL, so case sensitivity follows the database
            // collation and not C# string equality. The entity returned is tracked, so changes
            // made to it are written by this context's SaveChanges.
            return NewStorages.SingleOrDefault(p => p.Name == Resources.DefaultStorageName);
        }

        /// <summary>
        /// Single throws when the default unit is missing or duplicated, so callers can rely on
        /// getting a unit whose NewStorage is loaded.
        /// </summary>
        public OrganizationUnit GetDefaultUnit()
        {
            // Include is part of the same query, so NewStorage arrives with the unit in one round
            // trip. The unit's Storage, ContiguousGroup and parent are not included, so they stay
            // null unless the context was built with lazy loading.
            return OrganizationUnits.Include(p => p.NewStorage).Single(p => p.Name == Resources.DefaultOrgUnitName);
        }

        /// <summary>
        /// Clients marked unused are treated as not found. The ClientInfo, ExInfoStatuses and
        /// OrganizationUnit navigations are loaded because callers read them without lazy loading.
        /// </summary>
        public Client FindClient(Guid clientGuid)
        {
            // SingleOrDefault makes two used clients with the same GUID throw
            // InvalidOperationException instead of picking one. A retired client is not found by
            // its GUID here, although its row and events stay in the database until
            // DeleteUnusedClients removes them. Including ClientInfo.ExInfoStatuses through the
            // member chain also loads ClientInfo itself.
            return Clients.Include(p => p.ClientInfo).Include(p => p.ClientInfo.ExInfoStatuses).Include(p => p.OrganizationUnit).SingleOrDefault(p => p.GUID == clientGuid && p.IsUsed == true);
        }

        /// <summary>
        /// Returns a query that has not run yet, so the caller's FirstOrDefault, and any filter
        /// added before it, runs against the whole include graph in one call. Starting Include(p
        /// =&gt; p.ModuleIdentities) or Include(p =&gt; p.Aces) again before each ThenInclude chain
        /// adds another branch under the same collection, while the collection itself is loaded
        /// once.
        /// </summary>
        private IQueryable<Storage> LoadStoragesWithDependencies()
        {
            // Including p.ObservationSettings.FileSystemTargets through a member chain loads
            // ObservationSettings as well as its targets. The three target lines therefore bring
            // in the settings row once and its three collections.
            return Storages
                    .Include(p => p.OrganizationUnits)
                    .Include(p => p.Certificates)
                    .Include(p => p.Settings)
                    .Include(p => p.ModuleIdentities).ThenInclude(p => p.VerInfo).ThenInclude(p => p.Attributes)
                    .Include(p => p.ModuleIdentities).ThenInclude(p => p.Paths).ThenInclude(p => p.ModulePaths)
                    .Include(p => p.ModuleIdentities).ThenInclude(p => p.Access)
                    .Include(p => p.Aces).ThenInclude(p => p.Key).ThenInclude(p => p.Privileges)
                    .Include(p => p.Aces).ThenInclude(p => p.Key).ThenInclude(p => p.Addresses)
                    .Include(p => p.Aces).ThenInclude(p => p.Users)
                    .Include(p => p.Aces).ThenInclude(p => p.TimeIntervals)
                    .Include(p => p.Acls).ThenInclude(p => p.Aces)
                    .Include(p => p.Acls).ThenInclude(p => p.AcesOrder)
                    .Include(p => p.Aces)
                    .Include(p => p.Usbs)
                    .Include(p => p.ObservationSettings.FileSystemTargets)
                    .Include(p => p.ObservationSettings.HTTPTargets)
                    .Include(p => p.ObservationSettings.RegistryTargets);
        }

        /// <summary>
        /// Deletes at most one unused storage per call, so each call stays bounded even though the
        /// storage graph is large. It returns true when a storage was queued for removal, so
        /// callers can repeat until it returns false. Nothing is written until SaveChanges runs.
        /// </summary>
        public bool DeleteUnusedStorages()
        {
            // Every navigation in the storage graph is loaded first so
            // MarkForDeleteAllDependencies can see and queue each dependent row. A navigation left
            // out of LoadStoragesWithDependencies would not be queued for deletion, and its
            // foreign key could then block the removal of the storage.
            var s = LoadStoragesWithDependencies().FirstOrDefault(p => p.IsUsed == false);

            // The loaded storage stays in the database until SaveChanges runs. A tracking query
            // made before that returns the same storage again, so the caller must save between
            // calls for the loop to move on. FirstOrDefault has no OrderBy, so when several
            // storages are unused, the database decides which one comes first.
            if (s != null)
            {
                // Dependencies are queued before the storage itself, so one SaveChanges call can
                // delete children and parent together.
                s.MarkForDeleteAllDependencies(this);
                // Remove sets the tracked storage to Deleted. Its aces and module identities are
                // linked with NoAction, so the database does not remove them for it, and only the
                // rows queued just before leave the storage free to delete.
                Storages.Remove(s);
                // true means a removal was queued, not that it was saved. If the later SaveChanges
                // fails, the storage and its dependents stay in the database.
                return true;
            }

            // Reached only when no storage has IsUsed false, which also covers an empty Storages
            // table.
            return false;
        }

        /// <summary>
        /// Removes one retired client in slices. Each call deletes up to 50000 Events, 50000
        /// EventLogs and 1000 Uploads for the client with the lowest ID that has IsUsed false. It
        /// returns true whenever such a client exists, even if the client row is still there, so
        /// callers loop until it returns false. The bulk deletes run at once in the database, but
        /// the removal of the client and its ClientInfo waits for SaveChanges.
        /// </summary>
        public bool DeleteUnusedClients()
        {
            // Ordering by ID keeps the same client selected on every call until it is gone.
            // Without it, batches could be spread over several clients.
            var client = Clients.Include(p => p.ClientInfo).Where(p => p.IsUsed == false).OrderBy(p => p.ID).FirstOrDefault();

            // null means no retired client is left. The caller's loop ends on this false.
            if (client == null) return false;

            // Take caps the count at the batch size, so a client with millions of events still
            // gets a cheap count. A result of 50000 means "at least one full batch", and more rows
            // may remain.
            var restEventsCount =
                Events.Where(e => e.ClientID == client.ID)
                    .Take(50000)
                    .Count();

            // ExecuteSqlRaw turns {0} and {1} into parameters, so the batch size and the ID are
            // not spliced into the SQL text. The raw delete skips the change tracker, so already
            // loaded Event entities are not updated.
            // PostgreSQL has no DELETE TOP: there the same batch is picked with LIMIT in a subquery.
            var isPostgreSql = Configuration.Current.Database.SqlProvider == SqlProvider.PostgreSQL;
            // A count of zero skips the delete, so a client with no events costs only the count
            // query for this table. On SQL Server, DELETE TOP picks any matching rows, which is
            // enough because every row of the client goes in the end.
            if (restEventsCount != 0)
            {
                // isPostgreSql comes from Configuration.Current, not from the provider passed to
                // this instance's constructor. PostgreSQL quoted identifiers are case-sensitive,
                // so "Events", "ID" and "ClientID" must match the mixed-case names in that schema
                // exactly.
                if (isPostgreSql)
                    Database.ExecuteSqlRaw(@"DELETE FROM ""Events"" WHERE ""ID"" IN (SELECT ""ID"" FROM ""Events"" WHERE ""ClientID"" = {1} LIMIT {0})", 50000, client.ID);
                else
                    Database.ExecuteSqlRaw(@"DELETE TOP ({0}) FROM [dbo].[Events] WHERE ClientID = {1}", 50000, client.ID);
            }

            // The counts are all taken before the delete that follows each of them. For example,
            // with exactly 50000 events the count is 50000, all of them are deleted, and the
            // client is not removed until the next call counts 0.
            var restEventLogsCount =
                EventLogs.Where(e => e.ClientID == client.ID)
                         .Take(50000)
                         .Count();

            // Handled like Events, with the same batch size of 50000. The EventLogs delete uses
            // its own count, so one table emptying earlier does not change the batches of the
            // other.
            if (restEventLogsCount != 0)
            {
                // The inner SELECT picks up to 50000 IDs for the client, and the outer DELETE
                // removes those rows, so each pass removes at most one batch.
                if (isPostgreSql)
                    Database.ExecuteSqlRaw(@"DELETE FROM ""EventLogs"" WHERE ""ID"" IN (SELECT ""ID"" FROM ""EventLogs"" WHERE ""ClientID"" = {1} LIMIT {0})", 50000, client.ID);
                else
                    Database.ExecuteSqlRaw(@"DELETE TOP ({0}) FROM [dbo].[EventLogs] WHERE ClientID = {1}", 50000, client.ID);
            }

            // Uploads are linked to the client by GUID rather than by ID, so this count and delete
            // use client.GUID.
            var restUploadsOfClientCount =
                Uploads.Where(u => u.UserGUID == client.GUID)
                       .Take(1000)
                       .Count();
            // Uploads use a batch of 1000 rather than 50000. For example, 2500 uploads take three
            // calls: 1000, then 1000, then 500, and only the third count is below 1000 and lets
            // the client go.
            if (restUploadsOfClientCount != 0)
            {
                // The GUID parameter is passed as a value, so the provider sends it in its own
                // GUID type rather than as text in the SQL.
                if (isPostgreSql)
                    Database.ExecuteSqlRaw(@"DELETE FROM ""Uploads"" WHERE ""ID"" IN (SELECT ""ID"" FROM ""Uploads"" WHERE ""UserGUID"" = {1} LIMIT {0})", 1000, client.GUID);
                else
                    Database.ExecuteSqlRaw(@"DELETE TOP ({0}) FROM [dbo].[Uploads] WHERE UserGUID = {1}", 1000, client.GUID);
            }

            // A count below the batch size means this pass deleted every remaining row of that
            // kind, so the client can go. For example, a count of 50000 events leaves the client
            // in place for another call, while a count of 12000 events and 0 uploads lets the
            // client be removed in this pass.
            if (restEventsCount < 50000 && restEventLogsCount < 50000 && restUploadsOfClientCount < 1000)
            {
                // ClientInfo is removed explicitly as well as by cascade, so the tracked graph
                // stays consistent before SaveChanges.
                ClientInfoes.Remove(client.ClientInfo);
                // Remove only queues the deletes. Until SaveChanges runs, the next call selects
                // the same client again, finds counts of zero and queues the same removal once
                // more, so callers must save between calls for the loop to end.
                Clients.Remove(client);
            }

            // true is returned whether or not the client was queued for removal in this pass. Only
            // a later call that finds no client with IsUsed false returns false.
            return true;
        }

        /// <summary>
        /// Deletes Windows sessions that show no activity for more than twice the heartbeat of
        /// their client's storage. Unlike the other cleanup methods, it saves its own changes and
        /// returns how many sessions it removed.
        /// </summary>
        public int DeleteObsoleteWindowsSessions()
        {
            // Counts only removals queued in this call. The same SaveChanges writes them, together
            // with any other pending changes of this context.
            var deletedCount = 0;

            // Client, OrganizationUnit and NewStorage are loaded eagerly because the loop reads
            // NewStorage.Id for each session. Without this, the loop would get a null reference,
            // or would make one lazy query per session.
            var sessions = WindowsSessions.Include(p => p.Client).ThenInclude(p => p.OrganizationUnit).ThenInclude(p => p.NewStorage);

            // GetStorage is called once for each NewStorage Id, and the result is reused for every
            // session in that storage. Many sessions usually share a few storages.
            var storageByStorageId = new Dictionary<int, Storage>();

            // Enumerating runs the query, so the sessions come from the database as they are at
            // that moment. Sessions added to the tracker but not yet saved are not included.
            foreach (var ws in sessions)
            {
                // If a session's client has no organization unit, or the unit has no NewStorage,
                // this line throws NullReferenceException. The method then stops before
                // SaveChanges, so no session is deleted in that call.
                if (!storageByStorageId.TryGetValue(ws.Client.OrganizationUnit.NewStorage.Id, out var storage))
                {
                    // The cache lives only for this call, so a heartbeat setting changed between
                    // calls is read again on the next run.
                    storage = ws.Client.OrganizationUnit.NewStorage.GetStorage();
                    storageByStorageId.Add(ws.Client.OrganizationUnit.NewStorage.Id, storage);
                }

                // If no heartbeat is set, 60 seconds is used. For example, a heartbeat of 30 gives
                // a limit of 60 seconds, and no heartbeat gives a limit of 120 seconds. The limit
                // is twice the heartbeat, so missing one heartbeat does not delete a live session.
                int obsoleteAfter = storage.GetSetting<int?>(Resources.Heartbeat, ClientType.Common) ?? 60 /*by default*/;
                // The heartbeat is treated as seconds, because the limit is compared with
                // TotalSeconds below.
                obsoleteAfter *= 2;

                // LastActivityTime is compared with the current time in UTC. A value stored in
                // local time would shift the limit by the UTC offset.
                if ((DateTime.Now.ToUniversalTime() - ws.LastActivityTime).TotalSeconds > obsoleteAfter)
                {
                    // Removing a session while the query is being enumerated only marks it in the
                    // change tracker. The rows are deleted when SaveChanges runs after the loop.
                    WindowsSessions.Remove(ws);
                    // Counted when the removal is queued. The number matches the rows deleted once
                    // SaveChanges below succeeds.
                    deletedCount++;
                }
            }

            // SaveChanges runs even when nothing was removed. In that case it makes no database
            // changes.
            SaveChanges();

            // If SaveChanges throws, no count is returned and the queued removals stay in this
            // context's tracker.
            return deletedCount;
        }

        /// <summary>
        /// Table, key, index and constraint names are given explicitly so the model matches the
        /// existing schema object for object. Renaming any of them would make the model differ from
        /// the database.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The constraint names keep the dbo prefix from the SQL Server schema. On PostgreSQL
            // the same string, dot included, is used as a plain constraint name.
            modelBuilder.Entity<Access>(entity =>
            {
                entity.ToTable("Accesses");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Accesses");
            });

            modelBuilder.Entity<Account>(entity =>
            {
                // The key is ID in upper case on Account, while other entities such as Access use
                // Id. Each HasKey has to name the property exactly as the class declares it.
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Accounts");
                // A new account gets organization unit 1 by default when no unit is set.
                // DeleteBehavior.ClientSetNull on a required key means that deleting the unit
                // while accounts are tracked makes SaveChanges fail instead of cascading.
                entity.Property<int>("OrganizationUnit_ID")
                        .IsRequired(true)
                        .HasDefaultValueSql("((1))");

                // With HasDefaultValue, EF Core leaves the column out of an INSERT when the
                // property holds its CLR default. Since the default is false here, a new account
                // gets false either way.
                entity.Property(e => e.IsLocked)
                    .HasDefaultValue(false);

                entity.Property(e => e.IsWindowsLoginEnable)
                    .HasDefaultValue(false);

                // The name passed to HasIndex already sets the database index name, so
                // HasDatabaseName repeats the same value.
                entity.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID").HasDatabaseName("IX_OrganizationUnit_ID");


                // WithMany() has no argument, so OrganizationUnit has no collection of accounts.
                // The accounts of a unit are found by querying Accounts on the shadow
                // OrganizationUnit_ID.
                entity.HasOne(d => d.OrganizationUnit)
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .OnDelete(DeleteBehavior.ClientSetNull)
                        .HasConstraintName("FK_dbo.Accounts_dbo.OrganizationUnits_OrganizationUnit_ID");
            });

            modelBuilder.Entity<Ace>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Aces");

                // The property Id is stored in the column ID. On PostgreSQL, where EF Core quotes
                // names, the case of this column name has to match the schema exactly.
                entity.Property(e => e.Id).HasColumnName("ID");

                // A new ace whose TypeInInt is 0 is inserted without the column, and the database
                // default of 0 applies.
                entity.Property(e => e.TypeInInt).HasDefaultValue(0);

                // Shadow foreign keys with underscores keep the existing column names without
                // adding properties to the entity classes.
                entity.Property<int?>("Key_Id");

                entity.Property<int?>("Storage_Id");

                entity.HasIndex(new[] { "Key_Id" }, "IX_Key_Id");

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // NoAction keeps the database from cascading through the many paths that lead from
                // a storage to an ace. SQL Server rejects cascade cycles and multiple cascade
                // paths, so dependents must be deleted explicitly, as MarkForDeleteAllDependencies
                // does.
                entity.HasOne(d => d.Key)
                    .WithMany()
                    .HasForeignKey("Key_Id")
                    .HasConstraintName("FK_dbo.Aces_dbo.Keys_Key_Id")
                    .OnDelete(DeleteBehavior.NoAction);

                // HasOne<Storage>() without a lambda means Ace has no navigation to its storage.
                // The two are linked only through the shadow Storage_Id and reached through
                // Storage.Aces.
                entity.HasOne<Storage>()
                    .WithMany(p => p.Aces)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Aces_dbo.Storages_Storage_Id")
                    .OnDelete(DeleteBehavior.NoAction);
            });

            // AceOrder is a link entity with its own Id key, unlike the AclAces join table below.
            // Nothing in the model stops the same ace from appearing more than once in one ACL's
            // order.
            modelBuilder.Entity<AceOrder>(entity =>
            {
                entity.ToTable("AceOrders");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.AceOrders");

                entity.Property<int?>("Ace_Id");

                entity.Property<int?>("Acl_Id");

                entity.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id");

                entity.HasIndex(new[] { "Acl_Id" }, "IX_Acl_Id");

                // Ace.AceOrders is the inverse of this link. With NoAction, deleting an ace that
                // still has order rows fails in the database unless those rows are deleted first.
                entity.HasOne(d => d.Ace)
                    .WithMany(p => p.AceOrders)
                    .HasForeignKey("Ace_Id")
                    .HasConstraintName("FK_dbo.AceOrders_dbo.Aces_Ace_Id")
                    .OnDelete(DeleteBehavior.NoAction);

                // Acl.AcesOrder is the collection that LoadStoragesWithDependencies loads as Acls
                // then AcesOrder.
                entity.HasOne(d => d.Acl)
                    .WithMany(p => p.AcesOrder)
                    .HasForeignKey("Acl_Id")
                    .HasConstraintName("FK_dbo.AceOrders_dbo.Acls_Acl_Id")
                    .OnDelete(DeleteBehavior.NoAction);
            });

            modelBuilder.Entity<Acl>(entity =>
            {
                entity.ToTable("Acls");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Acls");

                entity.Property<int?>("Storage_Id")
                    ;

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // No OnDelete is given, so the optional Storage_Id gets EF Core's default,
                // ClientSetNull. Tracked ACLs get a null Storage_Id when their storage is deleted,
                // and the database does not cascade. Certificates, Attributes, Usbs and other rows
                // linked by a nullable shadow key without OnDelete follow the same rule.
                entity.HasOne<Storage>()
                    .WithMany(p => p.Acls)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Acls_dbo.Storages_Storage_Id");

                // The join entity is a property bag, so an ACL and an ACE are linked only through
                // AclAces rows. The composite key means the same pair can be linked only once.
                entity.HasMany(d => d.Aces)
                    .WithMany(p => p.Acls)
                    .UsingEntity<Dictionary<string, object>>(
                    "AclAce",
                    r => r.HasOne<Ace>().WithMany().HasForeignKey("AceId").HasConstraintName("FK_dbo.AclAces_dbo.Aces_Ace_Id"),
                    l => l.HasOne<Acl>().WithMany().HasForeignKey("AclId").HasConstraintName("FK_dbo.AclAces_dbo.Acls_Acl_Id"),
                    j =>
                    {
                        j.HasKey("AclId", "AceId").HasName("PK_dbo.AclAces");

                        j.ToTable("AclAces");

                        // The indexes are named after the underscored columns, IX_Ace_Id and
                        // IX_Acl_Id, as in the schema, even though the model refers to the CLR
                        // names.
                        j.HasIndex(new[] { "AceId" }, "IX_Ace_Id");

                        j.HasIndex(new[] { "AclId" }, "IX_Acl_Id");

                        // The CLR names AclId and AceId map to the underscored columns, which is
                        // why each index and the key use the CLR names.
                        j.IndexerProperty<int>("AclId").HasColumnName("Acl_Id");

                        j.IndexerProperty<int>("AceId").HasColumnName("Ace_Id");
                    });
            });

            modelBuilder.Entity<Attribute>(entity =>
            {
                entity.ToTable("Attributes");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Attributes");

                entity.Property<int?>("VerInfo_Id")
                    ;

                entity.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id");

                // VerInfo.Attributes is the collection loaded by the ModuleIdentities, VerInfo,
                // Attributes chain in LoadStoragesWithDependencies.
                entity.HasOne<VerInfo>()
                    .WithMany(p => p.Attributes)
                    .HasForeignKey("VerInfo_Id")
                    .HasConstraintName("FK_dbo.Attributes_dbo.VerInfoes_VerInfo_Id");
            });

            modelBuilder.Entity<Certificate>(entity =>
            {
                entity.ToTable("Certificates");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Certificates");

                entity.Property<int?>("Storage_Id")
                    ;

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // Storage.Certificates is the inverse, and it is one of the collections
                // LoadStoragesWithDependencies includes.
                entity.HasOne<Storage>()
                    .WithMany(p => p.Certificates)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Certificates_dbo.Storages_Storage_Id");
            });


            modelBuilder.Entity<Client>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Clients");

                // Because the database default is true, EF Core leaves IsUsed out of the INSERT
                // when it holds false, the CLR default. A new client added with IsUsed false is
                // therefore stored as true, and it has to be marked unused by a later update.
                entity.Property(e => e.IsUsed)
                    .HasDefaultValue(true);

                entity.Property(e => e.IsLocalManagementDisabled)
                    .HasDefaultValue(false);

                // Both custom storage keys are nullable, so a client can point at a custom storage
                // of either kind, of both, or of neither.
                entity.Property<int?>("CustomNewStorage_Id")
                    ;

                entity.Property<int?>("CustomStorage_Id")
                    ;

                entity.Property<int?>("OrganizationUnit_ID")
                    ;

                entity.HasIndex(new[] { "CustomNewStorage_Id" }, "IX_CustomNewStorage_Id");

                entity.HasIndex(new[] { "CustomStorage_Id" }, "IX_CustomStorage_Id");

                entity.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID");

                // With no inverse and no OnDelete, deleting a tracked NewStorage sets
                // CustomNewStorage_Id to null on the tracked clients that point at it. The
                // CustomStorage link below behaves the same way.
                entity.HasOne(d => d.CustomNewStorage)
                    .WithMany()
                    .HasForeignKey("CustomNewStorage_Id")
                    .HasConstraintName("FK_dbo.Clients_dbo.NewStorages_CustomNewStorage_Id");

                entity.HasOne(d => d.CustomStorage)
                    .WithMany()
                    .HasForeignKey("CustomStorage_Id")
                    .HasConstraintName("FK_dbo.Clients_dbo.Storages_CustomStorage_Id");

                // OrganizationUnit.Clients is the inverse, so adding a client to a unit's Clients
                // sets its OrganizationUnit_ID when the changes are saved.
                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany(p => p.Clients)
                    .HasForeignKey("OrganizationUnit_ID")
                    .HasConstraintName("FK_dbo.Clients_dbo.OrganizationUnits_OrganizationUnit_ID");

                // The ClientAccounts join table has a composite key, so a client and an account
                // can be linked only once. Removing an account from Client.Accounts deletes only
                // the join row, not the account.
                entity.HasMany(d => d.Accounts)
                    .WithMany(p => p.Clients)
                    .UsingEntity<Dictionary<string, object>>(
                    "ClientAccount",
                    r => r.HasOne<Account>().WithMany().HasForeignKey("AccountId").HasConstraintName("FK_dbo.ClientAccounts_dbo.Accounts_Account_ID"),
                    l => l.HasOne<Client>().WithMany().HasForeignKey("ClientId").HasConstraintName("FK_dbo.ClientAccounts_dbo.Clients_Client_ID"),
                    j =>
                    {
                        j.HasKey("ClientId", "AccountId").HasName("PK_dbo.ClientAccounts");

                        j.ToTable("ClientAccounts");

                        j.HasIndex(new[] { "AccountId" }, "IX_Account_ID");

                        j.HasIndex(new[] { "ClientId" }, "IX_Client_ID");

                        j.IndexerProperty<int>("ClientId").HasColumnName("Client_ID");

                        j.IndexerProperty<int>("AccountId").HasColumnName("Account_ID");
                    });
            });

            modelBuilder.Entity<ClientInfo>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ClientInfoes");

                // HasDefaultValueSql passes the text to the database as it is, and ((1)) is valid
                // on both providers. When the property holds its CLR default on insert, the column
                // is left out and stored as 1.
                entity.Property(e => e.StorageType)
                    .HasDefaultValueSql("((1))");

                entity.Property(e => e.Type)
                    .HasDefaultValueSql("((1))");

                // Client_ID is a required int, so every ClientInfo must belong to a client before
                // it can be saved.
                entity.Property<int>("Client_ID")
                    .IsRequired(true);

                // The wrapper types are stored as their Value. Any change to how Value is read or
                // written changes the stored data.
                entity.Property(e => e.ProductVersion)
                    .HasConversion(version => version.Value, value => new ProductVersion { Value = value })
                    .HasColumnName("ProductVersion_Value");

                // EF Core does not pass null to a value converter. A null LicenseDays is written
                // as a null column without Value being read, and the reverse lambda builds a new
                // LicenseDays for each value read.
                entity.Property(e => e.DaysBeforeExpiration)
                    .HasConversion(days => days.Value, value => new LicenseDays { Value = value })
                    .HasColumnName("DaysBeforeExpiration_Value");

                // An empty GUID marks a machine that has not reported its GUID yet.
                entity.Property(e => e.MachineGuid)
                    .HasDefaultValue(Guid.Empty);

                // FindClient and DeleteUnusedClients both load ClientInfo through
                // Client.ClientInfo, the inverse of this one-to-one relationship.
                entity.HasIndex(new[] { "Client_ID" }, "IX_Client_ID");

                // ClientInfo is one-to-one with Client and is deleted by cascade with it.
                entity.HasOne(d => d.Client)
                    .WithOne(p => p.ClientInfo)
                    .HasForeignKey<ClientInfo>("Client_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_dbo.ClientInfoes_dbo.Clients_Client_ID");
            });

            modelBuilder.Entity<ClientLicenseRuleCache>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ClientLicenseRuleCaches");

                // Client_ID is nullable, so a cache row may exist without a client, while
                // ClientLicenseRule_ID below is a required int.
                entity.Property<int?>("Client_ID");

                // Being a required int with no OnDelete, this key gets EF Core's default Cascade
                // in the model: deleting a client license rule also deletes its cache rows.
                entity.Property<int>("ClientLicenseRule_ID")
                    ;

                entity.HasIndex(new[] { "ClientLicenseRule_ID" }, "IX_ClientLicenseRule_ID");

                entity.HasIndex(new[] { "Client_ID" }, "IX_Client_ID");

                entity.HasOne(d => d.Client)
                    .WithMany(p => p.ClientLicenseRuleCache)
                    .HasForeignKey("Client_ID")
                    .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.Clients_Client_ID");

                entity.HasOne(d => d.ClientLicenseRule)
                    .WithMany(p => p.ClientLicenseRuleCaches)
                    .HasForeignKey("ClientLicenseRule_ID")
                    .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.NotificationRules_ClientLicenseRule_ID");
            });

            modelBuilder.Entity<Domain.ClientTask>(entity =>
            {
                entity.ToTable("ClientTasks");

                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ClientTasks");

                // As with Account, the required unit key defaults to unit 1, and ClientSetNull
                // makes SaveChanges fail if a unit is deleted while its tasks are tracked.
                entity.Property<int>("OrganizationUnit_ID")
                    .IsRequired(true)
                    .HasDefaultValueSql("((1))");

                entity.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID");

                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany()
                    .HasForeignKey("OrganizationUnit_ID")
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_dbo.ClientTasks_dbo.OrganizationUnits_OrganizationUnit_ID");

                // All task subtypes share ClientTasks and are told apart by the string in
                // Discriminator. Renaming a subtype class changes the value written for new rows,
                // and older rows can no longer be read as that type.
                entity.HasDiscriminator<string>("Discriminator");
            });

            // Each subtype has to be registered here, or its rows cannot be loaded.
            modelBuilder.Entity<ScanClientTask>();
            // All subtypes share ClientTasks, so each subtype's own properties become columns of
            // that table that other subtypes leave empty.
            modelBuilder.Entity<UpdateClientTask>();
            modelBuilder.Entity<ProfileInfoTask>();
            modelBuilder.Entity<EmergencyModeTask>();
            modelBuilder.Entity<CommandTask>();
            modelBuilder.Entity<ProfileTask>();

            modelBuilder.Entity<ClientinfoClientTask>(entity =>
            {
                entity.ToTable("ClientinfoClientTasks");

                // A task is linked to a client at most once, because ClientInfoID and TaskID form
                // the key.
                entity.HasKey(e => new { e.ClientInfoID, e.TaskID })
                    .HasName("PK_dbo.ClientinfoClientTasks");

                // Naming the column after the property pins it, so renaming ClientInfoID in the
                // class would not rename the column. TaskID below is pinned the same way.
                entity.Property(e => e.ClientInfoID).HasColumnName("ClientInfoID");

                entity.Property(e => e.TaskID).HasColumnName("TaskID");

                // The two LinkedTask columns together hold the composite key of another link row.
                // EF Core treats the link as absent when either one is null.
                entity.Property<int?>("LinkedTask_ClientInfoID");

                entity.Property<int?>("LinkedTask_TaskID");

                entity.HasIndex(e => e.ClientInfoID, "IX_ClientInfoID");

                entity.HasIndex(new[] { "LinkedTask_ClientInfoID", "LinkedTask_TaskID" }, "IX_LinkedTask_ClientInfoID_LinkedTask_TaskID");

                entity.HasIndex(e => e.TaskID, "IX_TaskID");

                // ClientInfo.ClientTasks and ClientTask.ClientTasks both list these link rows, so
                // a link is reachable from the client side and from the task side.
                entity.HasOne(d => d.ClientInfo)
                    .WithMany(p => p.ClientTasks)
                    .HasForeignKey(d => d.ClientInfoID)
                    .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID");

                entity.HasOne(d => d.Task)
                    .WithMany(p => p.ClientTasks)
                    .HasForeignKey(d => d.TaskID)
                    .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID");

                // A linked task points at another link row through both key columns. NoAction is
                // needed because a cascade on a self-reference would be rejected.
                entity.HasOne(d => d.LinkedTask)
                    .WithMany()
                    .HasForeignKey("LinkedTask_ClientInfoID", "LinkedTask_TaskID")
                    .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID")
                    .OnDelete(DeleteBehavior.NoAction);
            });

            // The foreign key has two parts because ClientinfoClientTask has a two-part key. A
            // response is attached to a link only when both shadow columns are set.
            modelBuilder.Entity<CommandTaskResponse>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.CommandTaskResponses");

                entity.Property<int?>("ClientinfoClientTask_ClientInfoID");

                entity.Property<int?>("ClientinfoClientTask_TaskID");

                entity.HasIndex(new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" }, "IX_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");

                // There is no navigation from a response to its link. Responses are reached
                // through ClientinfoClientTask.CommandResponses.
                entity.HasOne<ClientinfoClientTask>()
                    .WithMany(p => p.CommandResponses)
                    .HasForeignKey("ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID")
                    .HasConstraintName("FK_dbo.CommandTaskResponses_dbo.ClientinfoClientTasks_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");
            });

            modelBuilder.Entity<ConsoleNotification>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ConsoleNotifications");

                // Session_SessionId is a non-nullable Guid, so the relationship is required, and
                // with no OnDelete EF Core's default Cascade applies in the model: deleting a
                // session also deletes its console notifications.
                entity.Property<Guid>("Session_SessionId");

                entity.HasIndex(new[] { "Session_SessionId" }, "IX_Session_SessionId");

                entity.HasOne(d => d.Session)
                    .WithMany(p => p.ConsoleNotifications)
                    .HasForeignKey("Session_SessionId")
                    .HasConstraintName("FK_dbo.ConsoleNotifications_dbo.Sessions_Session_SessionId");
            });

            modelBuilder.Entity<Contact>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Contacts");

                // The int is non-nullable, so this key is required even without IsRequired. It
                // defaults to unit 1 and follows the same ClientSetNull rule as accounts.
                entity.Property<int>("OrganizationUnit_ID")
                    .HasDefaultValueSql("((1))");

                entity.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID");

                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany()
                    .HasForeignKey("OrganizationUnit_ID")
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_dbo.Contacts_dbo.OrganizationUnits_OrganizationUnit_ID");
            });

            modelBuilder.Entity<ContiguousGroup>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ContiguousGroups");
            });

            // This type has no DbSet and no ToTable, so EF Core names its table after the class,
            // DLPObservationSettings, which matches the key name given here.
            modelBuilder.Entity<DLPObservationSettings>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.DLPObservationSettings");
            });

            // Three nullable keys let one table serve three collections of DLPObservationSettings.
            // Which collection a row belongs to depends on which key it sets.
            modelBuilder.Entity<DLPObservationTarget>(entity =>
            {
                entity.ToTable("DLPObservationTargets");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.DLPObservationTargets");

                entity.Property<int?>("FileSystemTarget_Id");

                entity.Property<int?>("HttpTarget_Id");

                entity.Property<int?>("RegistryTarget_Id");

                entity.HasIndex(new[] { "FileSystemTarget_Id" }, "IX_FileSystemTarget_Id");

                entity.HasIndex(new[] { "HttpTarget_Id" }, "IX_HttpTarget_Id");

                entity.HasIndex(new[] { "RegistryTarget_Id" }, "IX_RegistryTarget_Id");

                entity.HasOne(d => d.FileSystemTarget)
                    .WithMany(p => p.FileSystemTargets)
                    .HasForeignKey("FileSystemTarget_Id")
                    .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_FileSystemTarget_Id");

                // The property is HttpTarget and the column HttpTarget_Id, while the inverse
                // collection is HTTPTargets. Each name has to be used exactly as written.
                entity.HasOne(d => d.HttpTarget)
                    .WithMany(p => p.HTTPTargets)
                    .HasForeignKey("HttpTarget_Id")
                    .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_HttpTarget_Id");

                entity.HasOne(d => d.RegistryTarget)
                    .WithMany(p => p.RegistryTargets)
                    .HasForeignKey("RegistryTarget_Id")
                    .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_RegistryTarget_Id");
            });

            modelBuilder.Entity<Event>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Events");

                // This index backs the per-client counts and batch deletes in DeleteUnusedClients,
                // which filter Events by ClientID alone.
                entity.HasIndex(e => e.ClientID, "IX_ClientID");

                entity.HasIndex(e => e.OccurrenceTime, "IX_OccurenceTime");

                entity.HasIndex(e => e.TaskID, "IX_TaskID");

                // __Disc__ is an ordinary column with a length of at most 128.
                entity.Property(e => e.Disc).HasColumnName("__Disc__")
                    .HasMaxLength(128);

                // Client.Events is the inverse, so loading a client's events through the
                // navigation reads the same rows that the raw deletes remove.
                entity.HasOne(d => d.Client)
                    .WithMany(p => p.Events)
                    .HasForeignKey(d => d.ClientID)
                    .HasConstraintName("FK_dbo.Events_dbo.Clients_ClientID");

                // WithMany() has no argument, so a task has no collection of its events. They are
                // found by querying Events by TaskID.
                entity.HasOne(d => d.Task)
                    .WithMany()
                    .HasForeignKey(d => d.TaskID)
                    .HasConstraintName("FK_dbo.Events_dbo.ClientTasks_TaskID");
            });

            modelBuilder.Entity<EventLog>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.EventLogs");

                // As with Events, the ClientID index serves the per-client batch count and delete
                // in DeleteUnusedClients.
                entity.HasIndex(e => e.ClientID, "IX_ClientID");

                entity.HasIndex(e => e.OccurrenceTime, "IX_OccurrenceTime");

                entity.HasOne(d => d.Client)
                    .WithMany()
                    .HasForeignKey(d => d.ClientID)
                    .HasConstraintName("FK_dbo.EventLogs_dbo.Clients_ClientID");
            });

            modelBuilder.Entity<EventRuleCache>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.EventRuleCaches");

                // long? matches the long key of Event, and the nullable type makes the link to an
                // event optional.
                entity.Property<long?>("Event_ID");

                // EventRule_ID is a required int with no OnDelete, so in the model deleting an
                // event rule cascades to its caches.
                entity.Property<int>("EventRule_ID")
                    ;

                entity.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID");

                entity.HasIndex(new[] { "Event_ID" }, "IX_Event_ID");

                entity.HasOne(d => d.Event)
                    .WithMany(p => p.EventRuleCache)
                    .HasForeignKey("Event_ID")
                    .HasConstraintName("FK_dbo.EventRuleCaches_dbo.Events_Event_ID");

                entity.HasOne(d => d.EventRule)
                    .WithMany(p => p.EventRuleCaches)
                    .HasForeignKey("EventRule_ID")
                    .HasConstraintName("FK_dbo.EventRuleCaches_dbo.NotificationRules_EventRule_ID");
            });

            modelBuilder.Entity<ExtendedInfoStatus>(entity =>
            {
                entity.ToTable("ExtendedInfoStatus");

                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ExtendedInfoStatus");

                // Required, so in the model deleting a ClientInfo cascades to its extended
                // statuses, because no OnDelete overrides EF Core's default.
                entity.Property<int>("ClientInfo_ID")
                    .IsRequired(true);

                entity.HasIndex(new[] { "ClientInfo_ID" }, "IX_ClientInfo_ID");

                entity.HasOne(d => d.ClientInfo)
                    .WithMany(p => p.ExInfoStatuses)
                    .HasForeignKey("ClientInfo_ID")
                    .HasConstraintName("FK_dbo.ExtendedInfoStatus_dbo.ClientInfoes_ClientInfo_ID");
            });

            modelBuilder.Entity<Group>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Groups");
            });

            modelBuilder.Entity<InfectedFile>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.InfectedFiles");

                // InfectedFile uses a key property declared on the class rather than a shadow key,
                // so the index is given by lambda.
                entity.HasIndex(e => e.InfectedPathID, "IX_InfectedPathID");

                entity.HasOne(d => d.InfectedPath)
                    .WithMany(p => p.InfectedFiles)
                    .HasForeignKey(d => d.InfectedPathID)
                    .HasConstraintName("FK_dbo.InfectedFiles_dbo.InfectedPaths_InfectedPathID");
            });

            modelBuilder.Entity<InfectedPath>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.InfectedPaths");

                // Event_ID is a non-nullable long, so the link is required, and with no OnDelete
                // EF Core's default Cascade applies: deleting an event also deletes its infected
                // paths in the model.
                entity.Property<long>("Event_ID")
                    ;

                entity.HasIndex(new[] { "Event_ID" }, "IX_Event_ID");

                entity.HasOne(d => d.Event)
                    .WithMany(p => p.Infecteds)
                    .HasForeignKey("Event_ID")
                    .HasConstraintName("FK_dbo.InfectedPaths_dbo.Events_Event_ID");
            });

            modelBuilder.Entity<Key>(entity =>
            {
                entity.ToTable("Keys");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Keys");


                // The key subtypes listed next all share the Keys table and are told apart by the
                // string in Discriminator. Their rows are read back as the type that string names.
                entity.HasDiscriminator<string>("Discriminator");
            });

            // Each subtype has to be registered for its rows to be loaded. A row whose
            // Discriminator names a type missing from this list cannot be read.
            modelBuilder.Entity<RegistryKey>();
            modelBuilder.Entity<FileKey>();
            modelBuilder.Entity<LoadImageKey>();
            modelBuilder.Entity<NetworkKey>();
            modelBuilder.Entity<AccessRightsKey>();
            modelBuilder.Entity<AccessFlagKey>();
            modelBuilder.Entity<DeviceKey>();

            modelBuilder.Entity<LocalUsersCatalog>(entity =>
            {
                entity.ToTable("LocalUsersCatalogs");

                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.LocalUsersCatalogs");

                entity.HasIndex(e => e.ClientId, "IX_ClientId");

                // WithMany() has no argument, so a client has no collection of local user
                // catalogs, and the index on ClientId serves lookups by client.
                entity.HasOne(d => d.Client)
                    .WithMany()
                    .HasForeignKey(d => d.ClientId)
                    .HasConstraintName("FK_dbo.LocalUsersCatalogs_dbo.Clients_ClientId");
            });

            modelBuilder.Entity<Macros>(entity =>
            {
                entity.ToTable("Macros");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Macros");

                entity.Property<int?>("Storage_Id")
                    ;

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // Storage.Macroses is the inverse collection, and each Macros owns its Values
                // through the shadow Macros_Id configured for Value below.
                entity.HasOne<Storage>()
                    .WithMany(p => p.Macroses)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Macros_dbo.Storages_Storage_Id");
            });

            modelBuilder.Entity<ModuleIdentity>(entity =>
            {
                entity.ToTable("ModuleIdentities");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.ModuleIdentities");

                // Account defaults through SQL text, ((0)), while the flags below use
                // HasDefaultValue(0). Either way, a CLR default of 0 on insert leaves the column
                // to the database.
                entity.Property(e => e.Account)
                    .HasDefaultValueSql("((0))");

                entity.Property(e => e.MustPresentSys)
                    .HasDefaultValue(0);

                entity.Property(e => e.MustPresentLogin)
                    .HasDefaultValue(0);

                entity.Property(e => e.SaveHistory)
                    .HasDefaultValue(0);

                entity.Property(e => e.Threshold)
                    .HasDefaultValue(0);

                // Access_Id, Paths_Id and VerInfo_Id are required ints with NoAction. Deleting an
                // Access, Paths or VerInfo that a module identity still points to fails in the
                // database rather than cascading.
                entity.Property<int>("Access_Id")
                    ;

                entity.Property<int>("Paths_Id")
                    ;

                // int? already makes Storage_Id optional, and IsRequired(false) states the same
                // thing.
                entity.Property<int?>("Storage_Id")
                    .IsRequired(false);

                entity.Property<int>("VerInfo_Id")
                    ;

                entity.HasIndex(new[] { "Access_Id" }, "IX_Access_Id");

                entity.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id");

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                entity.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id");

                // WithMany() has no argument, so an Access does not list its module identities.
                // The link is followed only from ModuleIdentity.Access, as
                // LoadStoragesWithDependencies does.
                entity.HasOne(d => d.Access)
                    .WithMany()
                    .HasForeignKey("Access_Id")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Accesses_Access_Id");

                entity.HasOne(d => d.Paths)
                    .WithMany()
                    .HasForeignKey("Paths_Id")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Paths_Paths_Id");

                entity.HasOne<Storage>()
                    .WithMany(p => p.ModuleIdentities)
                    .HasForeignKey("Storage_Id")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Storages_Storage_Id");

                entity.HasOne(d => d.VerInfo)
                    .WithMany()
                    .HasForeignKey("VerInfo_Id")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.ModuleIdentities_dbo.VerInfoes_VerInfo_Id");
            });

            modelBuilder.Entity<NetworkAddress>(entity =>
            {
                entity.ToTable("NetworkAddresses");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.NetworkAddresses");

                // With a default of 0, an address whose Log holds 0 is inserted without the
                // column.
                entity.Property(e => e.Log)
                    .HasDefaultValue(0);

                entity.Property<int?>("Key_Id");

                entity.HasIndex(new[] { "Key_Id" }, "IX_Key_Id");

                // Key.Addresses is the inverse, loaded through the Aces, Key, Addresses chain in
                // LoadStoragesWithDependencies.
                entity.HasOne<Key>()
                    .WithMany(p => p.Addresses)
                    .HasForeignKey("Key_Id")
                    .HasConstraintName("FK_dbo.NetworkAddresses_dbo.Keys_Key_Id");

                // NetworkAddresses holds both NetworkSource and NetworkTarget rows, told apart by
                // the string in Discriminator.
                entity.HasDiscriminator<string>("Discriminator");
            });

            modelBuilder.Entity<NetworkSource>();
            modelBuilder.Entity<NetworkTarget>();

            modelBuilder.Entity<NewStorage>(entity =>
            {
                // NewStorage needs only its key name here. GetDefaultStorage and ActualStorages
                // query it by Name and IsUsed.
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.NewStorages");
            });

            modelBuilder.Entity<Notification>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Notifications");

                // Required through its non-nullable int, with a default of unit 1 and the same
                // ClientSetNull rule as the other unit links.
                entity.Property<int>("OrganizationUnit_ID")
                    .HasDefaultValueSql("((1))")
                    ;

                entity.Property(e => e.ShowInConsole)
                    .HasDefaultValue(false);

                entity.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID");

                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany()
                    .HasForeignKey("OrganizationUnit_ID")
                    .OnDelete(DeleteBehavior.ClientSetNull)
                    .HasConstraintName("FK_dbo.Notifications_dbo.OrganizationUnits_OrganizationUnit_ID");

                // The join table NotificationContact keeps a singular name. Its composite key lets
                // a notification list the same contact only once.
                entity.HasMany(d => d.Contacts)
                    .WithMany(p => p.Notifications)
                    .UsingEntity<Dictionary<string, object>>(
                    "NotificationContact",
                    r => r.HasOne<Contact>().WithMany().HasForeignKey("ContactsId").HasConstraintName("FK_dbo.NotificationContact_dbo.Contacts_Contacts_ID"),
                    l => l.HasOne<Notification>().WithMany().HasForeignKey("NotificationsId").HasConstraintName("FK_dbo.NotificationContact_dbo.Notifications_Notifications_ID"),
                    j =>
                    {
                        j.HasKey("NotificationsId", "ContactsId").HasName("PK_dbo.NotificationContact");

                        j.ToTable("NotificationContact");

                        j.HasIndex(new[] { "ContactsId" }, "IX_Contacts_ID");

                        j.HasIndex(new[] { "NotificationsId" }, "IX_Notifications_ID");

                        j.IndexerProperty<int>("NotificationsId").HasColumnName("Notifications_ID");

                        j.IndexerProperty<int>("ContactsId").HasColumnName("Contacts_ID");
                    });
            });

            modelBuilder.Entity<NotificationRule>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.NotificationRules");

                // Notification_ID is a required int, so every rule belongs to exactly one
                // notification through the one-to-one link below.
                entity.Property<int>("Notification_ID")
                    ;

                entity.HasIndex(new[] { "Notification_ID" }, "IX_Notification_ID");

                // With NoAction, a notification cannot be deleted in the database while a rule
                // still points to it, so the rule has to be deleted first.
                entity.HasOne(d => d.Notification)
                    .WithOne(p => p.NotificationRule)
                    .HasForeignKey<NotificationRule>("Notification_ID")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.NotificationRules_dbo.Notifications_Notification_ID");

                // All notification rule subtypes share one table and use __Disc__ as their
                // discriminator.
                entity.HasDiscriminator<string>("__Disc__");
            });

            modelBuilder.Entity<ClientConnectionControlRule>(entity =>
            {
                // ClientID belongs to this subtype only, so in the shared NotificationRules table
                // it stays empty for rows of other rule types.
                entity.HasIndex(e => e.ClientID, "IX_ClientID");

                // Rules tied to a client are deleted with the client by cascade.
                entity.HasOne(d => d.Client)
                    .WithMany()
                    .HasForeignKey(d => d.ClientID)
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_dbo.NotificationRules_dbo.Clients_ClientID");
            });

            // These rule subtypes need no configuration of their own beyond being registered in
            // the hierarchy. Their rows are read back through the value stored in __Disc__.
            modelBuilder.Entity<ClientLicenseRule>();

            modelBuilder.Entity<EventRule>();
            modelBuilder.Entity<ActivityControlOffRule>();
            modelBuilder.Entity<PolicyViolationRule>();
            modelBuilder.Entity<ProcessLaunchDenyRule>();
            modelBuilder.Entity<ProcessLaunchNameRule>();
            modelBuilder.Entity<VirusScanThreatsFoundRule>();
            modelBuilder.Entity<MinDiskSpaceRule>();

            modelBuilder.Entity<OrgUnitConnectionControlRule>(entity =>
            {
                // OrgUnitID lives in the shared table, like ClientID for the client rule, and is
                // empty for rows of other subtypes.
                entity.HasIndex(e => e.OrgUnitID, "IX_OrgUnitID");

                // Period is stored in Period1, because this shared table already has a column
                // named Period.
                entity.Property(e => e.Period).HasColumnName("Period1");

                // Rules tied to an organization unit are deleted with the unit by cascade.
                entity.HasOne(d => d.OrgUnit)
                    .WithMany()
                    .HasForeignKey(d => d.OrgUnitID)
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_dbo.NotificationRules_dbo.OrganizationUnits_OrgUnitID");

            });
            modelBuilder.Entity<SecurityEventRule>();

            modelBuilder.Entity<OrganizationUnit>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.OrganizationUnits");

                // Every foreign key of a unit is nullable, so a unit can exist without a group, a
                // parent, a NewStorage or a Storage.
                entity.Property<int?>("ContiguousGroup_ID");

                entity.Property<int?>("NewStorage_Id");

                // The parent link points back at OrganizationUnits itself. With no OnDelete on an
                // optional key, deleting a tracked parent sets ParentOrganizationUnit_ID to null
                // on its tracked children.
                entity.Property<int?>("ParentOrganizationUnit_ID");

                entity.Property<int?>("Storage_Id");

                entity.HasIndex(new[] { "ContiguousGroup_ID" }, "IX_ContiguousGroup_ID");

                entity.HasIndex(new[] { "NewStorage_Id" }, "IX_NewStorage_Id");

                entity.HasIndex(new[] { "ParentOrganizationUnit_ID" }, "IX_ParentOrganizationUnit_ID");

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                entity.HasOne(d => d.ContiguousGroup)
                    .WithMany(p => p.Units)
                    .HasForeignKey("ContiguousGroup_ID")
                    .HasConstraintName("FK_dbo.OrganizationUnits_dbo.ContiguousGroups_ContiguousGroup_ID");

                // NewStorage.OrganizationUnits is the inverse. DeleteObsoleteWindowsSessions and
                // GetDefaultUnit read this navigation from the unit side.
                entity.HasOne(d => d.NewStorage)
                    .WithMany(p => p.OrganizationUnits)
                    .HasForeignKey("NewStorage_Id")
                    .HasConstraintName("FK_dbo.OrganizationUnits_dbo.NewStorages_NewStorage_Id");

                // WithMany() has no argument, so a unit has no collection of child units. Children
                // are found by querying units whose ParentOrganizationUnit_ID matches.
                entity.HasOne(d => d.ParentOrganizationUnit)
                    .WithMany()
                    .HasForeignKey("ParentOrganizationUnit_ID")
                    .HasConstraintName("FK_dbo.OrganizationUnits_dbo.OrganizationUnits_ParentOrganizationUnit_ID");

                // Storage.OrganizationUnits is the collection that LoadStoragesWithDependencies
                // includes first.
                entity.HasOne(d => d.Storage)
                    .WithMany(p => p.OrganizationUnits)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.OrganizationUnits_dbo.Storages_Storage_Id");
            });

            modelBuilder.Entity<ModulePath>(entity =>
            {
                // The class ModulePath maps to the table Path, while Paths below has no ToTable
                // and takes its table name from the class name, Paths.
                entity.ToTable("Path");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Path");

                entity.Property<int?>("Paths_Id")
                    ;

                entity.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id");

                // Paths.ModulePaths is the inverse, loaded through the ModuleIdentities, Paths,
                // ModulePaths chain.
                entity.HasOne<Paths>()
                    .WithMany(p => p.ModulePaths)
                    .HasForeignKey("Paths_Id")
                    .HasConstraintName("FK_dbo.Path_dbo.Paths_Paths_Id");
            });

            modelBuilder.Entity<Paths>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Paths");
            });

            modelBuilder.Entity<Permission>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Permissions");

                entity.Property<int>("Role_ID")
                    ;

                entity.HasIndex(new[] { "Role_ID" }, "IX_Role_ID");

                // Role_ID is required and uses NoAction, so a role cannot be deleted in the
                // database while it still has permissions.
                entity.HasOne(d => d.Role)
                    .WithMany(p => p.Permissions)
                    .HasForeignKey("Role_ID")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.Permissions_dbo.Roles_Role_ID");
            });

            modelBuilder.Entity<Privilege>(entity =>
            {
                entity.ToTable("Privileges");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Privileges");

                entity.Property<int?>("Key_Id");

                entity.HasIndex(new[] { "Key_Id" }, "IX_Key_Id");

                // Key.Privileges is loaded through the Aces, Key, Privileges chain in
                // LoadStoragesWithDependencies.
                entity.HasOne<Key>()
                    .WithMany(p => p.Privileges)
                    .HasForeignKey("Key_Id")
                    .HasConstraintName("FK_dbo.Privileges_dbo.Keys_Key_Id");
            });

            modelBuilder.Entity<Role>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Roles");

                // With a default of false, a role created with InternalRole false is inserted
                // without the column, and the result is the same.
                entity.Property(e => e.InternalRole)
                    .HasDefaultValue(false);

                // The RoleAccounts join table has a composite key, so an account holds a given
                // role only once. Its indexes are named after the underscored columns.
                entity.HasMany(d => d.Accounts)
                    .WithMany(p => p.Roles)
                    .UsingEntity<Dictionary<string, object>>(
                    "RoleAccount",
                    r => r.HasOne<Account>().WithMany().HasForeignKey("AccountId").HasConstraintName("FK_dbo.RoleAccounts_dbo.Accounts_Account_ID"),
                    l => l.HasOne<Role>().WithMany().HasForeignKey("RoleId").HasConstraintName("FK_dbo.RoleAccounts_dbo.Roles_Role_ID"),
                    j =>
                    {
                        j.HasKey("RoleId", "AccountId").HasName("PK_dbo.RoleAccounts");

                        j.ToTable("RoleAccounts");

                        j.HasIndex(new[] { "AccountId" }, "IX_Account_ID");

                        j.HasIndex(new[] { "RoleId" }, "IX_Role_ID");

                        j.IndexerProperty<int>("RoleId").HasColumnName("Role_ID");

                        j.IndexerProperty<int>("AccountId").HasColumnName("Account_ID");
                    });
            });

            modelBuilder.Entity<SavedImage>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SavedImages");

                entity.HasIndex(e => e.OrganizationUnitId, "IX_OrganizationUnitId");

                // OrganizationUnitId is a key property on the class, so the index and the foreign
                // key are given by lambda instead of by shadow name.
                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany()
                    .HasForeignKey(d => d.OrganizationUnitId)
                    .HasConstraintName("FK_dbo.SavedImages_dbo.OrganizationUnits_OrganizationUnitId");
            });

            modelBuilder.Entity<SavedImagesTask>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SavedImagesTasks");

                entity.HasIndex(e => e.ImageID, "IX_ImageID");

                entity.HasIndex(e => e.TargetClientID, "IX_TargetClientID");

                // Neither link has an inverse, so an image does not list its tasks and a client
                // does not list the saved-image tasks aimed at it.
                entity.HasOne(d => d.Image)
                    .WithMany()
                    .HasForeignKey(d => d.ImageID)
                    .HasConstraintName("FK_dbo.SavedImagesTasks_dbo.SavedImages_ImageID");

                entity.HasOne(d => d.TargetClient)
                    .WithMany()
                    .HasForeignKey(d => d.TargetClientID)
                    .HasConstraintName("FK_dbo.SavedImagesTasks_dbo.Clients_TargetClientID");
            });

            modelBuilder.Entity<ScUser>(entity =>
            {
                entity.ToTable("ScUsers");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.ScUsers");

                entity.Property<int?>("Ace_Id")
                    ;

                entity.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id");

                // Ace.ScUsers is the inverse. Unlike Ace.Users, it is not part of the graph
                // LoadStoragesWithDependencies loads.
                entity.HasOne<Ace>()
                    .WithMany(p => p.ScUsers)
                    .HasForeignKey("Ace_Id")
                    .HasConstraintName("FK_dbo.ScUsers_dbo.Aces_Ace_Id");
            });

            modelBuilder.Entity<SecurityEvent>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SecurityEvents");

                entity.HasIndex(e => e.OrganizationUnitId, "IX_OrganizationUnitId");

                // A security event belongs to an organization unit, not to a client, so
                // DeleteUnusedClients does not touch these rows.
                entity.HasOne(d => d.OrganizationUnit)
                    .WithMany()
                    .HasForeignKey(d => d.OrganizationUnitId)
                    .HasConstraintName("FK_dbo.SecurityEvents_dbo.OrganizationUnits_OrganizationUnitId");
            });

            modelBuilder.Entity<SecurityEventRuleCache>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SecurityEventRuleCaches");

                // Event_ID is int? here but long? in EventRuleCache. Each has to match the key
                // type of the event entity it references.
                entity.Property<int?>("Event_ID");

                entity.Property<int>("EventRule_ID")
                    ;

                entity.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID");

                entity.HasIndex(new[] { "Event_ID" }, "IX_Event_ID");

                entity.HasOne(d => d.Event)
                    .WithMany()
                    .HasForeignKey("Event_ID")
                    .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.SecurityEvents_Event_ID");

                // NotificationRule exposes SecurityEventRuleCaches, so the same rule table is the
                // target of both kinds of cache.
                entity.HasOne(d => d.EventRule)
                    .WithMany(p => p.SecurityEventRuleCaches)
                    .HasForeignKey("EventRule_ID")
                    .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.NotificationRules_EventRule_ID");
            });

            modelBuilder.Entity<ServerSetting>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.ServerSettings");
            });

            modelBuilder.Entity<Session>(entity =>
            {
                // SessionId is a Guid key. ConsoleNotification links to it through the shadow
                // Session_SessionId.
                entity.HasKey(e => e.SessionId)
                    .HasName("PK_dbo.Sessions");

                // SessionId is never generated by the database, so the code must set a unique GUID
                // before inserting a session.
                entity.Property(e => e.SessionId)
                    .ValueGeneratedNever();

                // SessionAccount_ID is a required int, so every session must have an account
                // before it can be saved.
                entity.Property<int>("SessionAccount_ID")
                    ;

                entity.HasIndex(new[] { "SessionAccount_ID" }, "IX_SessionAccount_ID");
                // NoAction means an account cannot be deleted while its sessions still exist.
                entity.HasOne(d => d.SessionAccount)
                    .WithMany(p => p.Sessions)
                    .HasForeignKey("SessionAccount_ID")
                    .OnDelete(DeleteBehavior.NoAction)
                    .HasConstraintName("FK_dbo.Sessions_dbo.Accounts_SessionAccount_ID");
            });

            modelBuilder.Entity<Setting>(entity =>
            {
                entity.ToTable("Settings");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Settings");

                entity.Property<int?>("Storage_Id")
                    ;

                // A setting whose ClientType holds 0 is inserted without the column, and the
                // database stores 0.
                entity.Property(e => e.ClientType)
                    .HasDefaultValue(0);

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // Setting has a Storage navigation and Storage lists its Settings, so a setting
                // can be read from either side.
                entity.HasOne(d => d.Storage)
                    .WithMany(p => p.Settings)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Settings_dbo.Storages_Storage_Id");
            });

            modelBuilder.Entity<SettingsEventExInfo>(entity =>
            {
                entity.ToTable("SettingsEventExInfoes");

                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SettingsEventExInfoes");

                // Event_ID is a non-nullable long with no OnDelete, so in the model deleting an
                // event cascades to these rows.
                entity.Property<long>("Event_ID")
                    ;

                entity.HasIndex(new[] { "Event_ID" }, "IX_Event_ID");

                entity.HasOne(d => d.Event)
                    .WithMany(p => p.SettingsInfoList)
                    .HasForeignKey("Event_ID")
                    .HasConstraintName("FK_dbo.SettingsEventExInfoes_dbo.Events_Event_ID");
            });

            modelBuilder.Entity<SMTPServer>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.SMTPServers");
            });

            modelBuilder.Entity<Storage>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Storages");

                entity.Property(e => e.IsCustom)
                    .HasDefaultValue(false);

                // DeleteUnusedStorages selects rows where this is false. Because of the true
                // default, a new storage inserted with IsUsed false is stored as true.
                entity.Property(e => e.IsUsed)
                    .HasDefaultValue(true);

                entity.Property<int?>("ObservationSettings_Id");

                entity.HasIndex(new[] { "ObservationSettings_Id" }, "IX_ObservationSettings_Id");

                // WithMany() has no argument, so several storages may share one settings row.
                // Deleting a tracked settings row sets ObservationSettings_Id to null on the
                // tracked storages.
                entity.HasOne(d => d.ObservationSettings)
                    .WithMany()
                    .HasForeignKey("ObservationSettings_Id")
                    .HasConstraintName("FK_dbo.Storages_dbo.DLPObservationSettings_ObservationSettings_Id");
            });

            modelBuilder.Entity<TimeInterval>(entity =>
            {
                entity.ToTable("TimeIntervals");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.TimeIntervals");

                entity.Property<int?>("Ace_Id")
                    ;

                entity.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id");

                // Ace.TimeIntervals is loaded through the Aces, TimeIntervals chain in
                // LoadStoragesWithDependencies.
                entity.HasOne<Ace>()
                    .WithMany(p => p.TimeIntervals)
                    .HasForeignKey("Ace_Id")
                    .HasConstraintName("FK_dbo.TimeIntervals_dbo.Aces_Ace_Id");
            });

            modelBuilder.Entity<TimedWorker>(entity =>
            {
                // TimedWorker rows are keyed by Name, so there is only one row per worker name,
                // and names are limited to 100 characters.
                entity.HasKey(e => e.Name)
                    .HasName("PK_dbo.TimedWorkers");

                // HasMaxLength also bounds the primary key, since Name is the key.
                entity.Property(e => e.Name).HasMaxLength(100);
            });

            modelBuilder.Entity<Domain.UpdatesInfo>(entity =>
            {
                // ToTable keeps the table name UpdatesInfoes, while the DbSet for this entity is
                // called UpdatesHistory.
                entity.ToTable("UpdatesInfoes");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.UpdatesInfoes");
            });

            modelBuilder.Entity<Upload>(entity =>
            {
                entity.HasKey(e => e.ID)
                    .HasName("PK_dbo.Uploads");

                // These composite indexes serve lookups by UserGUID, which include the batch
                // upload delete in DeleteUnusedClients.
                entity.HasIndex(e => new { e.IsRelated, e.UserGUID }, "GetShadowCopyIndex");

                entity.HasIndex(e => new { e.UserGUID, e.ScreenGUID }, "GetVideoIndex");

                // Type defaults through SQL text, so an upload whose Type holds its CLR default is
                // inserted without the column.
                entity.Property(e => e.Type)
                    .HasDefaultValueSql("((0))");

                // The UploadEvents join table links uploads and events in both directions. Its
                // composite key lets each pair be linked only once.
                entity.HasMany(d => d.Events)
                    .WithMany(p => p.Uploads)
                    .UsingEntity<Dictionary<string, object>>(
                    "UploadEvent",
                    r => r.HasOne<Event>().WithMany().HasForeignKey("EventId").HasConstraintName("FK_dbo.UploadEvents_dbo.Events_Event_ID"),
                    l => l.HasOne<Upload>().WithMany().HasForeignKey("UploadId").HasConstraintName("FK_dbo.UploadEvents_dbo.Uploads_Upload_ID"),
                    j =>
                    {
                        j.HasKey("UploadId", "EventId").HasName("PK_dbo.UploadEvents");

                        j.ToTable("UploadEvents");

                        j.HasIndex(new[] { "EventId" }, "IX_Event_ID");

                        j.HasIndex(new[] { "UploadId" }, "IX_Upload_ID");

                        // Upload and Event keys are long, so the join columns are long too.
                        j.IndexerProperty<long>("UploadId").HasColumnName("Upload_ID");

                        j.IndexerProperty<long>("EventId").HasColumnName("Event_ID");
                    });
            });

            modelBuilder.Entity<Usb>(entity =>
            {
                entity.ToTable("Usbs");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Usbs");

                entity.Property<int?>("Storage_Id")
                    ;

                entity.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                // Storage.Usbs is the inverse and is among the collections
                // LoadStoragesWithDependencies includes.
                entity.HasOne<Storage>()
                    .WithMany(p => p.Usbs)
                    .HasForeignKey("Storage_Id")
                    .HasConstraintName("FK_dbo.Usbs_dbo.Storages_Storage_Id");
            });

            modelBuilder.Entity<User>(entity =>
            {
                entity.ToTable("Users");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Users");

                entity.Property<int?>("Ace_Id")
                    ;

                entity.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id");

                // Ace.Users is the inverse and is loaded through the Aces, Users chain.
                entity.HasOne<Ace>()
                    .WithMany(p => p.Users)
                    .HasForeignKey("Ace_Id")
                    .HasConstraintName("FK_dbo.Users_dbo.Aces_Ace_Id");
            });

            modelBuilder.Entity<Value>(entity =>
            {
                // ToTable maps the class Value to the table Values.
                entity.ToTable("Values");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.Values");

                entity.Property<int?>("Macros_Id");

                entity.HasIndex(new[] { "Macros_Id" }, "IX_Macros_Id");

                entity.HasOne<Macros>()
                    .WithMany(p => p.Values)
                    .HasForeignKey("Macros_Id")
                    .HasConstraintName("FK_dbo.Values_dbo.Macros_Macros_Id");
            });

            modelBuilder.Entity<VerInfo>(entity =>
            {
                // ToTable keeps the table name VerInfoes. The key name uses the same spelling.
                entity.ToTable("VerInfoes");

                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.VerInfoes");
            });

            modelBuilder.Entity<WindowsAccount>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.WindowsAccounts");

                entity.HasIndex(e => e.AccountId, "IX_AccountId");

                // Each length limit becomes the column size. A longer string fails in the database
                // when it is saved, not when it is assigned.
                entity.Property(e => e.ComputerOrDomainName).HasMaxLength(255);

                entity.Property(e => e.WindowsUserLogin).HasMaxLength(64);

                // The password column holds up to 512 characters.
                entity.Property(e => e.WindowsUserPassword).HasMaxLength(512);

                entity.Property(e => e.WindowsUserSID).HasMaxLength(96);

                // Account.WindowsAccounts is the inverse, so the Windows accounts of an account
                // can be read through the navigation.
                entity.HasOne(d => d.Account)
                    .WithMany(p => p.WindowsAccounts)
                    .HasForeignKey(d => d.AccountId)
                    .HasConstraintName("FK_dbo.WindowsAccounts_dbo.Accounts_AccountId");
            });

            modelBuilder.Entity<WindowsSession>(entity =>
            {
                entity.HasKey(e => e.Id)
                    .HasName("PK_dbo.WindowsSessions");

                entity.HasIndex(e => e.AccountId, "IX_AccountId");

                // This index covers lookups of sessions by client, including the ones the cleanup
                // method reaches through Client.
                entity.HasIndex(e => e.ClientId, "IX_ClientId");

                entity.HasOne(d => d.Account)
                    .WithMany(p => p.WindowsSessions)
                    .HasForeignKey(d => d.AccountId)
                    .HasConstraintName("FK_dbo.WindowsSessions_dbo.Accounts_AccountId");

                // WithMany() has no argument, so a client does not list its Windows sessions.
                // DeleteObsoleteWindowsSessions follows this navigation from the session side.
                entity.HasOne(d => d.Client)
                    .WithMany()
                    .HasForeignKey(d => d.ClientId)
                    .HasConstraintName("FK_dbo.WindowsSessions_dbo.Clients_ClientId");
            });
        }
    }

#pragma warning restore 1591
}
