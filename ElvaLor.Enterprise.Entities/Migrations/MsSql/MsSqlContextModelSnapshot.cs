/*
 * Records, for SQL Server, the database schema of the entity model as EF Core migrations track it:
 * tables, column types, defaults, keys, indexes, inheritance, and foreign keys with their delete
 * rules. When a migration is added, EF Core compares this recorded model with the one built from
 * the current configuration and emits only the differences; queries at run time do not read it.
 * BuildModel fills one ModelBuilder in passes: columns, keys and indexes; derived types sharing a
 * base table; relationships; then principal-side navigations. Calling Entity again with a name
 * already used reopens that entity, so later passes extend earlier ones.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    [DbContext(typeof(MsSqlContext))]
    partial class MsSqlContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These model-wide annotations steer naming and key generation for every entity below.
            // MaxIdentifierLength 128 is SQL Server's limit on identifier names, so any name EF
            // derives that would run longer is shortened to fit. The IdentityColumn strategy turns
            // integer keys marked ValueGeneratedOnAdd into IDENTITY columns. The database assigns
            // the key on INSERT and EF reads it back after saving, so a new row has no usable key
            // until SaveChanges completes.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("ProductVersion", "5.0.17")
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Join entity with no CLR class of its own, linking rows of Acls and Aces in pairs.
            // Both columns are required foreign keys, wired to their principals in the
            // relationship pass further down. Both links cascade, so deleting either an Acl or an
            // Ace removes the pairing rows that mention it and leaves the row on the other side
            // alone.
            modelBuilder.Entity("AclAce", b =>
                {
                    // The property name AclId differs from the column name Acl_Id. LINQ and the
                    // foreign key below use the property name, while raw SQL sees only the column
                    // name.
                    b.Property<int>("AclId")
                        .HasColumnType("int")
                        .HasColumnName("Acl_Id");

                    b.Property<int>("AceId")
                        .HasColumnType("int")
                        .HasColumnName("Ace_Id");

                    // The key spans both columns, so a pairing can exist only once: inserting
                    // (AclId 3, AceId 7) a second time violates PK_dbo.AclAces. The key's leading
                    // column is AclId, so its index serves lookups by Acl, and IX_Ace_Id below
                    // covers lookups that start from an Ace.
                    b.HasKey("AclId", "AceId")
                        .HasName("PK_dbo.AclAces");

                    // The model name and the database name of the index are fixed explicitly, so
                    // migrations keep using the index that already exists. Without them EF would
                    // fall back to its own convention, which here would give a name like
                    // IX_AclAces_AceId.
                    b.HasIndex(new[] { "AceId" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id");

                    b.HasIndex(new[] { "AclId" }, "IX_Acl_Id")
                        .HasDatabaseName("IX_Acl_Id");

                    // Without ToTable, EF would pick a table name by convention; the explicit call
                    // pins this entity to the AclAces table.
                    b.ToTable("AclAces");
                });

            // Same shape as AclAce, pairing Clients with Accounts: one row per distinct (ClientId,
            // AccountId) pair, with both halves required. Removing a Client or an Account also
            // removes its pairing rows, through the cascades declared further down.
            modelBuilder.Entity("ClientAccount", b =>
                {
                    b.Property<int>("ClientId")
                        .HasColumnType("int")
                        .HasColumnName("Client_ID");

                    b.Property<int>("AccountId")
                        .HasColumnType("int")
                        .HasColumnName("Account_ID");

                    b.HasKey("ClientId", "AccountId")
                        .HasName("PK_dbo.ClientAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_Account_ID")
                        .HasDatabaseName("IX_Account_ID");

                    b.HasIndex(new[] { "ClientId" }, "IX_Client_ID")
                        .HasDatabaseName("IX_Client_ID");

                    b.ToTable("ClientAccounts");
                });

            // Join entity pairing Notifications with Contacts. Unlike the other join entities, its
            // two indexes pass only a name and no HasDatabaseName. The name given to HasIndex then
            // doubles as the database name, so SQL Server still sees IX_Contacts_ID and
            // IX_Notifications_ID.
            modelBuilder.Entity("NotificationContact", b =>
                {
                    b.Property<int>("NotificationsId")
                        .HasColumnType("int")
                        .HasColumnName("Notifications_ID");

                    b.Property<int>("ContactsId")
                        .HasColumnType("int")
                        .HasColumnName("Contacts_ID");

                    // Composite key on (NotificationsId, ContactsId): a contact is attached to a
                    // given notification at most once, and a duplicate fails at the database with
                    // a key violation.
                    b.HasKey("NotificationsId", "ContactsId")
                        .HasName("PK_dbo.NotificationContact");

                    b.HasIndex(new[] { "ContactsId" }, "IX_Contacts_ID");

                    b.HasIndex(new[] { "NotificationsId" }, "IX_Notifications_ID");

                    b.ToTable("NotificationContact");
                });

            // Join entity recording which Accounts hold which Roles, one row per pair. Both sides
            // cascade, so deleting an account drops its role rows. A role, though, can only be
            // deleted once its Permissions rows are gone, because that relationship further down
            // takes no action on delete.
            modelBuilder.Entity("RoleAccount", b =>
                {
                    b.Property<int>("RoleId")
                        .HasColumnType("int")
                        .HasColumnName("Role_ID");

                    b.Property<int>("AccountId")
                        .HasColumnType("int")
                        .HasColumnName("Account_ID");

                    b.HasKey("RoleId", "AccountId")
                        .HasName("PK_dbo.RoleAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_Account_ID")
                        .HasDatabaseName("IX_Account_ID");

                    b.HasIndex(new[] { "RoleId" }, "IX_Role_ID")
                        .HasDatabaseName("IX_Role_ID");

                    b.ToTable("RoleAccounts");
                });

            // Access rows hold two integers besides the key. Acl is a plain nullable column with
            // no relationship configured anywhere in this model. SQL Server therefore does not
            // check that it names an existing Acl, and deleting an Acl leaves the number in place.
            // ModuleIdentities reference Access rows through a required key that takes no action
            // on delete.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Access", b =>
                {
                    // Integer key filled by the database as an IDENTITY column under the
                    // model-wide strategy; its value is unknown until the row has been inserted.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Acl")
                        .HasColumnType("int");

                    // Default is a non-nullable int with no database default, so a row inserted
                    // through EF stores whatever the CLR property holds, which is 0 if never set.
                    b.Property<int>("Default")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Accesses");

                    b.ToTable("Accesses");
                });

            // Account stores sign-in, password and lockout state for one account. Its
            // OrganizationUnit_ID is required and defaults to 1 in SQL. Its many-to-many links to
            // Clients and Roles live in the ClientAccounts and RoleAccounts join tables. Sessions,
            // WindowsAccounts and WindowsSessions point back to it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Account", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Every DateTime in this model maps to SQL Server datetime, which holds
                    // 1753-01-01 through 9999-12-31 in steps of about 3 ms. Storing
                    // DateTime.MinValue (year 1) fails with an out-of-range error. A time such as
                    // 12:00:00.001 comes back as 12:00:00.000, because datetime rounds to .000,
                    // .003 or .007 seconds.
                    b.Property<DateTime?>("AccountValidTo")
                        .HasColumnType("datetime");

                    // Both flags default to false in SQL and are generated on add. When such a
                    // bool holds its CLR default false, EF leaves it out of the INSERT and the
                    // database default applies. Here that default is also false, so the stored
                    // value ends up the same either way.
                    b.Property<bool>("IsLocked")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsWindowsLoginEnable")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false);

                    b.Property<DateTime?>("LastActivityTime")
                        .HasColumnType("datetime");

                    b.Property<string>("LastWindowsLoginComputer")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("LastWindowsLoginTime")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("LockedToTime")
                        .HasColumnType("datetime");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OldPasswordHashes")
                        .HasColumnType("nvarchar(max)");

                    // Required foreign key to OrganizationUnits. The SQL default ((1)) fills in 1
                    // when an INSERT omits the column, so unit 1 must exist for such an insert to
                    // pass the foreign key added in the relationship pass.
                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.Property<DateTime?>("PasswordCantBeChangedToTime")
                        .HasColumnType("datetime");

                    b.Property<string>("PasswordHash")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("PasswordValidToTime")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("RemovalTime")
                        .HasColumnType("datetime");

                    b.Property<string>("TokenHash")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("TokenName")
                        .HasColumnType("nvarchar(max)");

                    // Nullable count, so a new account may hold NULL here rather than 0. In SQL, a
                    // test such as WrongPasswordAttempts > 0 is not true for a NULL row, so NULL
                    // behaves as a case of its own.
                    b.Property<int?>("WrongPasswordAttempts")
                        .HasColumnType("int");

                    // Primary-key constraint names are fixed explicitly on every table. Changing
                    // one here makes the next migration rename or recreate that key constraint.
                    b.HasKey("ID")
                        .HasName("PK_dbo.Accounts");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("Accounts");
                });

            // Ace rows carry integer settings plus optional links to a Key and a Storage. Users,
            // ScUsers and TimeIntervals attach to an Ace through their own Ace_Id columns.
            // AceOrders pair it with Acls, and AclAces joins it to Acls as well.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Ace", b =>
                {
                    // HasColumnName maps the Id property to a column named ID. LINQ queries use
                    // Id; raw SQL must use the column name.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasColumnName("ID")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Device")
                        .HasColumnType("int");

                    b.Property<int>("Disabled")
                        .HasColumnType("int");

                    // Nullable foreign key to Keys, where NULL means no Key is attached. Keys
                    // holds several key kinds in one table, so the named row may be a FileKey, a
                    // NetworkKey or any other kind. EF builds the matching subclass from that
                    // row's Discriminator value.
                    b.Property<int?>("Key_Id")
                        .HasColumnType("int");

                    b.Property<int>("Mask")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Speciality")
                        .HasColumnType("int");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    // The default is 0 both in SQL and as the CLR default for int, so leaving
                    // TypeInInt unset and setting it to 0 store the same value.
                    b.Property<int>("TypeInInt")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<int>("Uid")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Aces");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id")
                        .HasDatabaseName("IX_Key_Id");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Aces");
                });

            // AceOrder pairs an Ace with an Acl and carries an IndexNumber. Both links are
            // nullable and no uniqueness rule is placed on any column. The schema therefore allows
            // two rows with the same IndexNumber for one Acl, or the same pair repeated.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AceOrder", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("int");

                    b.Property<int?>("Acl_Id")
                        .HasColumnType("int");

                    b.Property<int>("IndexNumber")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.AceOrders");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id");

                    b.HasIndex(new[] { "Acl_Id" }, "IX_Acl_Id")
                        .HasDatabaseName("IX_Acl_Id");

                    b.ToTable("AceOrders");
                });

            // Acl rows carry a Uid and an optional Storage_Id. Their Aces are reached two ways:
            // through the AclAces join table, and through AceOrders, which point at the Acl and
            // appear in its AcesOrder collection.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Acl", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.Property<int>("Uid")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Acls");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Acls");
                });

            // Name and Value text pairs belonging to an optional VerInfo. The VerInfo lists them
            // as Attributes, but an Attribute has no navigation back, so its parent is reached
            // only through the VerInfo_Id column.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Attribute", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("VerInfo_Id")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Attributes");

                    b.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id")
                        .HasDatabaseName("IX_VerInfo_Id");

                    b.ToTable("Attributes");
                });

            // Certificate rows hang off an optional Storage. ExpirationDate, Serial and Subject
            // are stored as free text, so ordering by ExpirationDate in SQL compares characters:
            // the string '10' sorts before '9'.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Certificate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ExpirationDate")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Pubkey")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Serial")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.Property<string>("Subject")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Trust")
                        .HasColumnType("int");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Certificates");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Certificates");
                });

            // Clients.ID is referenced by ClientInfo one-to-one, and by Events, EventLogs,
            // LocalUsersCatalogs, WindowsSessions, ClientLicenseRuleCaches, SavedImagesTasks,
            // ClientConnectionControlRule rows and the ClientAccounts join. A Client may also
            // choose its own Storage and NewStorage.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Client", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("AVBasesVersion")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("CustomNewStorage_Id")
                        .HasColumnType("int");

                    b.Property<int?>("CustomStorage_Id")
                        .HasColumnType("int");

                    // GUID is a non-nullable uniqueidentifier with no default, no index and no
                    // unique constraint. Lookups by GUID therefore scan the table, and the schema
                    // does not stop two clients from sharing one value.
                    b.Property<Guid>("GUID")
                        .HasColumnType("uniqueidentifier");

                    b.Property<bool>("IsLocalManagementDisabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValueSql("((0))");

                    // IsUsed defaults to ((1)) and is generated on add. EF leaves a bool out of
                    // the INSERT when it holds the CLR default false. A new Client saved with
                    // IsUsed = false therefore still gets 1 (true) from SQL, and only a later
                    // UPDATE can store false. IsLocalManagementDisabled avoids this because its
                    // SQL default, 0, matches false.
                    b.Property<bool>("IsUsed")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValueSql("((1))");

                    // LastEventID is bigint, the same width as Events.ID, but no relationship is
                    // configured for it. The database neither checks it against Events nor changes
                    // it when events are deleted.
                    b.Property<long>("LastEventID")
                        .HasColumnType("bigint");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    // Unlike on Account and Contact, a Client's OrganizationUnit_ID is nullable
                    // with no SQL default, so a client may belong to no unit.
                    // OrganizationUnit.Clients lists only the clients whose column is set.
                    b.Property<int?>("OrganizationUnit_ID")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Clients");

                    b.HasIndex(new[] { "CustomNewStorage_Id" }, "IX_CustomNewStorage_Id");

                    b.HasIndex(new[] { "CustomStorage_Id" }, "IX_CustomStorage_Id");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("Clients");
                });

            // ClientInfo holds status details for exactly one Client, a rule enforced by the
            // unique index on Client_ID and the one-to-one relationship declared later. It owns
            // ClientinfoClientTasks and ExtendedInfoStatus rows, and both cascade away with it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientInfo", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("ApplyState")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("CertExpireDate")
                        .HasColumnType("datetime");

                    b.Property<bool?>("CertificateIssuedBy")
                        .HasColumnType("bit");

                    b.Property<int>("Client_ID")
                        .HasColumnType("int");

                    // The DaysBeforeExpiration property maps to a text column named
                    // DaysBeforeExpiration_Value. ClientLicenseRule has an int? property of the
                    // same name stored in NotificationRules; the two are separate columns in
                    // different tables.
                    b.Property<string>("DaysBeforeExpiration")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("DaysBeforeExpiration_Value");

                    b.Property<string>("FullDNS")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("IP")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("MachineGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<bool?>("NeedCertRefresh")
                        .HasColumnType("bit");

                    b.Property<DateTime?>("OccurrenceTime")
                        .HasColumnType("datetime");

                    b.Property<string>("ProductVersion")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("ProductVersion_Value");

                    b.Property<string>("StatusStringID")
                        .HasColumnType("nvarchar(max)");

                    // StorageType and Type default to ((1)) and are generated on add. EF treats 0,
                    // the CLR default for int, as unset and leaves the column out. A new
                    // ClientInfo saved with StorageType = 0 therefore stores 1, and a 0 can only
                    // be written by a later UPDATE.
                    b.Property<int>("StorageType")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.Property<int>("Type")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.Property<string>("UserComments")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientInfoes");

                    // Unique index on Client_ID: a second ClientInfo for the same client fails on
                    // insert. This backs the one-to-one between Client and ClientInfo declared in
                    // the relationship pass.
                    b.HasIndex("Client_ID")
                        .IsUnique();

                    b.HasIndex(new[] { "Client_ID" }, "IX_Client_ID")
                        .HasDatabaseName("IX_Client_ID");

                    b.ToTable("ClientInfoes");
                });

            // Links a ClientLicenseRule, stored in NotificationRules, to an optional Client.
            // Deleting the rule cascades these rows away. The Client link sets no delete
            // behaviour, so the database refuses to delete a client while such rows still point at
            // it. EF can clear Client_ID first only on rows it is tracking.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("ClientLicenseRule_ID")
                        .HasColumnType("int");

                    b.Property<int?>("Client_ID")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientLicenseRuleCaches");

                    b.HasIndex(new[] { "ClientLicenseRule_ID" }, "IX_ClientLicenseRule_ID");

                    b.HasIndex(new[] { "Client_ID" }, "IX_Client_ID")
                        .HasDatabaseName("IX_Client_ID");

                    b.ToTable("ClientLicenseRuleCaches");
                });

            // ConsoleNotification holds a message for one Session, keyed by that session's Guid.
            // The link is required and cascading, so deleting a session row removes its
            // notifications too.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ConsoleNotification", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid>("Session_SessionId")
                        .HasColumnType("uniqueidentifier");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ConsoleNotifications");

                    b.HasIndex(new[] { "Session_SessionId" }, "IX_Session_SessionId");

                    b.ToTable("ConsoleNotifications");
                });

            // Contact holds a name and mail address and belongs to one organization unit; an
            // INSERT that omits OrganizationUnit_ID gets unit 1. Contacts join Notifications
            // through NotificationContact.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Contact", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Mail")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Contacts");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("Contacts");
                });

            // ContiguousGroup has only a name. OrganizationUnits point to it through
            // ContiguousGroup_ID, and it lists them as Units.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ContiguousGroup", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ContiguousGroups");

                    b.ToTable("ContiguousGroups");
                });

            // DLPObservationSettings carries nothing but its key. Its content lives in
            // DLPObservationTargets rows, which point to it through one of three columns, and
            // Storages point to it through ObservationSettings_Id.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationSettings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.HasKey("Id")
                        .HasName("PK_dbo.DLPObservationSettings");

                    b.ToTable("DLPObservationSettings");
                });

            // A target row can be attached to a DLPObservationSettings as a file-system, HTTP or
            // registry target, through three separate nullable columns. The schema does not
            // require exactly one to be set. A row with all three NULL belongs to no settings, and
            // one with two set appears in two collections.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationTarget", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("FileSystemTarget_Id")
                        .HasColumnType("int");

                    b.Property<int?>("HttpTarget_Id")
                        .HasColumnType("int");

                    // The four flags are bool?, so each column holds true, false or NULL. A LINQ
                    // filter IsVideo == false does not match rows where IsVideo is NULL.
                    b.Property<bool?>("IsBackup")
                        .HasColumnType("bit");

                    b.Property<bool?>("IsDumpRecv")
                        .HasColumnType("bit");

                    b.Property<bool?>("IsDumpSend")
                        .HasColumnType("bit");

                    b.Property<bool?>("IsVideo")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("RegistryTarget_Id")
                        .HasColumnType("int");

                    b.Property<int?>("RuleRights")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.DLPObservationTargets");

                    b.HasIndex(new[] { "FileSystemTarget_Id" }, "IX_FileSystemTarget_Id");

                    b.HasIndex(new[] { "HttpTarget_Id" }, "IX_HttpTarget_Id");

                    b.HasIndex(new[] { "RegistryTarget_Id" }, "IX_RegistryTarget_Id");

                    b.ToTable("DLPObservationTargets");
                });

            // ClientTask is the base of a table-per-hierarchy mapping. CommandTask,
            // EmergencyModeTask, ProfileInfoTask, ProfileTask, UpdateClientTask and
            // ScanClientTask, declared further down, store their rows in ClientTasks and add their
            // own columns there. The Discriminator column tells EF which class to build for each
            // row.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTask", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // CreationDate and StartDate are non-nullable datetime, so a task saved with
                    // either left at default(DateTime) fails on insert with an out-of-range error.
                    b.Property<DateTime>("CreationDate")
                        .HasColumnType("datetime");

                    // Required text discriminator. The HasValue calls supply its values:
                    // 'ClientTask' for the base type itself and the class name for each derived
                    // type. A row holding 'ScanClientTask' is read back as a ScanClientTask.
                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // Required link to an organization unit, defaulting to 1 in SQL and generated
                    // on add. EF leaves 0 out of the INSERT, so a task created with
                    // OrganizationUnit_ID = 0 is assigned to unit 1, which must exist for the
                    // foreign key to pass.
                    b.Property<int>("OrganizationUnit_ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("datetime");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientTasks");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("ClientTasks");

                    // Sets the discriminator property and the value stored for rows of exactly
                    // ClientTask. Querying ClientTasks returns the base and every derived kind;
                    // querying a derived type adds a filter on its value.
                    b.HasDiscriminator<string>("Discriminator").HasValue("ClientTask");
                });

            // ClientinfoClientTask records one task's state on one ClientInfo, so it has no
            // identity column; its key is the pair of its two foreign keys. It can also point at
            // another ClientinfoClientTask through LinkedTask, and CommandTaskResponses hang off
            // it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", b =>
                {
                    b.Property<int>("ClientInfoID")
                        .HasColumnType("int")
                        .HasColumnName("ClientInfoID");

                    b.Property<int>("TaskID")
                        .HasColumnType("int")
                        .HasColumnName("TaskID");

                    b.Property<DateTime?>("EndTime")
                        .HasColumnType("datetime");

                    b.Property<int?>("LinkedTask_ClientInfoID")
                        .HasColumnType("int");

                    b.Property<int?>("LinkedTask_TaskID")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    // Key (ClientInfoID, TaskID): a task appears at most once per ClientInfo.
                    // IX_TaskID serves lookups that start from a task, since the key's own index
                    // leads with ClientInfoID.
                    b.HasKey("ClientInfoID", "TaskID")
                        .HasName("PK_dbo.ClientinfoClientTasks");

                    b.HasIndex(new[] { "ClientInfoID" }, "IX_ClientInfoID");

                    // Index over the two-column link to another ClientinfoClientTask. Both columns
                    // must be set for the link to name a row; if either is NULL, SQL Server does
                    // not check the composite foreign key at all.
                    b.HasIndex(new[] { "LinkedTask_ClientInfoID", "LinkedTask_TaskID" }, "IX_LinkedTask_ClientInfoID_LinkedTask_TaskID");

                    b.HasIndex(new[] { "TaskID" }, "IX_TaskID")
                        .HasDatabaseName("IX_TaskID");

                    b.ToTable("ClientinfoClientTasks");
                });

            // CommandTaskResponse holds one command's outcome inside a ClientinfoClientTask: exit
            // and error codes, timing, an optional file description and the response text. It
            // points to its parent through the same two-column key, with both columns nullable.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.CommandTaskResponse", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<bool>("BreakIfFail")
                        .HasColumnType("bit");

                    // With ClientinfoClientTask_ClientInfoID 5 and ClientinfoClientTask_TaskID 12,
                    // the row belongs to the task whose key is (5, 12). The relationship sets no
                    // delete behaviour, so the database refuses to delete that parent while
                    // responses still reference it.
                    b.Property<int?>("ClientinfoClientTask_ClientInfoID")
                        .HasColumnType("int");

                    b.Property<int?>("ClientinfoClientTask_TaskID")
                        .HasColumnType("int");

                    b.Property<DateTime?>("CmdEndTime")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("CmdStartTime")
                        .HasColumnType("datetime");

                    b.Property<int>("ErrorCode")
                        .HasColumnType("int");

                    b.Property<string>("ErrorMsg")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ExitCode")
                        .HasColumnType("int");

                    b.Property<int>("FileAttributes")
                        .HasColumnType("int");

                    b.Property<DateTime?>("FileCreationTimeUtc")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("FileLastAccessTimeUtc")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("FileLastWriteTimeUtc")
                        .HasColumnType("datetime");

                    b.Property<string>("FileName")
                        .HasColumnType("nvarchar(max)");

                    // FileSize is bigint, so sizes past 2 GB fit, for instance 5,000,000,000
                    // bytes. The three file-time columns are datetime and lose precision below
                    // about 3 ms.
                    b.Property<long>("FileSize")
                        .HasColumnType("bigint");

                    // Order is a plain int with no uniqueness rule, so two responses of one task
                    // may share a value.
                    b.Property<int>("Order")
                        .HasColumnType("int");

                    b.Property<string>("Response")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<int>("TaskType")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.CommandTaskResponses");

                    b.HasIndex(new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" }, "IX_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");

                    b.ToTable("CommandTaskResponses");
                });

            // UpdatesInfo stands alone with no relationships. ComponentName is stored as an int
            // rather than text, and both version columns are free text.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.UpdatesInfo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("ComponentName")
                        .HasColumnType("int");

                    b.Property<string>("CurrentVersion")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("LastUpdate")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("LastUpdateCheck")
                        .HasColumnType("datetime");

                    b.Property<string>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("NewVersion")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    // UpdatesSize is int?, so the largest value it can hold is 2,147,483,647; a
                    // larger size cannot be held by the CLR type in the first place.
                    b.Property<int?>("UpdatesSize")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.UpdatesInfoes");

                    b.ToTable("UpdatesInfoes");
                });

            // Event rows belong to one required Client and may link to a ClientTask, and nearly
            // every other column is nullable. Each event owns InfectedPaths, SettingsEventExInfoes
            // and UploadEvents rows, which cascade away with it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Event", b =>
                {
                    // The key is bigint rather than int, so the IDENTITY sequence runs to
                    // 9,223,372,036,854,775,807 instead of stopping at 2,147,483,647. Every column
                    // pointing at an event is bigint to match: Event_ID in InfectedPaths,
                    // SettingsEventExInfoes, UploadEvents and EventRuleCaches.
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("AccessMask")
                        .HasColumnType("int");

                    b.Property<string>("ActionStatusStringID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ActionStringID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AppControl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AttachPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BackupFileName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("BinaryPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("CatalogCertificatesCount")
                        .HasColumnType("int");

                    b.Property<int?>("CheckedObjectsCount")
                        .HasColumnType("int");

                    b.Property<int>("ClientID")
                        .HasColumnType("int");

                    b.Property<string>("CommandLine")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DecisionStringID")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DeviceClass")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DeviceDesc")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DeviceId")
                        .HasColumnType("nvarchar(max)");

                    // Disc is a required string stored in a column named __Disc__ of at most 128
                    // characters. No HasDiscriminator is configured for Event, so EF treats it as
                    // an ordinary property. A row saved with Disc null breaks the NOT NULL rule,
                    // and SQL Server rejects one longer than 128 characters.
                    b.Property<string>("Disc")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("nvarchar(128)")
                        .HasColumnName("__Disc__");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("DriveType")
                        .HasColumnType("int");

                    b.Property<int?>("EmbeddedCertificatesCount")
                        .HasColumnType("int");

                    b.Property<DateTime?>("EndTime")
                        .HasColumnType("datetime");

                    b.Property<int?>("Error")
                        .HasColumnType("int");

                    b.Property<string>("ErrorText")
                        .HasColumnType("nvarchar(max)");

                    // EventId is a bigint separate from the ID key; nothing here makes it unique
                    // or links it to another table.
                    b.Property<long>("EventId")
                        .HasColumnType("bigint");

                    b.Property<string>("FSControl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FileIndex")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FilePath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<long?>("Flags")
                        .HasColumnType("bigint");

                    b.Property<string>("Header")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Importance")
                        .HasColumnType("int");

                    b.Property<string>("Ip")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("KeyLoggerData")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("KeyLoggerTime")
                        .HasColumnType("datetime");

                    b.Property<string>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("NetworkControl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("NumberOfThreatsFound")
                        .HasColumnType("int");

                    b.Property<int?>("NumberOfThreatsNeutralized")
                        .HasColumnType("int");

                    // OccurrenceTime is required and indexed, so range filters by time can seek
                    // the index instead of scanning the table. The index itself is named
                    // IX_OccurenceTime.
                    b.Property<DateTime>("OccurrenceTime")
                        .HasColumnType("datetime");

                    b.Property<int?>("ParentPid")
                        .HasColumnType("int");

                    b.Property<string>("ParentProcess")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Pid")
                        .HasColumnType("int");

                    b.Property<string>("PrintDesc")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PrinterName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProcessDesc")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProcessPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RegistryControl")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RegistryPath")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid?>("ScreenGuid")
                        .HasColumnType("uniqueidentifier");

                    b.Property<int?>("ServiceEvent")
                        .HasColumnType("int");

                    b.Property<string>("ServiceName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("datetime");

                    b.Property<string>("StatusStringID")
                        .HasColumnType("nvarchar(max)");

                    // Optional link to a ClientTask. The relationship sets no delete behaviour, so
                    // the database refuses to delete a task while events still point at it.
                    b.Property<int?>("TaskID")
                        .HasColumnType("int");

                    b.Property<int?>("TimeZoneFlag")
                        .HasColumnType("int");

                    b.Property<string>("Url")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("User")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserLogoffName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserLogonName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ZoneStringID")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Events");

                    // IX_ClientID serves lookups of one client's events and the row search SQL
                    // Server performs when a cascade from Clients deletes them.
                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID")
                        .HasDatabaseName("IX_ClientID");

                    b.HasIndex(new[] { "OccurrenceTime" }, "IX_OccurenceTime");

                    b.HasIndex(new[] { "TaskID" }, "IX_TaskID")
                        .HasDatabaseName("IX_TaskID");

                    b.ToTable("Events");
                });

            // EventLog keeps entries for one Client with numeric and text forms side by side:
            // ChannelID and Channel, LevelID and Level, OpcodeID and Opcode, TaskID and Task.
            // Unlike Event's TaskID, this TaskID is a plain required int with no relationship, so
            // it is never checked against ClientTasks.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventLog", b =>
                {
                    b.Property<long?>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Channel")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ChannelID")
                        .HasColumnType("int");

                    b.Property<int>("ClientID")
                        .HasColumnType("int");

                    b.Property<int>("EventID")
                        .HasColumnType("int");

                    b.Property<long>("EventRecordID")
                        .HasColumnType("bigint");

                    b.Property<int>("ExecutionProcessID")
                        .HasColumnType("int");

                    b.Property<string>("Level")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("LevelID")
                        .HasColumnType("int");

                    b.Property<string>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("OccurrenceTime")
                        .HasColumnType("datetime");

                    b.Property<string>("Opcode")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("OpcodeID")
                        .HasColumnType("int");

                    b.Property<string>("ProviderGuid")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProviderName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Task")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("TaskID")
                        .HasColumnType("int");

                    // TimeZoneBias is a plain int stored with each entry, beside OccurrenceTime,
                    // which is datetime and carries no offset of its own.
                    b.Property<int>("TimeZoneBias")
                        .HasColumnType("int");

                    b.Property<string>("UserID")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.EventLogs");

                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID")
                        .HasDatabaseName("IX_ClientID");

                    b.HasIndex(new[] { "OccurrenceTime" }, "IX_OccurrenceTime");

                    b.ToTable("EventLogs");
                });

            // EventRuleCache links an EventRule, stored in NotificationRules, to an optional
            // Event; Event_ID is long? to match the bigint Events.ID. Deleting the rule cascades
            // these rows away. Deleting the event is refused while a cache row still points at it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("EventRule_ID")
                        .HasColumnType("int");

                    b.Property<long?>("Event_ID")
                        .HasColumnType("bigint");

                    b.HasKey("ID")
                        .HasName("PK_dbo.EventRuleCaches");

                    b.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID")
                        .HasDatabaseName("IX_EventRule_ID");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID");

                    b.ToTable("EventRuleCaches");
                });

            // ExtendedInfoStatus stores State and Type integers for one ClientInfo and disappears
            // with it through a cascading foreign key.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ExtendedInfoStatus", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("ClientInfo_ID")
                        .HasColumnType("int");

                    b.Property<int>("State")
                        .HasColumnType("int");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ExtendedInfoStatus");

                    b.HasIndex(new[] { "ClientInfo_ID" }, "IX_ClientInfo_ID");

                    b.ToTable("ExtendedInfoStatus");
                });

            // Group has a key and a free-text Data column only. No relationship in this model
            // points at it; AccessRightsKey's GroupId is a plain int with no foreign key.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Data")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Groups");

                    b.ToTable("Groups");
                });

            // InfectedFile rows belong to one InfectedPath, which in turn belongs to one Event.
            // Both links are required and cascade, so deleting an Event removes its paths and
            // their files in the same statement.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedFile", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Action")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("InfectedPathID")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Result")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Virus")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.InfectedFiles");

                    b.HasIndex(new[] { "InfectedPathID" }, "IX_InfectedPathID");

                    b.ToTable("InfectedFiles");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedPath", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // Event_ID is bigint to match Events.ID.
                    b.Property<long>("Event_ID")
                        .HasColumnType("bigint");

                    b.Property<string>("Path")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.InfectedPaths");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID");

                    b.ToTable("InfectedPaths");
                });

            // Key is the base of a table-per-hierarchy mapping over Keys. AccessFlagKey,
            // AccessRightsKey, DeviceKey, FileKey, LoadImageKey, NetworkKey and RegistryKey add
            // their columns here, and Discriminator holds 'Key' or the derived class name. Aces
            // point to any of these through Key_Id, and NetworkAddresses and Privileges hang off a
            // Key.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Key", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Keys");

                    b.ToTable("Keys");

                    b.HasDiscriminator<string>("Discriminator").HasValue("Key");
                });

            // LocalUsersCatalog lists account entries tied to an optional Client, under a bigint
            // identity key. The text columns have fixed maximum lengths, so SQL Server rejects a
            // value that is too long instead of cutting it: a 65-character SamAccountName fails to
            // insert.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LocalUsersCatalog", b =>
                {
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("ClientId")
                        .HasColumnType("int");

                    b.Property<string>("ComputerSID")
                        .HasMaxLength(96)
                        .HasColumnType("nvarchar(96)");

                    b.Property<string>("SamAccountName")
                        .HasMaxLength(64)
                        .HasColumnType("nvarchar(64)");

                    b.Property<string>("UserDisplayName")
                        .HasMaxLength(64)
                        .HasColumnType("nvarchar(64)");

                    b.Property<string>("UserSID")
                        .HasMaxLength(96)
                        .HasColumnType("nvarchar(96)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.LocalUsersCatalogs");

                    b.HasIndex(new[] { "ClientId" }, "IX_ClientId")
                        .HasDatabaseName("IX_ClientId");

                    b.ToTable("LocalUsersCatalogs");
                });

            // Macros rows have a name, an optional Storage and a collection of Value rows linked
            // back through Macros_Id.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Macros", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Macros");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Macros");
                });

            // ModuleIdentity ties a module description to required Access, Paths and VerInfo rows
            // and an optional Storage. All four links take no action on delete, so an Access,
            // Paths or VerInfo row cannot be deleted while a module identity still uses it.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModuleIdentity", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Access_Id")
                        .HasColumnType("int");

                    // Account defaults through the SQL expression ((0)); MustPresentLogin,
                    // MustPresentSys, SaveHistory and Threshold use the constant
                    // HasDefaultValue(0). Both forms give 0 in the database, and 0 is also the CLR
                    // default, so leaving these unset and setting them to 0 end up the same.
                    b.Property<int>("Account")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValueSql("((0))");

                    b.Property<string>("Comment")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Critical")
                        .HasColumnType("int");

                    b.Property<int>("MustPresentLogin")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<int>("MustPresentSys")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Paths_Id")
                        .HasColumnType("int");

                    b.Property<int>("SaveHistory")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<int>("SetWatchingPid")
                        .HasColumnType("int");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.Property<int>("System")
                        .HasColumnType("int");

                    b.Property<int>("Threshold")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<int>("Uid")
                        .HasColumnType("int");

                    b.Property<int>("VerInfo_Id")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.ModuleIdentities");

                    b.HasIndex(new[] { "Access_Id" }, "IX_Access_Id");

                    b.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id")
                        .HasDatabaseName("IX_Paths_Id");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id")
                        .HasDatabaseName("IX_VerInfo_Id");

                    b.ToTable("ModuleIdentities");
                });

            // ModulePath maps to a table named Path, with PK_dbo.Path as its key and
            // FK_dbo.Path_dbo.Paths_Paths_Id as its foreign key. Each row holds a name and an
            // optional Paths parent.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModulePath", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Paths_Id")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Path");

                    b.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id")
                        .HasDatabaseName("IX_Paths_Id");

                    b.ToTable("Path");
                });

            // NetworkAddress is the base of a small hierarchy in NetworkAddresses. NetworkSource
            // and NetworkTarget add no columns, so the Discriminator value is the only thing that
            // tells them apart. Any row may belong to a Key through Key_Id.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkAddress", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Address")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AddressEnd")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Key_Id")
                        .HasColumnType("int");

                    b.Property<int>("Log")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    // Port and PortEnd are required ints and Address and AddressEnd are free text.
                    // The schema has no rule that an end value is at least its start.
                    b.Property<int>("Port")
                        .HasColumnType("int");

                    b.Property<int>("PortEnd")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.NetworkAddresses");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id")
                        .HasDatabaseName("IX_Key_Id");

                    b.ToTable("NetworkAddresses");

                    b.HasDiscriminator<string>("Discriminator").HasValue("NetworkAddress");
                });

            // NewStorage looks like Storage, but its IsCustom and IsUsed columns have no SQL
            // defaults, so the values EF sends are stored as given, false included. Clients and
            // OrganizationUnits point to it through CustomNewStorage_Id and NewStorage_Id.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NewStorage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<DateTime>("Created")
                        .HasColumnType("datetime");

                    b.Property<string>("Data")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsCustom")
                        .HasColumnType("bit");

                    b.Property<bool>("IsUsed")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.NewStorages");

                    b.ToTable("NewStorages");
                });

            // Notification has contacts through NotificationContact, at most one NotificationRule,
            // and a required organization unit that defaults to 1 in SQL.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Notification", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<bool>("IsActive")
                        .HasColumnType("bit");

                    // LastSendTime is non-nullable datetime, so a new notification needs a real
                    // date inside datetime's range; default(DateTime) is refused.
                    b.Property<DateTime>("LastSendTime")
                        .HasColumnType("datetime");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    // SendPeriod maps to SQL Server time, which only holds 00:00:00 through
                    // 23:59:59.9999999. A TimeSpan of one day or more, such as
                    // TimeSpan.FromHours(24), cannot be stored, and neither can a negative one.
                    b.Property<TimeSpan>("SendPeriod")
                        .HasColumnType("time");

                    // ShowInConsole defaults to false in SQL, matching the CLR default, so leaving
                    // it unset stores false.
                    b.Property<bool>("ShowInConsole")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false);

                    b.Property<string>("Theme")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Notifications");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("Notifications");
                });

            // NotificationRule is the base of a hierarchy stored in NotificationRules, with
            // __Disc__ as its discriminator column. ClientConnectionControlRule,
            // ClientLicenseRule, EventRule, MinDiskSpaceRule, OrgUnitConnectionControlRule and
            // SecurityEventRule derive from it. Five more rule types derive from EventRule, all in
            // the same table.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NotificationRule", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Notification_ID")
                        .HasColumnType("int");

                    b.Property<long?>("SecurityEventsMask")
                        .HasColumnType("bigint");

                    // Unlike Event.Disc, this __Disc__ is the configured discriminator. EF writes
                    // 'NotificationRule' or the subclass name into it and filters on it when
                    // querying a derived type.
                    b.Property<string>("__Disc__")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.NotificationRules");

                    // Unique index on Notification_ID, so each Notification has at most one rule;
                    // a second rule for the same notification fails on insert.
                    b.HasIndex("Notification_ID")
                        .IsUnique();

                    b.HasIndex(new[] { "Notification_ID" }, "IX_Notification_ID");

                    b.ToTable("NotificationRules");

                    b.HasDiscriminator<string>("__Disc__").HasValue("NotificationRule");
                });

            // OrganizationUnit can nest under another unit, sit in a ContiguousGroup, and point to
            // a Storage and a NewStorage; all of these links are optional. Accounts, Contacts,
            // Notifications and ClientTasks require a unit, while Clients, SavedImages and
            // SecurityEvents may have one.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrganizationUnit", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("ContiguousGroup_ID")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("NewStorage_Id")
                        .HasColumnType("int");

                    // ParentOrganizationUnit_ID is nullable but has the SQL default ((1)). An
                    // INSERT that leaves the column out gets parent 1, while one that sends NULL
                    // explicitly stores NULL.
                    b.Property<int?>("ParentOrganizationUnit_ID")
                        .HasColumnType("int")
                        .HasDefaultValueSql("((1))");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.OrganizationUnits");

                    b.HasIndex(new[] { "ContiguousGroup_ID" }, "IX_ContiguousGroup_ID");

                    b.HasIndex(new[] { "NewStorage_Id" }, "IX_NewStorage_Id");

                    b.HasIndex(new[] { "ParentOrganizationUnit_ID" }, "IX_ParentOrganizationUnit_ID");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("OrganizationUnits");
                });

            // Paths holds Percent and Required integers, owns ModulePath rows, and is required by
            // each ModuleIdentity.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Paths", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Percent")
                        .HasColumnType("int");

                    b.Property<int>("Required")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Paths");

                    b.ToTable("Paths");
                });

            // Permission stores one integer Value for a Role, and a role may hold several. The
            // link is required and takes no action on delete.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Permission", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Role_ID")
                        .HasColumnType("int");

                    b.Property<int>("Value")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Permissions");

                    b.HasIndex(new[] { "Role_ID" }, "IX_Role_ID")
                        .HasDatabaseName("IX_Role_ID");

                    b.ToTable("Permissions");
                });

            // Privilege rows carry a name and an Allow integer and hang off an optional Key of any
            // kind.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Privilege", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Allow")
                        .HasColumnType("int");

                    b.Property<int?>("Key_Id")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Privileges");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id")
                        .HasDatabaseName("IX_Key_Id");

                    b.ToTable("Privileges");
                });

            // Role has a name and an InternalRole flag defaulting to false. It owns Permission
            // rows and reaches its accounts through RoleAccounts.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Role", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<bool>("InternalRole")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValue(false);

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Roles");

                    b.ToTable("Roles");
                });

            // SMTPServer stands alone with no relationships.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SMTPServer", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Email")
                        .HasColumnType("nvarchar(max)");

                    // Port is short?, mapped to smallint, whose range ends at 32,767. A port such
                    // as 587 fits, while 40,000 cannot be held by the CLR type at all.
                    b.Property<short?>("Port")
                        .HasColumnType("smallint");

                    b.Property<string>("Server")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("UseSSL")
                        .HasColumnType("bit");

                    b.Property<string>("UserLogin")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserPassword")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SMTPServers");

                    b.ToTable("SMTPServers");
                });

            // SavedImage keeps raw bytes in a varbinary(max) column, up to 2 GB each, with an
            // optional organization unit. Loading the entity reads ImageData along with everything
            // else unless the query projects other columns.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImage", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Comment")
                        .HasColumnType("nvarchar(max)");

                    b.Property<byte[]>("ImageData")
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("OrganizationUnitId")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SavedImages");

                    b.HasIndex(new[] { "OrganizationUnitId" }, "IX_OrganizationUnitId")
                        .HasDatabaseName("IX_OrganizationUnitId");

                    b.ToTable("SavedImages");
                });

            // SavedImagesTask points to an optional SavedImage and an optional target Client, and
            // all its other columns are nullable too, so a row can exist with nothing but its key.
            // The database refuses to delete an image or client still referenced here.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImagesTask", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<byte[]>("ComparisonResult")
                        .HasColumnType("varbinary(max)");

                    b.Property<DateTime?>("FinishTime")
                        .HasColumnType("datetime");

                    b.Property<int?>("ImageID")
                        .HasColumnType("int");

                    b.Property<bool?>("Pinned")
                        .HasColumnType("bit");

                    b.Property<int?>("ProgressState")
                        .HasColumnType("int");

                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("datetime");

                    b.Property<int?>("TargetClientID")
                        .HasColumnType("int");

                    b.Property<int?>("TaskType")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SavedImagesTasks");

                    b.HasIndex(new[] { "ImageID" }, "IX_ImageID");

                    b.HasIndex(new[] { "TargetClientID" }, "IX_TargetClientID");

                    b.ToTable("SavedImagesTasks");
                });

            // ScUser pairs a name with an optional Ace, which lists it among its ScUsers.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ScUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.ScUsers");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id");

                    b.ToTable("ScUsers");
                });

            // SecurityEvent stores names as text copies, such as AccountName, ClientName and
            // RoleName, rather than as foreign keys. Its rows therefore neither change nor vanish
            // when the named account, client or role does. Its only foreign key is the optional
            // OrganizationUnitId.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEvent", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("AccountData")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("AccountName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Action")
                        .HasColumnType("int");

                    b.Property<Guid?>("ClientGuid")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ClientName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ContactName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("EventAccountName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("NotificationName")
                        .HasColumnType("nvarchar(max)");

                    // The property is spelled OccurenceTime. It is a required datetime and, unlike
                    // Events.OccurrenceTime, has no index.
                    b.Property<DateTime>("OccurenceTime")
                        .HasColumnType("datetime");

                    b.Property<string>("OrgUnitName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("OrganizationUnitId")
                        .HasColumnType("int");

                    b.Property<string>("RequestErrorMessage")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RequestIP")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("RequestPort")
                        .HasColumnType("int");

                    b.Property<string>("RequestUri")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RoleName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("RolePermissions")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SessionIDHash")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("SettingsCreationTime")
                        .HasColumnType("datetime");

                    b.Property<string>("SettingsName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("TaskID")
                        .HasColumnType("int");

                    b.Property<string>("Tasktype")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("TimeZoneFlag")
                        .HasColumnType("int");

                    b.Property<int?>("UnauthCause")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SecurityEvents");

                    b.HasIndex(new[] { "OrganizationUnitId" }, "IX_OrganizationUnitId")
                        .HasDatabaseName("IX_OrganizationUnitId");

                    b.ToTable("SecurityEvents");
                });

            // SecurityEventRuleCache links a SecurityEventRule to an optional SecurityEvent.
            // Event_ID is int? here because SecurityEvents.ID is int, whereas EventRuleCache uses
            // bigint to match Events.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("EventRule_ID")
                        .HasColumnType("int");

                    b.Property<int?>("Event_ID")
                        .HasColumnType("int");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SecurityEventRuleCaches");

                    b.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID")
                        .HasDatabaseName("IX_EventRule_ID");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID");

                    b.ToTable("SecurityEventRuleCaches");
                });

            // ServerSetting is a Key and Value text pair. Key is nvarchar(max), which SQL Server
            // cannot use as an index key column, and no unique rule is set, so two rows may carry
            // the same Key.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ServerSetting", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ServerSettings");

                    b.ToTable("ServerSettings");
                });

            // Session is keyed by a Guid with no identity or database default, so the key is
            // supplied by the application when the row is inserted. Each session belongs to a
            // required Account and owns its ConsoleNotifications.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Session", b =>
                {
                    b.Property<Guid>("SessionId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<DateTime>("LastRequestTime")
                        .HasColumnType("datetime");

                    b.Property<int>("SessionAccount_ID")
                        .HasColumnType("int");

                    b.Property<string>("SessionIp")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime");

                    b.HasKey("SessionId")
                        .HasName("PK_dbo.Sessions");

                    b.HasIndex(new[] { "SessionAccount_ID" }, "IX_SessionAccount_ID");

                    b.ToTable("Sessions");
                });

            // Setting stores a Key and Value with Type, Overwrite, IsDlp and ClientType markers,
            // under an optional Storage that lists it among its Settings.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Setting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("ClientType")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValue(0);

                    b.Property<bool>("IsDlp")
                        .HasColumnType("bit");

                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Overwrite")
                        .HasColumnType("int");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Settings");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Settings");
                });

            // SettingsEventExInfo keeps name and value text for one Event, referenced through a
            // bigint Event_ID, and is removed with that event by cascade.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SettingsEventExInfo", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<long>("Event_ID")
                        .HasColumnType("bigint");

                    b.Property<string>("SettingName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SettingValue")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SettingsEventExInfoes");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID");

                    b.ToTable("SettingsEventExInfoes");
                });

            // Aces, Acls, Certificates, Macros, ModuleIdentities, OrganizationUnits, Settings and
            // Usbs all point into Storages. Clients may also point at one as their CustomStorage.
            // A Storage may itself reference a DLPObservationSettings row.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Storage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<DateTime>("Created")
                        .HasColumnType("datetime");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)");

                    // IsCustom defaults to 0 and IsUsed to 1 in SQL, both generated on add. As
                    // with Client.IsUsed, a new Storage saved with IsUsed = false has the column
                    // left out of the INSERT and gets 1.
                    b.Property<bool>("IsCustom")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValueSql("((0))");

                    b.Property<bool>("IsUsed")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bit")
                        .HasDefaultValueSql("((1))");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ObservationSettings_Id")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Storages");

                    b.HasIndex(new[] { "ObservationSettings_Id" }, "IX_ObservationSettings_Id");

                    b.ToTable("Storages");
                });

            // TimeInterval holds From and To as free text under an optional Ace; the schema checks
            // neither their format nor that From comes before To.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.TimeInterval", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("int");

                    b.Property<string>("From")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("To")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.TimeIntervals");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id");

                    b.ToTable("TimeIntervals");
                });

            // TimedWorker is keyed by its Name, up to 100 characters, with no identity column.
            // There is one row per name, and a second insert with the same name fails. LastRun is
            // a required datetime.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.TimedWorker", b =>
                {
                    b.Property<string>("Name")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<DateTime>("LastRun")
                        .HasColumnType("datetime");

                    b.HasKey("Name")
                        .HasName("PK_dbo.TimedWorkers");

                    b.ToTable("TimedWorkers");
                });

            // Upload keeps raw bytes in UploadData under a bigint identity key, with optional user
            // and screen GUIDs. It links to Events through the UploadEvents join table.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Upload", b =>
                {
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<string>("BackupFileName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool?>("IsRelated")
                        .HasColumnType("bit");

                    b.Property<string>("Metadata")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Guid?>("ScreenGUID")
                        .HasColumnType("uniqueidentifier");

                    // Type defaults to ((0)), which matches the CLR default, so leaving it unset
                    // stores 0.
                    b.Property<int>("Type")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasDefaultValueSql("((0))");

                    b.Property<byte[]>("UploadData")
                        .HasColumnType("varbinary(max)");

                    b.Property<Guid?>("UserGUID")
                        .HasColumnType("uniqueidentifier");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Uploads");

                    // The two composite indexes lead with different columns. GetShadowCopyIndex
                    // starts with IsRelated, so it serves a filter on IsRelated, or on IsRelated
                    // and UserGUID together, but not one on UserGUID alone. GetVideoIndex starts
                    // with UserGUID, so a filter on UserGUID alone, or on UserGUID and ScreenGUID,
                    // can seek it.
                    b.HasIndex(new[] { "IsRelated", "UserGUID" }, "GetShadowCopyIndex");

                    b.HasIndex(new[] { "UserGUID", "ScreenGUID" }, "GetVideoIndex");

                    b.ToTable("Uploads");
                });

            // Usb rows carry Active, Approved, Create, Delete and Open integers and text
            // identifiers, under an optional Storage.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Usb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Active")
                        .HasColumnType("int");

                    b.Property<int>("Approved")
                        .HasColumnType("int");

                    b.Property<int>("Create")
                        .HasColumnType("int");

                    b.Property<int>("Delete")
                        .HasColumnType("int");

                    b.Property<string>("DeviceId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DeviceInstanceId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DriveLetter")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Open")
                        .HasColumnType("int");

                    b.Property<string>("Revision")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("int");

                    b.Property<int>("Uid")
                        .HasColumnType("int");

                    b.Property<string>("VendorId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Usbs");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id");

                    b.ToTable("Usbs");
                });

            // User pairs name and Sid text with an optional Ace, which lists it among its Users.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.User", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Sid")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Users");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id");

                    b.ToTable("Users");
                });

            // Value holds one name under an optional Macros row, which lists it among its Values.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Value", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("Macros_Id")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Values");

                    b.HasIndex(new[] { "Macros_Id" }, "IX_Macros_Id");

                    b.ToTable("Values");
                });

            // VerInfo carries Matchall, Percent and Required integers and owns Attribute rows, and
            // each ModuleIdentity requires one.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.VerInfo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("Matchall")
                        .HasColumnType("int");

                    b.Property<int>("Percent")
                        .HasColumnType("int");

                    b.Property<int>("Required")
                        .HasColumnType("int");

                    b.HasKey("Id")
                        .HasName("PK_dbo.VerInfoes");

                    b.ToTable("VerInfoes");
                });

            // WindowsAccount belongs to an optional Account, which lists it under WindowsAccounts.
            // Its text columns have fixed maxima of 64, 96, 255 and 512 characters, so SQL Server
            // rejects longer values instead of cutting them.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsAccount", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int?>("AccountId")
                        .HasColumnType("int");

                    b.Property<string>("ComputerOrDomainName")
                        .HasMaxLength(255)
                        .HasColumnType("nvarchar(255)");

                    b.Property<bool>("IsDomainUser")
                        .HasColumnType("bit");

                    b.Property<bool>("IsWindowsPasswordInstalled")
                        .HasColumnType("bit");

                    b.Property<bool>("IsWindowsPasswordSaved")
                        .HasColumnType("bit");

                    b.Property<string>("WindowsUserDN")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("WindowsUserLogin")
                        .HasMaxLength(64)
                        .HasColumnType("nvarchar(64)");

                    b.Property<string>("WindowsUserPassword")
                        .HasMaxLength(512)
                        .HasColumnType("nvarchar(512)");

                    b.Property<string>("WindowsUserSID")
                        .HasMaxLength(96)
                        .HasColumnType("nvarchar(96)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.WindowsAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_AccountId")
                        .HasDatabaseName("IX_AccountId");

                    b.ToTable("WindowsAccounts");
                });

            // WindowsSession ties one Account to one Client, both required and cascading, and
            // records required StartTime and LastActivityTime values. Its key is bigint.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsSession", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<int>("AccountId")
                        .HasColumnType("int");

                    b.Property<int>("ClientId")
                        .HasColumnType("int");

                    b.Property<DateTime>("LastActivityTime")
                        .HasColumnType("datetime");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime");

                    b.HasKey("Id")
                        .HasName("PK_dbo.WindowsSessions");

                    b.HasIndex(new[] { "AccountId" }, "IX_AccountId")
                        .HasDatabaseName("IX_AccountId");

                    b.HasIndex(new[] { "ClientId" }, "IX_ClientId")
                        .HasDatabaseName("IX_ClientId");

                    b.ToTable("WindowsSessions");
                });

            // Join entity pairing Uploads with Events, with both keys bigint. Deleting either the
            // Upload or the Event removes the pairing rows by cascade.
            modelBuilder.Entity("UploadEvent", b =>
                {
                    b.Property<long>("UploadId")
                        .HasColumnType("bigint")
                        .HasColumnName("Upload_ID");

                    b.Property<long>("EventId")
                        .HasColumnType("bigint")
                        .HasColumnName("Event_ID");

                    // Composite key (UploadId, EventId), so an upload is attached to a given event
                    // at most once.
                    b.HasKey("UploadId", "EventId")
                        .HasName("PK_dbo.UploadEvents");

                    b.HasIndex(new[] { "EventId" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID");

                    b.HasIndex(new[] { "UploadId" }, "IX_Upload_ID");

                    b.ToTable("UploadEvents");
                });

            // HasBaseType places CommandTask in its base's ClientTasks table. The Command column
            // exists in that table for every row and holds NULL for tasks of other kinds.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.CommandTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<string>("Command")
                        .HasColumnType("nvarchar(max)");

                    // HasDiscriminator with no name reuses the base's Discriminator column; rows
                    // written for this type store 'CommandTask' there.
                    b.HasDiscriminator().HasValue("CommandTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.EmergencyModeTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    // ClientState is a non-nullable int on EmergencyModeTask. Every other task
                    // kind shares the table, so the ClientTasks column itself is nullable and
                    // other rows hold NULL in it.
                    b.Property<int>("ClientState")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("EmergencyModeTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileInfoTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<string>("Hashes")
                        .HasColumnType("nvarchar(max)");

                    b.HasDiscriminator().HasValue("ProfileInfoTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<bool?>("OnlyClean")
                        .HasColumnType("bit");

                    b.HasDiscriminator().HasValue("ProfileTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.UpdateClientTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    // UpdateClientTask's three options are bool? and so have three states: true,
                    // false or NULL.
                    b.Property<bool?>("RebootClients")
                        .HasColumnType("bit");

                    b.Property<bool?>("UpdateAVBD")
                        .HasColumnType("bit");

                    b.Property<bool?>("UpdateModules")
                        .HasColumnType("bit");

                    b.HasDiscriminator().HasValue("UpdateClientTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ScanClientTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    // ScanClientTask's flags live in ClientTasks beside the other task kinds'
                    // columns. The property ScanAllNetworkDirves keeps that spelling for both its
                    // name and its column.
                    b.Property<bool?>("ScanAllHardDrives")
                        .HasColumnType("bit");

                    b.Property<bool?>("ScanAllNetworkDirves")
                        .HasColumnType("bit");

                    b.Property<bool?>("ScanAllRemovableDevices")
                        .HasColumnType("bit");

                    b.Property<bool?>("ScanBootSectors")
                        .HasColumnType("bit");

                    b.Property<bool?>("ScanMemory")
                        .HasColumnType("bit");

                    b.HasDiscriminator().HasValue("ScanClientTask");
                });

            // AccessFlagKey adds three int flags to the Keys table. Like every derived key, its
            // rows also carry the base's Id, Discriminator and links.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AccessFlagKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("DisableClipboard")
                        .HasColumnType("int");

                    b.Property<int>("DisableGlobalHooks")
                        .HasColumnType("int");

                    b.Property<int>("DisableThreads")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("AccessFlagKey");
                });

            // AccessRightsKey adds a single GroupId column to Keys.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AccessRightsKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("GroupId")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("AccessRightsKey");
                });

            // DeviceKey adds device identifiers, a class Guid and a Permission value. Its Name and
            // VolumeType share columns with sibling key types, because every type that declares
            // them keeps the same column names in the one Keys table.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DeviceKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<string>("CompatibleID")
                        .HasColumnType("nvarchar(max)");

                    // DeviceClassGuid is a non-nullable Guid on the type. In the shared Keys table
                    // the column is nullable, since rows of other key kinds have no value for it.
                    b.Property<Guid>("DeviceClassGuid")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("DeviceID")
                        .HasColumnType("nvarchar(max)");

                    // Name and VolumeType are also declared on FileKey, LoadImageKey and
                    // RegistryKey, all under the same column names. The four types therefore write
                    // one Name column and one VolumeType column of Keys, each row filling them as
                    // its own type. Giving one type a different column name would split that
                    // column in the next migration.
                    b.Property<string>("Name")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Permission")
                        .HasColumnType("int");

                    b.Property<int>("VolumeType")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("DeviceKey");
                });

            // FileKey's Create, Delete and Open map to the same Keys columns RegistryKey uses,
            // since both declare those names with no HasColumnName. A FileKey row and a
            // RegistryKey row store their Open values in one column, and the Discriminator tells
            // which type each value belongs to.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.FileKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Create")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<int>("Delete")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Open")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<int>("VolumeType")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("FileKey");
                });

            // LoadImageKey adds only Name and VolumeType, both of them shared columns of Keys.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LoadImageKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("VolumeType")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("LoadImageKey");
                });

            // NetworkKey adds Flow and Protocol integers. Its addresses are NetworkAddresses rows
            // linked to the Key base through Key_Id.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Flow")
                        .HasColumnType("int");

                    b.Property<int>("Protocol")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("NetworkKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.RegistryKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Create")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<int>("Delete")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("Open")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("int");

                    b.Property<int>("VolumeType")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("RegistryKey");
                });

            // NetworkSource and NetworkTarget add nothing but their discriminator values. The kind
            // of a NetworkAddresses row is known only from that column: 'NetworkSource',
            // 'NetworkTarget', or 'NetworkAddress' for the base.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkSource", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NetworkAddress");

                    b.HasDiscriminator().HasValue("NetworkSource");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkTarget", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NetworkAddress");

                    b.HasDiscriminator().HasValue("NetworkTarget");
                });

            // ClientConnectionControlRule is a NotificationRule bound to one Client through
            // ClientID, with a Period value. Indexes declared on a derived type are created on the
            // shared NotificationRules table.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientConnectionControlRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.Property<int>("ClientID")
                        .HasColumnType("int");

                    // This Period keeps the column name Period. OrgUnitConnectionControlRule
                    // declares its own Period too, and so maps it to Period1.
                    b.Property<int>("Period")
                        .HasColumnType("int");

                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID")
                        .HasDatabaseName("IX_ClientID");

                    b.HasDiscriminator().HasValue("ClientConnectionControlRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    // DaysBeforeExpiration is int?, stored in NotificationRules and NULL for rules
                    // of other kinds.
                    b.Property<int?>("DaysBeforeExpiration")
                        .HasColumnType("int");

                    b.HasDiscriminator().HasValue("ClientLicenseRule");
                });

            // EventRule adds no columns but is the base for five further rule types and the
            // principal of EventRuleCaches. Querying EventRule returns rows whose __Disc__ is
            // 'EventRule' or any of its subclasses' values.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator().HasValue("EventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.MinDiskSpaceRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator().HasValue("MinDiskSpaceRule");
                });

            // OrgUnitConnectionControlRule is bound through OrgUnitID to a required
            // OrganizationUnit, in the same way ClientConnectionControlRule is bound to a Client.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrgUnitConnectionControlRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.Property<int>("OrgUnitID")
                        .HasColumnType("int");

                    // Both connection-control rules have a Period property and live in
                    // NotificationRules, so two columns named Period would clash; this one is
                    // stored as Period1. A rule of this type with Period 30 shows Period1 = 30 and
                    // Period NULL in raw SQL.
                    b.Property<int>("Period")
                        .HasColumnType("int")
                        .HasColumnName("Period1");

                    b.HasIndex(new[] { "OrgUnitID" }, "IX_OrgUnitID");

                    b.HasDiscriminator().HasValue("OrgUnitConnectionControlRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator().HasValue("SecurityEventRule");
                });

            // The hierarchy is three levels deep: ActivityControlOffRule derives from EventRule,
            // which derives from NotificationRule. All three still share the single __Disc__
            // column, which holds 'ActivityControlOffRule' for these rows.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ActivityControlOffRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator().HasValue("ActivityControlOffRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.PolicyViolationRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator().HasValue("PolicyViolationRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ProcessLaunchDenyRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator().HasValue("ProcessLaunchDenyRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ProcessLaunchNameRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    // ProcessLaunchNameRule is the only EventRule subtype here that adds a column,
                    // ProcessName, which is NULL for every other rule row.
                    b.Property<string>("ProcessName")
                        .HasColumnType("nvarchar(max)");

                    b.HasDiscriminator().HasValue("ProcessLaunchNameRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.VirusScanThreatsFoundRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator().HasValue("VirusScanThreatsFoundRule");
                });

            // Relationship pass: each block reopens an entity declared above and adds its foreign
            // keys. The string passed to HasOne names the principal type. A null navigation name
            // means the dependent has no property for the principal, while a name passed to
            // WithMany names the principal's collection. Constraint names are fixed so migrations
            // match the existing FK constraints.
            modelBuilder.Entity("AclAce", b =>
                {
                    // Required and cascading: deleting an Ace deletes the AclAces rows that name
                    // it. The Acl side below does the same, so a pairing row goes away when either
                    // end is deleted.
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", null)
                        .WithMany()
                        .HasForeignKey("AceId")
                        .HasConstraintName("FK_dbo.AclAces_dbo.Aces_Ace_Id")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Acl", null)
                        .WithMany()
                        .HasForeignKey("AclId")
                        .HasConstraintName("FK_dbo.AclAces_dbo.Acls_Acl_Id")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both ClientAccounts links cascade, so a deleted Account or Client takes its pairing
            // rows with it while the row on the other side stays.
            modelBuilder.Entity("ClientAccount", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", null)
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .HasConstraintName("FK_dbo.ClientAccounts_dbo.Accounts_Account_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", null)
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_dbo.ClientAccounts_dbo.Clients_Client_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NotificationContact", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Contact", null)
                        .WithMany()
                        .HasForeignKey("ContactsId")
                        .HasConstraintName("FK_dbo.NotificationContact_dbo.Contacts_Contacts_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Notification", null)
                        .WithMany()
                        .HasForeignKey("NotificationsId")
                        .HasConstraintName("FK_dbo.NotificationContact_dbo.Notifications_Notifications_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("RoleAccount", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", null)
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .HasConstraintName("FK_dbo.RoleAccounts_dbo.Accounts_Account_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Role", null)
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_dbo.RoleAccounts_dbo.Roles_Role_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A required link with no OnDelete call keeps EF's ClientSetNull default, so SQL
            // Server gets a constraint that takes no action. Deleting an organization unit that
            // still has accounts therefore fails. EF cannot null the key on tracked accounts
            // either, since OrganizationUnit_ID is non-nullable.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Account", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.Accounts_dbo.OrganizationUnits_OrganizationUnit_ID")
                        .IsRequired();

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Ace", b =>
                {
                    // The Key link takes no action on delete, so a Key still used by an Ace cannot
                    // be deleted until the Ace lets go of it. Key is a hierarchy, so this covers
                    // FileKey, DeviceKey and every other key kind alike.
                    b.HasOne("ElvaLor.Enterprise.Entities.Key", "Key")
                        .WithMany()
                        .HasForeignKey("Key_Id")
                        .HasConstraintName("FK_dbo.Aces_dbo.Keys_Key_Id")
                        .OnDelete(DeleteBehavior.NoAction);

                    // The null navigation means Ace has no property for its Storage. The link is
                    // reached from Storage.Aces or through the Storage_Id column.
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Aces")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Aces_dbo.Storages_Storage_Id")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Key");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AceOrder", b =>
                {
                    // Both AceOrder links take no action on delete, so an Ace or Acl that still
                    // has AceOrders rows cannot be deleted first. The AceOrders rows must go
                    // before the Ace or Acl. The Acl side's collection is named AcesOrder.
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", "Ace")
                        .WithMany("AceOrders")
                        .HasForeignKey("Ace_Id")
                        .HasConstraintName("FK_dbo.AceOrders_dbo.Aces_Ace_Id")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.HasOne("ElvaLor.Enterprise.Entities.Acl", "Acl")
                        .WithMany("AcesOrder")
                        .HasForeignKey("Acl_Id")
                        .HasConstraintName("FK_dbo.AceOrders_dbo.Acls_Acl_Id")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Ace");

                    b.Navigation("Acl");
                });

            // This optional link has no OnDelete call, which keeps the ClientSetNull default. The
            // database refuses to delete a Storage while Acls point at it, and EF sets Storage_Id
            // to NULL on tracked Acls before deleting the Storage. Other optional links below
            // without an OnDelete call follow the same rule.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Acl", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Acls")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Acls_dbo.Storages_Storage_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Attribute", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.VerInfo", null)
                        .WithMany("Attributes")
                        .HasForeignKey("VerInfo_Id")
                        .HasConstraintName("FK_dbo.Attributes_dbo.VerInfoes_VerInfo_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Certificate", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Certificates")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Certificates_dbo.Storages_Storage_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Client", b =>
                {
                    // A Client may point to one NewStorage and one Storage of its own. Neither
                    // principal lists clients back, since WithMany is given no collection name
                    // here.
                    b.HasOne("ElvaLor.Enterprise.Entities.NewStorage", "CustomNewStorage")
                        .WithMany()
                        .HasForeignKey("CustomNewStorage_Id")
                        .HasConstraintName("FK_dbo.Clients_dbo.NewStorages_CustomNewStorage_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", "CustomStorage")
                        .WithMany()
                        .HasForeignKey("CustomStorage_Id")
                        .HasConstraintName("FK_dbo.Clients_dbo.Storages_CustomStorage_Id");

                    // The OrganizationUnit link is optional and appears as
                    // OrganizationUnit.Clients. Under the default delete rule, the database
                    // refuses to delete a unit that still has clients until they are moved or
                    // their column cleared.
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany("Clients")
                        .HasForeignKey("OrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.Clients_dbo.OrganizationUnits_OrganizationUnit_ID");

                    b.Navigation("CustomNewStorage");

                    b.Navigation("CustomStorage");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientInfo", b =>
                {
                    // One-to-one, so HasForeignKey names ClientInfo as the type holding the key.
                    // The link is required and takes no action on delete, so a Client that has a
                    // ClientInfo cannot be deleted directly. Deleting the ClientInfo first also
                    // clears its ClientinfoClientTasks and ExtendedInfoStatus rows by cascade.
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithOne("ClientInfo")
                        .HasForeignKey("ElvaLor.Enterprise.Entities.ClientInfo", "Client_ID")
                        .HasConstraintName("FK_dbo.ClientInfoes_dbo.Clients_Client_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRuleCache", b =>
                {
                    // Deleting a ClientLicenseRule cascades to its caches. The
                    // ClientLicenseRuleCaches collection lives on the derived ClientLicenseRule,
                    // not on NotificationRule, so only that rule kind has it.
                    b.HasOne("ElvaLor.Enterprise.Entities.ClientLicenseRule", "ClientLicenseRule")
                        .WithMany("ClientLicenseRuleCaches")
                        .HasForeignKey("ClientLicenseRule_ID")
                        .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.NotificationRules_ClientLicenseRule_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany("ClientLicenseRuleCache")
                        .HasForeignKey("Client_ID")
                        .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.Clients_Client_ID");

                    b.Navigation("Client");

                    b.Navigation("ClientLicenseRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ConsoleNotification", b =>
                {
                    // Required cascade: deleting a Session row deletes its ConsoleNotifications.
                    // Sessions themselves do not cascade from Accounts; see the Session block
                    // below.
                    b.HasOne("ElvaLor.Enterprise.Entities.Session", "Session")
                        .WithMany("ConsoleNotifications")
                        .HasForeignKey("Session_SessionId")
                        .HasConstraintName("FK_dbo.ConsoleNotifications_dbo.Sessions_Session_SessionId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Session");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Contact", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.Contacts_dbo.OrganizationUnits_OrganizationUnit_ID")
                        .IsRequired();

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationTarget", b =>
                {
                    // Three separate relationships run from one dependent to the same principal,
                    // each with its own column, navigation and inverse collection:
                    // FileSystemTargets, HTTPTargets and RegistryTargets. A target reached through
                    // HttpTarget_Id appears only in HTTPTargets.
                    b.HasOne("ElvaLor.Enterprise.Entities.DLPObservationSettings", "FileSystemTarget")
                        .WithMany("FileSystemTargets")
                        .HasForeignKey("FileSystemTarget_Id")
                        .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_FileSystemTarget_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.DLPObservationSettings", "HttpTarget")
                        .WithMany("HTTPTargets")
                        .HasForeignKey("HttpTarget_Id")
                        .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_HttpTarget_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.DLPObservationSettings", "RegistryTarget")
                        .WithMany("RegistryTargets")
                        .HasForeignKey("RegistryTarget_Id")
                        .HasConstraintName("FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_RegistryTarget_Id");

                    b.Navigation("FileSystemTarget");

                    b.Navigation("HttpTarget");

                    b.Navigation("RegistryTarget");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTask", b =>
                {
                    // Required unit link under the default delete rule. It is declared on the base
                    // ClientTask, so tasks of every derived kind share it.
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.ClientTasks_dbo.OrganizationUnits_OrganizationUnit_ID")
                        .IsRequired();

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", b =>
                {
                    // Both parents cascade: deleting a ClientInfo or a ClientTask removes its
                    // ClientinfoClientTask rows. CommandTaskResponses and LinkedTask references
                    // pointing at a removed row take no action, so while any exist that cascade
                    // fails.
                    b.HasOne("ElvaLor.Enterprise.Entities.ClientInfo", "ClientInfo")
                        .WithMany("ClientTasks")
                        .HasForeignKey("ClientInfoID")
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.ClientTask", "Task")
                        .WithMany("ClientTasks")
                        .HasForeignKey("TaskID")
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    // Self-reference through the two LinkedTask columns, with no action on delete.
                    // A row whose LinkedTask points at (5, 12) blocks deleting (5, 12) until the
                    // link is cleared. No inverse collection is modelled, so the rows linking to a
                    // task are found only by querying these columns.
                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", "LinkedTask")
                        .WithMany()
                        .HasForeignKey("LinkedTask_ClientInfoID", "LinkedTask_TaskID")
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("ClientInfo");

                    b.Navigation("LinkedTask");

                    b.Navigation("Task");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.CommandTaskResponse", b =>
                {
                    // A response has no navigation back to its task; only
                    // ClientinfoClientTask.CommandResponses exposes the link. The composite
                    // foreign key is enforced only when both columns are non-NULL.
                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", null)
                        .WithMany("CommandResponses")
                        .HasForeignKey("ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID")
                        .HasConstraintName("FK_dbo.CommandTaskResponses_dbo.ClientinfoClientTasks_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Event", b =>
                {
                    // Required cascade from Client to Events. Deleting a Client removes its Events
                    // and, through them, InfectedPaths, their InfectedFiles, SettingsEventExInfoes
                    // and UploadEvents rows. An EventRuleCaches row still pointing at one of those
                    // events has no delete rule, so its presence makes the whole delete fail.
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany("Events")
                        .HasForeignKey("ClientID")
                        .HasConstraintName("FK_dbo.Events_dbo.Clients_ClientID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    // Optional task link under the default rule. A ClientTask referenced by events
                    // cannot be deleted at the database until those events drop the link or are
                    // gone.
                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.ClientTask", "Task")
                        .WithMany()
                        .HasForeignKey("TaskID")
                        .HasConstraintName("FK_dbo.Events_dbo.ClientTasks_TaskID");

                    b.Navigation("Client");

                    b.Navigation("Task");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventLog", b =>
                {
                    // EventLogs cascade from Clients too, alongside Events, ClientAccounts and
                    // WindowsSessions.
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientID")
                        .HasConstraintName("FK_dbo.EventLogs_dbo.Clients_ClientID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRuleCache", b =>
                {
                    // The EventRule side cascades, while the Event side is optional under the
                    // default rule. EventRuleCaches therefore vanish with their rule but block
                    // deletion of the events they name.
                    b.HasOne("ElvaLor.Enterprise.Entities.EventRule", "EventRule")
                        .WithMany("EventRuleCaches")
                        .HasForeignKey("EventRule_ID")
                        .HasConstraintName("FK_dbo.EventRuleCaches_dbo.NotificationRules_EventRule_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Event", "Event")
                        .WithMany("EventRuleCache")
                        .HasForeignKey("Event_ID")
                        .HasConstraintName("FK_dbo.EventRuleCaches_dbo.Events_Event_ID");

                    b.Navigation("Event");

                    b.Navigation("EventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ExtendedInfoStatus", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.ClientInfo", "ClientInfo")
                        .WithMany("ExInfoStatuses")
                        .HasForeignKey("ClientInfo_ID")
                        .HasConstraintName("FK_dbo.ExtendedInfoStatus_dbo.ClientInfoes_ClientInfo_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("ClientInfo");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedFile", b =>
                {
                    // Last step of the Event → InfectedPath → InfectedFile cascade chain: each
                    // InfectedFile goes when its InfectedPath does.
                    b.HasOne("ElvaLor.Enterprise.Entities.InfectedPath", "InfectedPath")
                        .WithMany("InfectedFiles")
                        .HasForeignKey("InfectedPathID")
                        .HasConstraintName("FK_dbo.InfectedFiles_dbo.InfectedPaths_InfectedPathID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("InfectedPath");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedPath", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Event", "Event")
                        .WithMany("Infecteds")
                        .HasForeignKey("Event_ID")
                        .HasConstraintName("FK_dbo.InfectedPaths_dbo.Events_Event_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Event");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LocalUsersCatalog", b =>
                {
                    // Optional Client link under the default rule. The database refuses to delete
                    // a client while catalog rows point at it, and EF clears ClientId on tracked
                    // rows first.
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_dbo.LocalUsersCatalogs_dbo.Clients_ClientId");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Macros", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Macroses")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Macros_dbo.Storages_Storage_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModuleIdentity", b =>
                {
                    // The Access, Paths and VerInfo links are required and take no action on
                    // delete, so removing a ModuleIdentity first frees them. The Storage link is
                    // optional and also takes no action.
                    b.HasOne("ElvaLor.Enterprise.Entities.Access", "Access")
                        .WithMany()
                        .HasForeignKey("Access_Id")
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Accesses_Access_Id")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.HasOne("ElvaLor.Enterprise.Entities.Paths", "Paths")
                        .WithMany()
                        .HasForeignKey("Paths_Id")
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Paths_Paths_Id")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("ModuleIdentities")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Storages_Storage_Id")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.HasOne("ElvaLor.Enterprise.Entities.VerInfo", "VerInfo")
                        .WithMany()
                        .HasForeignKey("VerInfo_Id")
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.VerInfoes_VerInfo_Id")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Access");

                    b.Navigation("Paths");

                    b.Navigation("VerInfo");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModulePath", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Paths", null)
                        .WithMany("ModulePaths")
                        .HasForeignKey("Paths_Id")
                        .HasConstraintName("FK_dbo.Path_dbo.Paths_Paths_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkAddress", b =>
                {
                    // Declared on NetworkAddress, so NetworkSource and NetworkTarget rows share
                    // this link, and Key.Addresses returns all kinds together.
                    b.HasOne("ElvaLor.Enterprise.Entities.Key", null)
                        .WithMany("Addresses")
                        .HasForeignKey("Key_Id")
                        .HasConstraintName("FK_dbo.NetworkAddresses_dbo.Keys_Key_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Notification", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.Notifications_dbo.OrganizationUnits_OrganizationUnit_ID")
                        .IsRequired();

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NotificationRule", b =>
                {
                    // One-to-one with the key on NotificationRule, taking no action on delete. A
                    // Notification that still has a rule cannot be deleted until the rule row is
                    // removed. Removing the rule cascades to its EventRuleCaches,
                    // ClientLicenseRuleCaches or SecurityEventRuleCaches rows.
                    b.HasOne("ElvaLor.Enterprise.Entities.Notification", "Notification")
                        .WithOne("NotificationRule")
                        .HasForeignKey("ElvaLor.Enterprise.Entities.NotificationRule", "Notification_ID")
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.Notifications_Notification_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Notification");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrganizationUnit", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.ContiguousGroup", "ContiguousGroup")
                        .WithMany("Units")
                        .HasForeignKey("ContiguousGroup_ID")
                        .HasConstraintName("FK_dbo.OrganizationUnits_dbo.ContiguousGroups_ContiguousGroup_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.NewStorage", "NewStorage")
                        .WithMany("OrganizationUnits")
                        .HasForeignKey("NewStorage_Id")
                        .HasConstraintName("FK_dbo.OrganizationUnits_dbo.NewStorages_NewStorage_Id");

                    // Self-reference with no inverse collection: a unit knows its parent, but its
                    // children are found only by querying ParentOrganizationUnit_ID. Under the
                    // default delete rule, the database refuses to delete a unit that is still
                    // another unit's parent.
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "ParentOrganizationUnit")
                        .WithMany()
                        .HasForeignKey("ParentOrganizationUnit_ID")
                        .HasConstraintName("FK_dbo.OrganizationUnits_dbo.OrganizationUnits_ParentOrganizationUnit_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", "Storage")
                        .WithMany("OrganizationUnits")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.OrganizationUnits_dbo.Storages_Storage_Id");

                    b.Navigation("ContiguousGroup");

                    b.Navigation("NewStorage");

                    b.Navigation("ParentOrganizationUnit");

                    b.Navigation("Storage");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Permission", b =>
                {
                    // No action on delete: a role's Permissions must be deleted before the role
                    // itself, while its RoleAccounts rows cascade on their own.
                    b.HasOne("ElvaLor.Enterprise.Entities.Role", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("Role_ID")
                        .HasConstraintName("FK_dbo.Permissions_dbo.Roles_Role_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Role");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Privilege", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Key", null)
                        .WithMany("Privileges")
                        .HasForeignKey("Key_Id")
                        .HasConstraintName("FK_dbo.Privileges_dbo.Keys_Key_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImage", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnitId")
                        .HasConstraintName("FK_dbo.SavedImages_dbo.OrganizationUnits_OrganizationUnitId");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImagesTask", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.SavedImage", "Image")
                        .WithMany()
                        .HasForeignKey("ImageID")
                        .HasConstraintName("FK_dbo.SavedImagesTasks_dbo.SavedImages_ImageID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "TargetClient")
                        .WithMany()
                        .HasForeignKey("TargetClientID")
                        .HasConstraintName("FK_dbo.SavedImagesTasks_dbo.Clients_TargetClientID");

                    b.Navigation("Image");

                    b.Navigation("TargetClient");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ScUser", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", null)
                        .WithMany("ScUsers")
                        .HasForeignKey("Ace_Id")
                        .HasConstraintName("FK_dbo.ScUsers_dbo.Aces_Ace_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEvent", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnitId")
                        .HasConstraintName("FK_dbo.SecurityEvents_dbo.OrganizationUnits_OrganizationUnitId");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRuleCache", b =>
                {
                    // The principal is SecurityEventRule, a derived type, yet the foreign key
                    // still targets NotificationRules.ID, as the constraint name shows, because
                    // all rule kinds share that table. Deleting the rule cascades; the
                    // SecurityEvent side is optional under the default rule.
                    b.HasOne("ElvaLor.Enterprise.Entities.SecurityEventRule", "EventRule")
                        .WithMany("SecurityEventRuleCaches")
                        .HasForeignKey("EventRule_ID")
                        .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.NotificationRules_EventRule_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.SecurityEvent", "Event")
                        .WithMany()
                        .HasForeignKey("Event_ID")
                        .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.SecurityEvents_Event_ID");

                    b.Navigation("Event");

                    b.Navigation("EventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Session", b =>
                {
                    // No action on delete: an Account with Session rows cannot be deleted until
                    // those sessions are removed, even though its ClientAccounts, RoleAccounts and
                    // WindowsSessions rows would cascade.
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", "SessionAccount")
                        .WithMany("Sessions")
                        .HasForeignKey("SessionAccount_ID")
                        .HasConstraintName("FK_dbo.Sessions_dbo.Accounts_SessionAccount_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("SessionAccount");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Setting", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", "Storage")
                        .WithMany("Settings")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Settings_dbo.Storages_Storage_Id");

                    b.Navigation("Storage");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SettingsEventExInfo", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Event", "Event")
                        .WithMany("SettingsInfoList")
                        .HasForeignKey("Event_ID")
                        .HasConstraintName("FK_dbo.SettingsEventExInfoes_dbo.Events_Event_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Event");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Storage", b =>
                {
                    // Optional link from Storage to its DLPObservationSettings, with no inverse
                    // collection.
                    b.HasOne("ElvaLor.Enterprise.Entities.DLPObservationSettings", "ObservationSettings")
                        .WithMany()
                        .HasForeignKey("ObservationSettings_Id")
                        .HasConstraintName("FK_dbo.Storages_dbo.DLPObservationSettings_ObservationSettings_Id");

                    b.Navigation("ObservationSettings");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.TimeInterval", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", null)
                        .WithMany("TimeIntervals")
                        .HasForeignKey("Ace_Id")
                        .HasConstraintName("FK_dbo.TimeIntervals_dbo.Aces_Ace_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Usb", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Usbs")
                        .HasForeignKey("Storage_Id")
                        .HasConstraintName("FK_dbo.Usbs_dbo.Storages_Storage_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.User", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", null)
                        .WithMany("Users")
                        .HasForeignKey("Ace_Id")
                        .HasConstraintName("FK_dbo.Users_dbo.Aces_Ace_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Value", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Macros", null)
                        .WithMany("Values")
                        .HasForeignKey("Macros_Id")
                        .HasConstraintName("FK_dbo.Values_dbo.Macros_Macros_Id");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsAccount", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", "Account")
                        .WithMany("WindowsAccounts")
                        .HasForeignKey("AccountId")
                        .HasConstraintName("FK_dbo.WindowsAccounts_dbo.Accounts_AccountId");

                    b.Navigation("Account");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsSession", b =>
                {
                    // WindowsSession cascades from both Account and Client, so removing either
                    // parent removes the session. An Account lists them as WindowsSessions; a
                    // Client has no such collection.
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", "Account")
                        .WithMany("WindowsSessions")
                        .HasForeignKey("AccountId")
                        .HasConstraintName("FK_dbo.WindowsSessions_dbo.Accounts_AccountId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_dbo.WindowsSessions_dbo.Clients_ClientId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Account");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("UploadEvent", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Event", null)
                        .WithMany()
                        .HasForeignKey("EventId")
                        .HasConstraintName("FK_dbo.UploadEvents_dbo.Events_Event_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("ElvaLor.Enterprise.Entities.Upload", null)
                        .WithMany()
                        .HasForeignKey("UploadId")
                        .HasConstraintName("FK_dbo.UploadEvents_dbo.Uploads_Upload_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientConnectionControlRule", b =>
                {
                    // The Client link lives on the derived rule but runs from NotificationRules to
                    // Clients, as its constraint name shows. Deleting a Client cascades to these
                    // rule rows, while the Notification each rule belongs to stays.
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientID")
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.Clients_ClientID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrgUnitConnectionControlRule", b =>
                {
                    // Deleting an OrganizationUnit cascades to its OrgUnitConnectionControlRule
                    // rows. Rows that reference the unit with no delete rule, such as Accounts,
                    // still block the delete.
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrgUnit")
                        .WithMany()
                        .HasForeignKey("OrgUnitID")
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.OrganizationUnits_OrgUnitID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("OrgUnit");
                });

            // Final pass: the collection and inverse reference navigations on principal types, set
            // after both ends of each relationship exist. They add no columns; they tell EF which
            // property holds the other side, as Account.Sessions does for Session.SessionAccount.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Account", b =>
                {
                    b.Navigation("Sessions");

                    b.Navigation("WindowsAccounts");

                    b.Navigation("WindowsSessions");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Ace", b =>
                {
                    b.Navigation("AceOrders");

                    b.Navigation("ScUsers");

                    b.Navigation("TimeIntervals");

                    b.Navigation("Users");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Acl", b =>
                {
                    b.Navigation("AcesOrder");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Client", b =>
                {
                    // ClientInfo here is a single reference, the principal side of the one-to-one,
                    // while ClientLicenseRuleCache and Events are collections.
                    b.Navigation("ClientInfo");

                    b.Navigation("ClientLicenseRuleCache");

                    b.Navigation("Events");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientInfo", b =>
                {
                    b.Navigation("ClientTasks");

                    b.Navigation("ExInfoStatuses");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ContiguousGroup", b =>
                {
                    b.Navigation("Units");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationSettings", b =>
                {
                    b.Navigation("FileSystemTargets");

                    b.Navigation("HTTPTargets");

                    b.Navigation("RegistryTargets");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTask", b =>
                {
                    b.Navigation("ClientTasks");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", b =>
                {
                    b.Navigation("CommandResponses");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Event", b =>
                {
                    b.Navigation("EventRuleCache");

                    b.Navigation("Infecteds");

                    b.Navigation("SettingsInfoList");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedPath", b =>
                {
                    b.Navigation("InfectedFiles");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Key", b =>
                {
                    b.Navigation("Addresses");

                    b.Navigation("Privileges");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Macros", b =>
                {
                    b.Navigation("Values");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NewStorage", b =>
                {
                    b.Navigation("OrganizationUnits");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Notification", b =>
                {
                    b.Navigation("NotificationRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrganizationUnit", b =>
                {
                    b.Navigation("Clients");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Paths", b =>
                {
                    b.Navigation("ModulePaths");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Role", b =>
                {
                    b.Navigation("Permissions");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Session", b =>
                {
                    b.Navigation("ConsoleNotifications");
                });

            // Storage carries eight collections, one per table whose Storage_Id names it as
            // parent. Clients.CustomStorage_Id has no collection here.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Storage", b =>
                {
                    b.Navigation("Aces");

                    b.Navigation("Acls");

                    b.Navigation("Certificates");

                    b.Navigation("Macroses");

                    b.Navigation("ModuleIdentities");

                    b.Navigation("OrganizationUnits");

                    b.Navigation("Settings");

                    b.Navigation("Usbs");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.VerInfo", b =>
                {
                    b.Navigation("Attributes");
                });

            // Collections on derived rule types come last. Each belongs only to its subtype, so a
            // plain NotificationRule instance has none of them.
            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRule", b =>
                {
                    b.Navigation("ClientLicenseRuleCaches");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRule", b =>
                {
                    b.Navigation("EventRuleCaches");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRule", b =>
                {
                    b.Navigation("SecurityEventRuleCaches");
                });
#pragma warning restore 612, 618
        }
    }
}
