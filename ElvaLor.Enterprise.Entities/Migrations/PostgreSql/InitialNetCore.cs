/*
 * Builds the whole PostgreSQL schema for the entity model in one step. Up creates every table with
 * its identity keys, column types, defaults and foreign keys, then adds the indexes, and Down
 * drops all the tables again. Up must create each referenced table before any table whose foreign
 * key points at it. Down must drop them in the reverse dependency order, because PostgreSQL will
 * not create a constraint against a missing table or drop a table that another table's constraint
 * still references. Table, constraint and index names are fixed strings, so later migrations and
 * raw SQL must use them exactly as written here.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    /// <inheritdoc />
    public partial class InitialNetCore : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tables without foreign keys come first, Accesses through VerInfoes, so every
            // principal table exists before the dependent tables further down declare constraints
            // against it. Moving a dependent table above its principal makes its CREATE TABLE
            // fail. Each identity key here is GENERATED BY DEFAULT: the database supplies the next
            // number when an insert omits the key, but it also accepts an explicit value without
            // advancing the sequence, so mixing both kinds of insert can later produce a
            // duplicate-key error.
            migrationBuilder.CreateTable(
                name: "Accesses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Acl = table.Column<int>(type: "integer", nullable: true),
                    Default = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The constraint name PK_dbo.Accesses contains a dot, and columns here and
                    // elsewhere are named Default, Key, Order, User, From and To. These names work
                    // only because the provider quotes every identifier, so hand-written SQL that
                    // touches them must quote them the same way.
                    table.PrimaryKey("PK_dbo.Accesses", x => x.Id);
                });

            // ContiguousGroups uses an upper-case ID key. Quoted identifiers are case-sensitive in
            // PostgreSQL, so ID and Id are different columns, and every foreign key below names
            // its principal column in the exact case of that table.
            migrationBuilder.CreateTable(
                name: "ContiguousGroups",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ContiguousGroups", x => x.ID);
                });

            // DLPObservationSettings holds nothing but its identity key and exists to be
            // referenced. DLPObservationTargets points at it through three separate columns and
            // Storages through one, so it is created before both and dropped after both.
            migrationBuilder.CreateTable(
                name: "DLPObservationSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.DLPObservationSettings", x => x.Id);
                });

            // Groups keeps its content in a single nullable text column, Data. No other table
            // references it and it references none, so its position in Up and Down does not
            // matter.
            migrationBuilder.CreateTable(
                name: "Groups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Data = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Groups", x => x.Id);
                });

            // Keys stores several kinds of row in one table. The not-null Discriminator text tells
            // which kind a row is, and every other column is nullable, so each kind fills only the
            // columns it uses and leaves the rest null. NetworkAddresses, Privileges and Aces hold
            // foreign keys to it, so it must exist before them.
            migrationBuilder.CreateTable(
                name: "Keys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Discriminator = table.Column<string>(type: "text", nullable: false),
                    DisableClipboard = table.Column<int>(type: "integer", nullable: true),
                    DisableGlobalHooks = table.Column<int>(type: "integer", nullable: true),
                    DisableThreads = table.Column<int>(type: "integer", nullable: true),
                    GroupId = table.Column<int>(type: "integer", nullable: true),
                    CompatibleID = table.Column<string>(type: "text", nullable: true),
                    DeviceClassGuid = table.Column<Guid>(type: "uuid", nullable: true),
                    DeviceID = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Permission = table.Column<int>(type: "integer", nullable: true),
                    VolumeType = table.Column<int>(type: "integer", nullable: true),
                    Create = table.Column<int>(type: "integer", nullable: true),
                    Delete = table.Column<int>(type: "integer", nullable: true),
                    Open = table.Column<int>(type: "integer", nullable: true),
                    Flow = table.Column<int>(type: "integer", nullable: true),
                    Protocol = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    // The child foreign keys on Key_Id use the default NO ACTION rule. A Keys row
                    // therefore cannot be deleted while any NetworkAddresses, Privileges or Aces
                    // row still points at it; those rows must be removed or have Key_Id set to
                    // null first.
                    table.PrimaryKey("PK_dbo.Keys", x => x.Id);
                });

            // In NewStorages, Created, IsCustom and IsUsed are not null and have no database
            // default, so every insert must supply them. Created is a timestamp without time zone,
            // which stores the clock value with no offset, so writers and readers must agree on
            // which zone it means. OrganizationUnits and Clients reference this table.
            migrationBuilder.CreateTable(
                name: "NewStorages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Data = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    IsCustom = table.Column<bool>(type: "boolean", nullable: false),
                    IsUsed = table.Column<bool>(type: "boolean", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NewStorages", x => x.Id);
                });

            // Paths carries two required integers, Percent and Required, and is the principal for
            // both Path.Paths_Id and ModuleIdentities.Paths_Id. Path and Paths are separate tables
            // whose names differ only by the final letter.
            migrationBuilder.CreateTable(
                name: "Paths",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Percent = table.Column<int>(type: "integer", nullable: false),
                    Required = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Paths", x => x.Id);
                });

            // InternalRole has a database default of false, which applies only when an insert
            // leaves the column out. An explicit null is still rejected because the column is not
            // null.
            migrationBuilder.CreateTable(
                name: "Roles",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InternalRole = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Permissions and RoleAccounts both point at this key with principalColumn ID
                    // in upper case; spelled Id, the constraint would name a column that does not
                    // exist. The two tables use different delete rules.
                    table.PrimaryKey("PK_dbo.Roles", x => x.ID);
                });

            // ServerSettings is a key-value table with both Key and Value nullable and no unique
            // constraint on Key. The schema itself therefore accepts several rows with the same
            // key, or a row with no key at all.
            migrationBuilder.CreateTable(
                name: "ServerSettings",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Key = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ServerSettings", x => x.ID);
                });

            // Port is a smallint mapped to short, so it holds -32768 through 32767: 587 fits, but
            // a value such as 40000 cannot be represented. UseSSL is a required boolean with no
            // default.
            migrationBuilder.CreateTable(
                name: "SMTPServers",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Email = table.Column<string>(type: "text", nullable: true),
                    Port = table.Column<short>(type: "smallint", nullable: true),
                    Server = table.Column<string>(type: "text", nullable: true),
                    UseSSL = table.Column<bool>(type: "boolean", nullable: false),
                    UserLogin = table.Column<string>(type: "text", nullable: true),
                    UserPassword = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SMTPServers", x => x.ID);
                });

            // TimedWorkers has no identity column; its primary key is Name itself, limited to 100
            // characters. Each name can appear only once, and a longer name is rejected with an
            // error instead of being truncated. LastRun is not null, so a row can only be created
            // together with a run time.
            migrationBuilder.CreateTable(
                name: "TimedWorkers",
                columns: table => new
                {
                    Name = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    LastRun = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.TimedWorkers", x => x.Name);
                });

            // ComponentName and Status are required integers, so they hold numeric codes rather
            // than names. The four version and timestamp columns are nullable, so a row can exist
            // before any update or check has been recorded.
            migrationBuilder.CreateTable(
                name: "UpdatesInfoes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ComponentName = table.Column<int>(type: "integer", nullable: false),
                    CurrentVersion = table.Column<string>(type: "text", nullable: true),
                    LastUpdate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LastUpdateCheck = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Message = table.Column<string>(type: "text", nullable: true),
                    NewVersion = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    UpdatesSize = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.UpdatesInfoes", x => x.Id);
                });

            // Uploads is keyed by a bigint identity, so its ids can go beyond 2,147,483,647.
            // UploadEvents declares Upload_ID as bigint to match, because a foreign key column
            // must have a type comparable with the key it references. UploadData stores the bytes
            // inline as bytea.
            migrationBuilder.CreateTable(
                name: "Uploads",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BackupFileName = table.Column<string>(type: "text", nullable: true),
                    IsRelated = table.Column<bool>(type: "boolean", nullable: true),
                    Metadata = table.Column<string>(type: "text", nullable: true),
                    ScreenGUID = table.Column<Guid>(type: "uuid", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((0))"),
                    UploadData = table.Column<byte[]>(type: "bytea", nullable: true),
                    UserGUID = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    // The Type default is the raw SQL expression ((0)), which PostgreSQL evaluates
                    // to the integer 0, so an insert that omits Type stores 0.
                    table.PrimaryKey("PK_dbo.Uploads", x => x.ID);
                });

            // VerInfoes has three required integers, Matchall, Percent and Required, with no
            // defaults. It is the principal for Attributes.VerInfo_Id and
            // ModuleIdentities.VerInfo_Id.
            migrationBuilder.CreateTable(
                name: "VerInfoes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Matchall = table.Column<int>(type: "integer", nullable: false),
                    Percent = table.Column<int>(type: "integer", nullable: false),
                    Required = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.VerInfoes", x => x.Id);
                });

            // DLPObservationTargets is the first table with foreign keys, so it comes after
            // DLPObservationSettings. Its three nullable target columns point at
            // DLPObservationSettings independently. One target row may reference up to three
            // settings rows, the same row more than once, or none.
            migrationBuilder.CreateTable(
                name: "DLPObservationTargets",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FileSystemTarget_Id = table.Column<int>(type: "integer", nullable: true),
                    HttpTarget_Id = table.Column<int>(type: "integer", nullable: true),
                    RegistryTarget_Id = table.Column<int>(type: "integer", nullable: true),
                    IsBackup = table.Column<bool>(type: "boolean", nullable: true),
                    IsDumpRecv = table.Column<bool>(type: "boolean", nullable: true),
                    IsDumpSend = table.Column<bool>(type: "boolean", nullable: true),
                    IsVideo = table.Column<bool>(type: "boolean", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    RuleRights = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.DLPObservationTargets", x => x.Id);
                    // These three constraints pass no onDelete argument, which in EF Core means NO
                    // ACTION. Deleting a DLPObservationSettings row fails while any target still
                    // references it through any of the three columns.
                    table.ForeignKey(
                        name: "FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_FileSystemTarget_Id",
                        column: x => x.FileSystemTarget_Id,
                        principalTable: "DLPObservationSettings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_HttpTarget_Id",
                        column: x => x.HttpTarget_Id,
                        principalTable: "DLPObservationSettings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.DLPObservationTargets_dbo.DLPObservationSettings_RegistryTarget_Id",
                        column: x => x.RegistryTarget_Id,
                        principalTable: "DLPObservationSettings",
                        principalColumn: "Id");
                });

            // Unlike NewStorages, Storages has a nullable ObservationSettings_Id and database
            // defaults on IsCustom (false) and IsUsed (true), so an insert that omits IsUsed
            // produces a row marked true. Nine other tables point at Storages: Aces, Acls,
            // Certificates, Macros, ModuleIdentities, OrganizationUnits, Settings, Usbs and
            // Clients. That is why it is next to last in Down.
            migrationBuilder.CreateTable(
                name: "Storages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ObservationSettings_Id = table.Column<int>(type: "integer", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Description = table.Column<string>(type: "text", nullable: true),
                    IsCustom = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    IsUsed = table.Column<bool>(type: "boolean", nullable: false, defaultValue: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Storages", x => x.Id);
                    // A DLPObservationSettings row cannot be deleted while a Storages row
                    // references it. Setting ObservationSettings_Id to null first removes the
                    // block, because a null foreign key is not checked.
                    table.ForeignKey(
                        name: "FK_dbo.Storages_dbo.DLPObservationSettings_ObservationSettings_Id",
                        column: x => x.ObservationSettings_Id,
                        principalTable: "DLPObservationSettings",
                        principalColumn: "Id");
                });

            // NetworkAddresses also uses a Discriminator column to hold more than one kind of row.
            // Port and PortEnd are required integers with no default, so every insert must give
            // both. Log defaults to 0 when an insert omits it.
            migrationBuilder.CreateTable(
                name: "NetworkAddresses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Address = table.Column<string>(type: "text", nullable: true),
                    AddressEnd = table.Column<string>(type: "text", nullable: true),
                    Discriminator = table.Column<string>(type: "text", nullable: false),
                    Key_Id = table.Column<int>(type: "integer", nullable: true),
                    Log = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Port = table.Column<int>(type: "integer", nullable: false),
                    PortEnd = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NetworkAddresses", x => x.Id);
                    // Key_Id is nullable, so an address row may exist without a Keys parent. When
                    // Key_Id is set, that Keys row must exist and cannot be deleted until the
                    // address is removed or detached.
                    table.ForeignKey(
                        name: "FK_dbo.NetworkAddresses_dbo.Keys_Key_Id",
                        column: x => x.Key_Id,
                        principalTable: "Keys",
                        principalColumn: "Id");
                });

            // Allow is a required integer rather than a boolean. Key_Id links the privilege to a
            // Keys row under the same NO ACTION rule as NetworkAddresses.
            migrationBuilder.CreateTable(
                name: "Privileges",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Allow = table.Column<int>(type: "integer", nullable: false),
                    Key_Id = table.Column<int>(type: "integer", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Privileges", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Privileges_dbo.Keys_Key_Id",
                        column: x => x.Key_Id,
                        principalTable: "Keys",
                        principalColumn: "Id");
                });

            // Path rows hang off Paths through a nullable Paths_Id, so a Path row may stand alone.
            // A Paths row with Path children cannot be deleted.
            migrationBuilder.CreateTable(
                name: "Path",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Paths_Id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Path", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Path_dbo.Paths_Paths_Id",
                        column: x => x.Paths_Id,
                        principalTable: "Paths",
                        principalColumn: "Id");
                });

            // Role_ID is not null, so each permission must belong to an existing role. Unlike
            // RoleAccounts, this foreign key does not cascade, so deleting a role fails while it
            // still has permissions; those rows must be deleted first.
            migrationBuilder.CreateTable(
                name: "Permissions",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Role_ID = table.Column<int>(type: "integer", nullable: false),
                    Value = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Permissions", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Permissions_dbo.Roles_Role_ID",
                        column: x => x.Role_ID,
                        principalTable: "Roles",
                        principalColumn: "ID");
                });

            // Attributes are name-value text pairs attached to a VerInfoes row through a nullable
            // VerInfo_Id. They block deletion of that row while they reference it.
            migrationBuilder.CreateTable(
                name: "Attributes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<string>(type: "text", nullable: true),
                    VerInfo_Id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Attributes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Attributes_dbo.VerInfoes_VerInfo_Id",
                        column: x => x.VerInfo_Id,
                        principalTable: "VerInfoes",
                        principalColumn: "Id");
                });

            // Aces points to both Keys and Storages through nullable columns. It is the principal
            // for ScUsers, TimeIntervals, Users, AceOrders and AclAces, so it is created after
            // Keys and Storages and before those five tables. TypeInInt defaults to 0 when
            // omitted; Device, Disabled, Mask, Speciality and Uid are required with no default.
            migrationBuilder.CreateTable(
                name: "Aces",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Key_Id = table.Column<int>(type: "integer", nullable: true),
                    Device = table.Column<int>(type: "integer", nullable: false),
                    Disabled = table.Column<int>(type: "integer", nullable: false),
                    Mask = table.Column<int>(type: "integer", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Speciality = table.Column<int>(type: "integer", nullable: false),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    TypeInInt = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Uid = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Aces", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Aces_dbo.Keys_Key_Id",
                        column: x => x.Key_Id,
                        principalTable: "Keys",
                        principalColumn: "Id");
                    // An ace reaches a storage directly through Storage_Id here. It can also reach
                    // one through AclAces and Acls.Storage_Id. The schema treats the two paths
                    // independently, and nothing in it requires them to lead to the same storage.
                    table.ForeignKey(
                        name: "FK_dbo.Aces_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // Acls belongs to a storage through a nullable Storage_Id and carries a required Uid.
            // Its aces are attached through the AclAces join table, and AceOrders also references
            // both Acls and Aces, carrying an IndexNumber per row.
            migrationBuilder.CreateTable(
                name: "Acls",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    Uid = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Acls", x => x.Id);
                    // An acl blocks deletion of its storage. Deleting an acl removes its AclAces
                    // rows through their cascade, but the delete fails while any AceOrders row
                    // still references the acl.
                    table.ForeignKey(
                        name: "FK_dbo.Acls_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // ExpirationDate is stored as text rather than a timestamp, so the database neither
            // validates it nor compares it as a date. Sorting on it is string ordering, where a
            // value starting with "10" sorts before one starting with "9".
            migrationBuilder.CreateTable(
                name: "Certificates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ExpirationDate = table.Column<string>(type: "text", nullable: true),
                    Pubkey = table.Column<string>(type: "text", nullable: true),
                    Serial = table.Column<string>(type: "text", nullable: true),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    Subject = table.Column<string>(type: "text", nullable: true),
                    Trust = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Certificates", x => x.Id);
                    // Certificates, Macros, Settings and Usbs all use the same nullable Storage_Id
                    // with NO ACTION, so a storage with any of these rows attached cannot be
                    // deleted.
                    table.ForeignKey(
                        name: "FK_dbo.Certificates_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // Macros belongs to a storage and is the principal for Values.Macros_Id, so Values is
            // created later and dropped earlier.
            migrationBuilder.CreateTable(
                name: "Macros",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Macros", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Macros_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // ModuleIdentities has three required foreign keys, Access_Id, Paths_Id and
            // VerInfo_Id. A row can only be inserted after its Accesses, Paths and VerInfoes rows
            // exist; Storage_Id alone is optional. Account uses the SQL default ((0)), while
            // MustPresentLogin, MustPresentSys, SaveHistory and Threshold use a literal default of
            // 0. Both forms store 0 when an insert omits the column.
            migrationBuilder.CreateTable(
                name: "ModuleIdentities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Access_Id = table.Column<int>(type: "integer", nullable: false),
                    Paths_Id = table.Column<int>(type: "integer", nullable: false),
                    VerInfo_Id = table.Column<int>(type: "integer", nullable: false),
                    Account = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((0))"),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Critical = table.Column<int>(type: "integer", nullable: false),
                    MustPresentLogin = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    MustPresentSys = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Name = table.Column<string>(type: "text", nullable: true),
                    SaveHistory = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    SetWatchingPid = table.Column<int>(type: "integer", nullable: false),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    System = table.Column<int>(type: "integer", nullable: false),
                    Threshold = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    Uid = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ModuleIdentities", x => x.Id);
                    // None of the four constraints cascades, so the referenced Accesses, Paths,
                    // VerInfoes or Storages row cannot be deleted while a module identity uses it.
                    // The first three columns are not null, so the module identity cannot be
                    // detached and has to be deleted first.
                    table.ForeignKey(
                        name: "FK_dbo.ModuleIdentities_dbo.Accesses_Access_Id",
                        column: x => x.Access_Id,
                        principalTable: "Accesses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.ModuleIdentities_dbo.Paths_Paths_Id",
                        column: x => x.Paths_Id,
                        principalTable: "Paths",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.ModuleIdentities_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.ModuleIdentities_dbo.VerInfoes_VerInfo_Id",
                        column: x => x.VerInfo_Id,
                        principalTable: "VerInfoes",
                        principalColumn: "Id");
                });

            // OrganizationUnits forms a tree through ParentOrganizationUnit_ID, a foreign key back
            // into the same table. The column defaults to the SQL expression ((1)), so a unit
            // inserted without a parent is linked to unit 1, which must exist when the constraint
            // is checked. Eight tables further down reference this table: Accounts, Clients,
            // ClientTasks, Contacts, Notifications, SavedImages, SecurityEvents and
            // NotificationRules.
            migrationBuilder.CreateTable(
                name: "OrganizationUnits",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ContiguousGroup_ID = table.Column<int>(type: "integer", nullable: true),
                    NewStorage_Id = table.Column<int>(type: "integer", nullable: true),
                    ParentOrganizationUnit_ID = table.Column<int>(type: "integer", nullable: true, defaultValueSql: "((1))"),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.OrganizationUnits", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.ContiguousGroups_ContiguousGroup_ID",
                        column: x => x.ContiguousGroup_ID,
                        principalTable: "ContiguousGroups",
                        principalColumn: "ID");
                    // A unit may reference a Storages row and a NewStorages row at the same time,
                    // because the two columns are independent and both nullable.
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.NewStorages_NewStorage_Id",
                        column: x => x.NewStorage_Id,
                        principalTable: "NewStorages",
                        principalColumn: "Id");
                    // The self-reference uses NO ACTION, so a unit that still has child units
                    // cannot be deleted; the children must be moved to another parent or deleted
                    // first.
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.OrganizationUnits_ParentOrganizationUnit_ID",
                        column: x => x.ParentOrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // Settings are key-value rows attached to a storage. Overwrite and Type are required
            // integers without defaults, ClientType defaults to 0 when omitted, and IsDlp is a
            // required boolean.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    ClientType = table.Column<int>(type: "integer", nullable: false, defaultValue: 0),
                    IsDlp = table.Column<bool>(type: "boolean", nullable: false),
                    Key = table.Column<string>(type: "text", nullable: true),
                    Overwrite = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Value = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Settings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Settings_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // Usbs keeps device identity fields as nullable text. Active, Approved, Create,
            // Delete, Open and Uid are required integers with no defaults, so every insert has to
            // supply all six.
            migrationBuilder.CreateTable(
                name: "Usbs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Active = table.Column<int>(type: "integer", nullable: false),
                    Approved = table.Column<int>(type: "integer", nullable: false),
                    Create = table.Column<int>(type: "integer", nullable: false),
                    Delete = table.Column<int>(type: "integer", nullable: false),
                    DeviceId = table.Column<string>(type: "text", nullable: true),
                    DeviceInstanceId = table.Column<string>(type: "text", nullable: true),
                    DriveLetter = table.Column<string>(type: "text", nullable: true),
                    Open = table.Column<int>(type: "integer", nullable: false),
                    Revision = table.Column<string>(type: "text", nullable: true),
                    Storage_Id = table.Column<int>(type: "integer", nullable: true),
                    Uid = table.Column<int>(type: "integer", nullable: false),
                    VendorId = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Usbs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Usbs_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // ScUsers, TimeIntervals and Users each hang off an Aces row through a nullable Ace_Id
            // with NO ACTION. An ace therefore cannot be deleted while any of them still points at
            // it.
            migrationBuilder.CreateTable(
                name: "ScUsers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Ace_Id = table.Column<int>(type: "integer", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ScUsers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.ScUsers_dbo.Aces_Ace_Id",
                        column: x => x.Ace_Id,
                        principalTable: "Aces",
                        principalColumn: "ID");
                });

            // From and To are free text, so the database does not check that they hold valid times
            // or that From comes before To.
            migrationBuilder.CreateTable(
                name: "TimeIntervals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Ace_Id = table.Column<int>(type: "integer", nullable: true),
                    From = table.Column<string>(type: "text", nullable: true),
                    To = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.TimeIntervals", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.TimeIntervals_dbo.Aces_Ace_Id",
                        column: x => x.Ace_Id,
                        principalTable: "Aces",
                        principalColumn: "ID");
                });

            // Name and Sid are nullable and carry no unique constraint, so the same Sid may appear
            // under several aces or more than once under one ace.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Ace_Id = table.Column<int>(type: "integer", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Sid = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Users", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Users_dbo.Aces_Ace_Id",
                        column: x => x.Ace_Id,
                        principalTable: "Aces",
                        principalColumn: "ID");
                });

            // Unlike AclAces, AceOrders has its own identity key and both links are nullable. The
            // schema therefore accepts repeated (Ace_Id, Acl_Id) pairs and rows with one side
            // missing. IndexNumber is required.
            migrationBuilder.CreateTable(
                name: "AceOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Ace_Id = table.Column<int>(type: "integer", nullable: true),
                    Acl_Id = table.Column<int>(type: "integer", nullable: true),
                    IndexNumber = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.AceOrders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.AceOrders_dbo.Aces_Ace_Id",
                        column: x => x.Ace_Id,
                        principalTable: "Aces",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.AceOrders_dbo.Acls_Acl_Id",
                        column: x => x.Acl_Id,
                        principalTable: "Acls",
                        principalColumn: "Id");
                });

            // AclAces is a pure join table between Acls and Aces. Its primary key is the pair
            // (Acl_Id, Ace_Id), so an ace can be attached to a given acl only once: inserting the
            // pair (3, 7) twice fails on the second insert.
            migrationBuilder.CreateTable(
                name: "AclAces",
                columns: table => new
                {
                    Acl_Id = table.Column<int>(type: "integer", nullable: false),
                    Ace_Id = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.AclAces", x => new { x.Acl_Id, x.Ace_Id });
                    // Both links cascade, so deleting an Aces or Acls row also deletes its join
                    // rows here. AceOrders rows for the same ace or acl use NO ACTION, however,
                    // and block that same delete until they are gone.
                    table.ForeignKey(
                        name: "FK_dbo.AclAces_dbo.Aces_Ace_Id",
                        column: x => x.Ace_Id,
                        principalTable: "Aces",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.AclAces_dbo.Acls_Acl_Id",
                        column: x => x.Acl_Id,
                        principalTable: "Acls",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Values rows belong to a Macros row through a nullable Macros_Id. A macro with values
            // cannot be deleted until they are removed or detached.
            migrationBuilder.CreateTable(
                name: "Values",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Macros_Id = table.Column<int>(type: "integer", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Values", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Values_dbo.Macros_Macros_Id",
                        column: x => x.Macros_Id,
                        principalTable: "Macros",
                        principalColumn: "Id");
                });

            // OrganizationUnit_ID is required and defaults through the SQL expression ((1)) to
            // unit 1, so an insert that omits it succeeds only if unit 1 exists. IsLocked and
            // IsWindowsLoginEnable default to false. The timestamps and hash and token columns are
            // all nullable.
            migrationBuilder.CreateTable(
                name: "Accounts",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnit_ID = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    AccountValidTo = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsLocked = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    IsWindowsLoginEnable = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    LastActivityTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LastWindowsLoginComputer = table.Column<string>(type: "text", nullable: true),
                    LastWindowsLoginTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LockedToTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    OldPasswordHashes = table.Column<string>(type: "text", nullable: true),
                    PasswordCantBeChangedToTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    PasswordValidToTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    RemovalTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TokenHash = table.Column<string>(type: "text", nullable: true),
                    TokenName = table.Column<string>(type: "text", nullable: true),
                    WrongPasswordAttempts = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Accounts", x => x.ID);
                    // An organization unit cannot be deleted while accounts belong to it. Deleting
                    // such an account cascades to RoleAccounts, ClientAccounts and
                    // WindowsSessions, but it fails while any Sessions or WindowsAccounts row
                    // references the account.
                    table.ForeignKey(
                        name: "FK_dbo.Accounts_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // Clients references NewStorages, Storages and OrganizationUnits through nullable
            // columns. GUID is a required uuid that the database neither generates nor requires to
            // be unique. LastEventID is a required bigint with no default. IsUsed defaults to true
            // and IsLocalManagementDisabled to false when omitted.
            migrationBuilder.CreateTable(
                name: "Clients",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CustomNewStorage_Id = table.Column<int>(type: "integer", nullable: true),
                    CustomStorage_Id = table.Column<int>(type: "integer", nullable: true),
                    OrganizationUnit_ID = table.Column<int>(type: "integer", nullable: true),
                    AVBasesVersion = table.Column<string>(type: "text", nullable: true),
                    GUID = table.Column<Guid>(type: "uuid", nullable: false),
                    IsLocalManagementDisabled = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    IsUsed = table.Column<bool>(type: "boolean", nullable: false, defaultValue: true),
                    LastEventID = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Deleting a client cascades to ClientAccounts, EventLogs, WindowsSessions,
                    // Events and NotificationRules. From Events it goes on to InfectedPaths,
                    // InfectedFiles, SettingsEventExInfoes and UploadEvents, and from
                    // NotificationRules to the three rule cache tables. The delete fails while
                    // ClientInfoes, LocalUsersCatalogs, SavedImagesTasks or
                    // ClientLicenseRuleCaches rows reference the client, or while one of its
                    // events is still referenced by EventRuleCaches.
                    table.PrimaryKey("PK_dbo.Clients", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Clients_dbo.NewStorages_CustomNewStorage_Id",
                        column: x => x.CustomNewStorage_Id,
                        principalTable: "NewStorages",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.Clients_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.Clients_dbo.Storages_CustomStorage_Id",
                        column: x => x.CustomStorage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            // ClientTasks holds several task kinds in one table, told apart by the required
            // Discriminator column; the command and scan flags are nullable because only some
            // kinds fill them. OrganizationUnit_ID is required and defaults to unit 1 through
            // ((1)). CreationDate, StartDate and Status are required and have no default.
            migrationBuilder.CreateTable(
                name: "ClientTasks",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnit_ID = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    CreationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Discriminator = table.Column<string>(type: "text", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Command = table.Column<string>(type: "text", nullable: true),
                    ClientState = table.Column<int>(type: "integer", nullable: true),
                    Hashes = table.Column<string>(type: "text", nullable: true),
                    OnlyClean = table.Column<bool>(type: "boolean", nullable: true),
                    RebootClients = table.Column<bool>(type: "boolean", nullable: true),
                    UpdateAVBD = table.Column<bool>(type: "boolean", nullable: true),
                    UpdateModules = table.Column<bool>(type: "boolean", nullable: true),
                    ScanAllHardDrives = table.Column<bool>(type: "boolean", nullable: true),
                    ScanAllNetworkDirves = table.Column<bool>(type: "boolean", nullable: true),
                    ScanAllRemovableDevices = table.Column<bool>(type: "boolean", nullable: true),
                    ScanBootSectors = table.Column<bool>(type: "boolean", nullable: true),
                    ScanMemory = table.Column<bool>(type: "boolean", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientTasks", x => x.ID);
                    // Tasks belong to a unit with NO ACTION, so a unit that owns tasks cannot be
                    // deleted. Events.TaskID uses NO ACTION and ClientinfoClientTasks.TaskID
                    // cascades. Deleting a task therefore removes its per-client rows but fails
                    // while any event references it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientTasks_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // Contacts belong to an organization unit, which defaults to unit 1. They are linked
            // to notifications many-to-many through NotificationContact.
            migrationBuilder.CreateTable(
                name: "Contacts",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnit_ID = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    Mail = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Contacts", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Contacts_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // SendPeriod is stored as a PostgreSQL interval and read back as a TimeSpan.
            // LastSendTime is required with no default, so a new notification must be given a
            // starting time. ShowInConsole defaults to false when omitted.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnit_ID = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    LastSendTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    SendPeriod = table.Column<TimeSpan>(type: "interval", nullable: false),
                    ShowInConsole = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    Theme = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Notifications", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Notifications_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // Unlike most tables that reference OrganizationUnits, SavedImages uses the column
            // name OrganizationUnitId, with no underscore, and allows null, so an image may exist
            // without a unit. ImageData holds the bytes inline as bytea.
            migrationBuilder.CreateTable(
                name: "SavedImages",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnitId = table.Column<int>(type: "integer", nullable: true),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ImageData = table.Column<byte[]>(type: "bytea", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SavedImages", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.SavedImages_dbo.OrganizationUnits_OrganizationUnitId",
                        column: x => x.OrganizationUnitId,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // SecurityEvents keeps account, client, role, notification and settings details as
            // plain text and number columns rather than foreign keys. Nothing ties those values to
            // existing rows, and they stay as written when the named rows change or are deleted.
            // Only OrganizationUnitId is a real foreign key, and it is nullable.
            migrationBuilder.CreateTable(
                name: "SecurityEvents",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrganizationUnitId = table.Column<int>(type: "integer", nullable: true),
                    AccountData = table.Column<string>(type: "text", nullable: true),
                    AccountName = table.Column<string>(type: "text", nullable: true),
                    Action = table.Column<int>(type: "integer", nullable: false),
                    ClientGuid = table.Column<Guid>(type: "uuid", nullable: true),
                    ClientName = table.Column<string>(type: "text", nullable: true),
                    ContactName = table.Column<string>(type: "text", nullable: true),
                    EventAccountName = table.Column<string>(type: "text", nullable: true),
                    NotificationName = table.Column<string>(type: "text", nullable: true),
                    OccurenceTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    OrgUnitName = table.Column<string>(type: "text", nullable: true),
                    RequestErrorMessage = table.Column<string>(type: "text", nullable: true),
                    RequestIP = table.Column<string>(type: "text", nullable: true),
                    RequestPort = table.Column<int>(type: "integer", nullable: true),
                    RequestUri = table.Column<string>(type: "text", nullable: true),
                    RoleName = table.Column<string>(type: "text", nullable: true),
                    RolePermissions = table.Column<string>(type: "text", nullable: true),
                    SessionIDHash = table.Column<string>(type: "text", nullable: true),
                    SettingsCreationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    SettingsName = table.Column<string>(type: "text", nullable: true),
                    TaskID = table.Column<int>(type: "integer", nullable: true),
                    Tasktype = table.Column<string>(type: "text", nullable: true),
                    TimeZoneFlag = table.Column<int>(type: "integer", nullable: true),
                    UnauthCause = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SecurityEvents", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.SecurityEvents_dbo.OrganizationUnits_OrganizationUnitId",
                        column: x => x.OrganizationUnitId,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            // RoleAccounts is the many-to-many join between Roles and Accounts, keyed by the pair
            // (Role_ID, Account_ID), so an account holds a given role at most once. Both sides
            // cascade: deleting a role or an account removes its membership rows and leaves the
            // row on the other side in place.
            migrationBuilder.CreateTable(
                name: "RoleAccounts",
                columns: table => new
                {
                    Role_ID = table.Column<int>(type: "integer", nullable: false),
                    Account_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.RoleAccounts", x => new { x.Role_ID, x.Account_ID });
                    table.ForeignKey(
                        name: "FK_dbo.RoleAccounts_dbo.Accounts_Account_ID",
                        column: x => x.Account_ID,
                        principalTable: "Accounts",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.RoleAccounts_dbo.Roles_Role_ID",
                        column: x => x.Role_ID,
                        principalTable: "Roles",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Sessions is keyed by a uuid with no value generation annotation, so the inserting
            // code must supply SessionId. SessionAccount_ID is required, so every session belongs
            // to an existing account.
            migrationBuilder.CreateTable(
                name: "Sessions",
                columns: table => new
                {
                    SessionId = table.Column<Guid>(type: "uuid", nullable: false),
                    SessionAccount_ID = table.Column<int>(type: "integer", nullable: false),
                    LastRequestTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    SessionIp = table.Column<string>(type: "text", nullable: true),
                    StartTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Sessions", x => x.SessionId);
                    // This link uses NO ACTION, so an account with session rows cannot be deleted.
                    // ConsoleNotifications cascades from Sessions, so removing a session also
                    // removes its console messages.
                    table.ForeignKey(
                        name: "FK_dbo.Sessions_dbo.Accounts_SessionAccount_ID",
                        column: x => x.SessionAccount_ID,
                        principalTable: "Accounts",
                        principalColumn: "ID");
                });

            // WindowsAccounts uses length-limited varchar columns: 64 characters for the login, 96
            // for the SID, 512 for the password and 255 for the computer or domain name. A longer
            // value is rejected with an error rather than cut short. AccountId is nullable, so a
            // row may exist without an account.
            migrationBuilder.CreateTable(
                name: "WindowsAccounts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AccountId = table.Column<int>(type: "integer", nullable: true),
                    ComputerOrDomainName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    IsDomainUser = table.Column<bool>(type: "boolean", nullable: false),
                    IsWindowsPasswordInstalled = table.Column<bool>(type: "boolean", nullable: false),
                    IsWindowsPasswordSaved = table.Column<bool>(type: "boolean", nullable: false),
                    WindowsUserDN = table.Column<string>(type: "text", nullable: true),
                    WindowsUserLogin = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    WindowsUserPassword = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    WindowsUserSID = table.Column<string>(type: "character varying(96)", maxLength: 96, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.WindowsAccounts", x => x.Id);
                    // An account cannot be deleted while a WindowsAccounts row points at it.
                    // Setting AccountId to null detaches the row, because the column is nullable.
                    table.ForeignKey(
                        name: "FK_dbo.WindowsAccounts_dbo.Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "ID");
                });

            // ClientAccounts joins Clients and Accounts, keyed by the pair (Client_ID, Account_ID)
            // with cascades on both sides. It has the same shape as RoleAccounts.
            migrationBuilder.CreateTable(
                name: "ClientAccounts",
                columns: table => new
                {
                    Client_ID = table.Column<int>(type: "integer", nullable: false),
                    Account_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientAccounts", x => new { x.Client_ID, x.Account_ID });
                    table.ForeignKey(
                        name: "FK_dbo.ClientAccounts_dbo.Accounts_Account_ID",
                        column: x => x.Account_ID,
                        principalTable: "Accounts",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.ClientAccounts_dbo.Clients_Client_ID",
                        column: x => x.Client_ID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // ClientInfoes requires a Client_ID, and the unique index IX_ClientInfoes_Client_ID
            // created later allows at most one row per client: a second insert for client 5 fails.
            // StorageType and Type default to 1 through ((1)) when omitted.
            migrationBuilder.CreateTable(
                name: "ClientInfoes",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Client_ID = table.Column<int>(type: "integer", nullable: false),
                    ApplyState = table.Column<string>(type: "text", nullable: true),
                    CertExpireDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CertificateIssuedBy = table.Column<bool>(type: "boolean", nullable: true),
                    DaysBeforeExpiration_Value = table.Column<string>(type: "text", nullable: true),
                    FullDNS = table.Column<string>(type: "text", nullable: true),
                    IP = table.Column<string>(type: "text", nullable: true),
                    MachineGuid = table.Column<Guid>(type: "uuid", nullable: false, defaultValue: new Guid("00000000-0000-0000-0000-000000000000")),
                    NeedCertRefresh = table.Column<bool>(type: "boolean", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ProductVersion_Value = table.Column<string>(type: "text", nullable: true),
                    StatusStringID = table.Column<string>(type: "text", nullable: true),
                    StorageType = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    Type = table.Column<int>(type: "integer", nullable: false, defaultValueSql: "((1))"),
                    UserComments = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientInfoes", x => x.ID);
                    // This link does not cascade, so a client's ClientInfoes row must be deleted
                    // before the client. Deleting that row cascades in turn to
                    // ClientinfoClientTasks and ExtendedInfoStatus.
                    table.ForeignKey(
                        name: "FK_dbo.ClientInfoes_dbo.Clients_Client_ID",
                        column: x => x.Client_ID,
                        principalTable: "Clients",
                        principalColumn: "ID");
                });

            // EventLogs uses a bigint identity key. Level, Opcode and Task are each stored twice,
            // as nullable text and as a required numeric ID. OccurrenceTime gets its own index
            // further down.
            migrationBuilder.CreateTable(
                name: "EventLogs",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientID = table.Column<int>(type: "integer", nullable: false),
                    Channel = table.Column<string>(type: "text", nullable: true),
                    ChannelID = table.Column<int>(type: "integer", nullable: false),
                    EventID = table.Column<int>(type: "integer", nullable: false),
                    EventRecordID = table.Column<long>(type: "bigint", nullable: false),
                    ExecutionProcessID = table.Column<int>(type: "integer", nullable: false),
                    Level = table.Column<string>(type: "text", nullable: true),
                    LevelID = table.Column<int>(type: "integer", nullable: false),
                    Message = table.Column<string>(type: "text", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Opcode = table.Column<string>(type: "text", nullable: true),
                    OpcodeID = table.Column<int>(type: "integer", nullable: false),
                    ProviderGuid = table.Column<string>(type: "text", nullable: true),
                    ProviderName = table.Column<string>(type: "text", nullable: true),
                    Task = table.Column<string>(type: "text", nullable: true),
                    TaskID = table.Column<int>(type: "integer", nullable: false),
                    TimeZoneBias = table.Column<int>(type: "integer", nullable: false),
                    UserID = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.EventLogs", x => x.ID);
                    // Cascade means deleting a client also deletes all of its EventLogs rows in
                    // the same statement.
                    table.ForeignKey(
                        name: "FK_dbo.EventLogs_dbo.Clients_ClientID",
                        column: x => x.ClientID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // LocalUsersCatalogs limits SIDs to 96 characters and names to 64, the same limits
            // WindowsAccounts uses for SID and login. Its nullable ClientId uses NO ACTION, so
            // catalog rows block deletion of their client.
            migrationBuilder.CreateTable(
                name: "LocalUsersCatalogs",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<int>(type: "integer", nullable: true),
                    ComputerSID = table.Column<string>(type: "character varying(96)", maxLength: 96, nullable: true),
                    SamAccountName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    UserDisplayName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    UserSID = table.Column<string>(type: "character varying(96)", maxLength: 96, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.LocalUsersCatalogs", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.LocalUsersCatalogs_dbo.Clients_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Clients",
                        principalColumn: "ID");
                });

            // WindowsSessions requires both an account and a client and cascades from each, so
            // deleting either one removes these sessions. Its key is a bigint identity.
            migrationBuilder.CreateTable(
                name: "WindowsSessions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AccountId = table.Column<int>(type: "integer", nullable: false),
                    ClientId = table.Column<int>(type: "integer", nullable: false),
                    LastActivityTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    StartTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.WindowsSessions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.WindowsSessions_dbo.Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.WindowsSessions_dbo.Clients_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Events is one wide table for several event kinds, told apart by the required
            // __Disc__ column, which is limited to 128 characters. Nearly every payload column is
            // nullable so each kind fills only its own fields. ID is the bigint identity that
            // InfectedPaths, SettingsEventExInfoes, UploadEvents and EventRuleCaches reference.
            // EventId is a separate required bigint that no constraint uses.
            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientID = table.Column<int>(type: "integer", nullable: false),
                    TaskID = table.Column<int>(type: "integer", nullable: true),
                    AccessMask = table.Column<int>(type: "integer", nullable: true),
                    ActionStatusStringID = table.Column<string>(type: "text", nullable: true),
                    ActionStringID = table.Column<string>(type: "text", nullable: true),
                    AppControl = table.Column<string>(type: "text", nullable: true),
                    AttachPath = table.Column<string>(type: "text", nullable: true),
                    BackupFileName = table.Column<string>(type: "text", nullable: true),
                    BinaryPath = table.Column<string>(type: "text", nullable: true),
                    CatalogCertificatesCount = table.Column<int>(type: "integer", nullable: true),
                    CheckedObjectsCount = table.Column<int>(type: "integer", nullable: true),
                    CommandLine = table.Column<string>(type: "text", nullable: true),
                    DecisionStringID = table.Column<string>(type: "text", nullable: true),
                    DeviceClass = table.Column<string>(type: "text", nullable: true),
                    DeviceDesc = table.Column<string>(type: "text", nullable: true),
                    DeviceId = table.Column<string>(type: "text", nullable: true),
                    __Disc__ = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    DisplayName = table.Column<string>(type: "text", nullable: true),
                    DriveType = table.Column<int>(type: "integer", nullable: true),
                    EmbeddedCertificatesCount = table.Column<int>(type: "integer", nullable: true),
                    EndTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Error = table.Column<int>(type: "integer", nullable: true),
                    ErrorText = table.Column<string>(type: "text", nullable: true),
                    EventId = table.Column<long>(type: "bigint", nullable: false),
                    FSControl = table.Column<string>(type: "text", nullable: true),
                    FileIndex = table.Column<string>(type: "text", nullable: true),
                    FilePath = table.Column<string>(type: "text", nullable: true),
                    Flags = table.Column<long>(type: "bigint", nullable: true),
                    Header = table.Column<string>(type: "text", nullable: true),
                    Importance = table.Column<int>(type: "integer", nullable: false),
                    Ip = table.Column<string>(type: "text", nullable: true),
                    KeyLoggerData = table.Column<string>(type: "text", nullable: true),
                    KeyLoggerTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Message = table.Column<string>(type: "text", nullable: true),
                    NetworkControl = table.Column<string>(type: "text", nullable: true),
                    NumberOfThreatsFound = table.Column<int>(type: "integer", nullable: true),
                    NumberOfThreatsNeutralized = table.Column<int>(type: "integer", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ParentPid = table.Column<int>(type: "integer", nullable: true),
                    ParentProcess = table.Column<string>(type: "text", nullable: true),
                    Pid = table.Column<int>(type: "integer", nullable: true),
                    PrintDesc = table.Column<string>(type: "text", nullable: true),
                    PrinterName = table.Column<string>(type: "text", nullable: true),
                    ProcessDesc = table.Column<string>(type: "text", nullable: true),
                    ProcessPath = table.Column<string>(type: "text", nullable: true),
                    RegistryControl = table.Column<string>(type: "text", nullable: true),
                    RegistryPath = table.Column<string>(type: "text", nullable: true),
                    ScreenGuid = table.Column<Guid>(type: "uuid", nullable: true),
                    ServiceEvent = table.Column<int>(type: "integer", nullable: true),
                    ServiceName = table.Column<string>(type: "text", nullable: true),
                    StartTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    StatusStringID = table.Column<string>(type: "text", nullable: true),
                    TimeZoneFlag = table.Column<int>(type: "integer", nullable: true),
                    Url = table.Column<string>(type: "text", nullable: true),
                    User = table.Column<string>(type: "text", nullable: true),
                    UserLogoffName = table.Column<string>(type: "text", nullable: true),
                    UserLogonName = table.Column<string>(type: "text", nullable: true),
                    ZoneStringID = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Events", x => x.ID);
                    // TaskID is optional and uses NO ACTION, so a ClientTasks row cannot be
                    // deleted while an event refers to it. ClientID, on the next constraint, is
                    // required and cascades from Clients.
                    table.ForeignKey(
                        name: "FK_dbo.Events_dbo.ClientTasks_TaskID",
                        column: x => x.TaskID,
                        principalTable: "ClientTasks",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.Events_dbo.Clients_ClientID",
                        column: x => x.ClientID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // NotificationContact is the many-to-many join between Notifications and Contacts,
            // keyed by (Notifications_ID, Contacts_ID) with cascades on both sides. It is created
            // after both of its principals.
            migrationBuilder.CreateTable(
                name: "NotificationContact",
                columns: table => new
                {
                    Notifications_ID = table.Column<int>(type: "integer", nullable: false),
                    Contacts_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NotificationContact", x => new { x.Notifications_ID, x.Contacts_ID });
                    table.ForeignKey(
                        name: "FK_dbo.NotificationContact_dbo.Contacts_Contacts_ID",
                        column: x => x.Contacts_ID,
                        principalTable: "Contacts",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.NotificationContact_dbo.Notifications_Notifications_ID",
                        column: x => x.Notifications_ID,
                        principalTable: "Notifications",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // NotificationRules holds several rule kinds, told apart by __Disc__. Here that column
            // is unlimited text, unlike the 128-character limit on Events. Kind-specific columns
            // such as ClientID, ProcessName, OrgUnitID, Period and Period1 are nullable.
            // Notification_ID is required, and the unique index created later limits each
            // notification to one rule.
            migrationBuilder.CreateTable(
                name: "NotificationRules",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Notification_ID = table.Column<int>(type: "integer", nullable: false),
                    SecurityEventsMask = table.Column<long>(type: "bigint", nullable: true),
                    __Disc__ = table.Column<string>(type: "text", nullable: false),
                    ClientID = table.Column<int>(type: "integer", nullable: true),
                    Period = table.Column<int>(type: "integer", nullable: true),
                    DaysBeforeExpiration = table.Column<int>(type: "integer", nullable: true),
                    ProcessName = table.Column<string>(type: "text", nullable: true),
                    OrgUnitID = table.Column<int>(type: "integer", nullable: true),
                    Period1 = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NotificationRules", x => x.ID);
                    // Rules cascade from Clients and from OrganizationUnits, and the three rule
                    // cache tables cascade from rules in turn. Removing a client or unit therefore
                    // also removes the rules aimed at it and their cache rows.
                    table.ForeignKey(
                        name: "FK_dbo.NotificationRules_dbo.Clients_ClientID",
                        column: x => x.ClientID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // The Notification_ID link does not cascade, so a notification that has a rule
                    // cannot be deleted until the rule is.
                    table.ForeignKey(
                        name: "FK_dbo.NotificationRules_dbo.Notifications_Notification_ID",
                        column: x => x.Notification_ID,
                        principalTable: "Notifications",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.NotificationRules_dbo.OrganizationUnits_OrgUnitID",
                        column: x => x.OrgUnitID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // SavedImagesTasks ties a saved image to a target client, both optional and both NO
            // ACTION, so neither the image nor the client can be deleted while a task references
            // it. ComparisonResult is stored as raw bytes.
            migrationBuilder.CreateTable(
                name: "SavedImagesTasks",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ImageID = table.Column<int>(type: "integer", nullable: true),
                    TargetClientID = table.Column<int>(type: "integer", nullable: true),
                    ComparisonResult = table.Column<byte[]>(type: "bytea", nullable: true),
                    FinishTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Pinned = table.Column<bool>(type: "boolean", nullable: true),
                    ProgressState = table.Column<int>(type: "integer", nullable: true),
                    StartTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TaskType = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SavedImagesTasks", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.SavedImagesTasks_dbo.Clients_TargetClientID",
                        column: x => x.TargetClientID,
                        principalTable: "Clients",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.SavedImagesTasks_dbo.SavedImages_ImageID",
                        column: x => x.ImageID,
                        principalTable: "SavedImages",
                        principalColumn: "ID");
                });

            // Session_SessionId is a uuid because Sessions is keyed by uuid; the column type must
            // match SessionId for the constraint to be created.
            migrationBuilder.CreateTable(
                name: "ConsoleNotifications",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Session_SessionId = table.Column<Guid>(type: "uuid", nullable: false),
                    Message = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ConsoleNotifications", x => x.ID);
                    // Cascade: deleting a Sessions row deletes its console messages in the same
                    // statement.
                    table.ForeignKey(
                        name: "FK_dbo.ConsoleNotifications_dbo.Sessions_Session_SessionId",
                        column: x => x.Session_SessionId,
                        principalTable: "Sessions",
                        principalColumn: "SessionId",
                        onDelete: ReferentialAction.Cascade);
                });

            // ClientinfoClientTasks records a task per client info, keyed by the pair
            // (ClientInfoID, TaskID), so the same task is attached to a given client info at most
            // once. It cascades from both ClientInfoes and ClientTasks. A row may also point at
            // another row of this table through LinkedTask_ClientInfoID and LinkedTask_TaskID.
            migrationBuilder.CreateTable(
                name: "ClientinfoClientTasks",
                columns: table => new
                {
                    ClientInfoID = table.Column<int>(type: "integer", nullable: false),
                    TaskID = table.Column<int>(type: "integer", nullable: false),
                    LinkedTask_ClientInfoID = table.Column<int>(type: "integer", nullable: true),
                    LinkedTask_TaskID = table.Column<int>(type: "integer", nullable: true),
                    EndTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientinfoClientTasks", x => new { x.ClientInfoID, x.TaskID });
                    // Both cascades mean the row is deleted when either its ClientInfoes row or
                    // its ClientTasks row is deleted.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID",
                        column: x => x.ClientInfoID,
                        principalTable: "ClientInfoes",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID",
                        column: x => x.TaskID,
                        principalTable: "ClientTasks",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // The self-reference is a two-column foreign key against the composite primary
                    // key. Both columns are nullable, and PostgreSQL's default MATCH SIMPLE rule
                    // skips the check when either is null. So (4, null) is accepted without a
                    // matching row, while (4, 9) must name an existing (ClientInfoID, TaskID). The
                    // link uses NO ACTION, so a row that another row links to cannot be deleted
                    // directly.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID",
                        columns: x => new { x.LinkedTask_ClientInfoID, x.LinkedTask_TaskID },
                        principalTable: "ClientinfoClientTasks",
                        principalColumns: new[] { "ClientInfoID", "TaskID" });
                });

            // ExtendedInfoStatus rows hang off a ClientInfoes row and are deleted with it. State
            // and Type are required integers with no defaults.
            migrationBuilder.CreateTable(
                name: "ExtendedInfoStatus",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientInfo_ID = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ExtendedInfoStatus", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.ExtendedInfoStatus_dbo.ClientInfoes_ClientInfo_ID",
                        column: x => x.ClientInfo_ID,
                        principalTable: "ClientInfoes",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Event_ID is bigint to match Events.ID. Deleting an event cascades here and on to
            // InfectedFiles, so one event delete can remove two levels of child rows.
            migrationBuilder.CreateTable(
                name: "InfectedPaths",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false),
                    Path = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.InfectedPaths", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.InfectedPaths_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Setting name-value pairs attached to an event. Event_ID is required and cascades, so
            // the pairs are deleted with their event.
            migrationBuilder.CreateTable(
                name: "SettingsEventExInfoes",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false),
                    SettingName = table.Column<string>(type: "text", nullable: true),
                    SettingValue = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SettingsEventExInfoes", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.SettingsEventExInfoes_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // UploadEvents joins Uploads and Events, both with bigint keys, by the pair
            // (Upload_ID, Event_ID). Deleting either side removes the link rows but not the row on
            // the other side.
            migrationBuilder.CreateTable(
                name: "UploadEvents",
                columns: table => new
                {
                    Upload_ID = table.Column<long>(type: "bigint", nullable: false),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.UploadEvents", x => new { x.Upload_ID, x.Event_ID });
                    table.ForeignKey(
                        name: "FK_dbo.UploadEvents_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.UploadEvents_dbo.Uploads_Upload_ID",
                        column: x => x.Upload_ID,
                        principalTable: "Uploads",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The rule link is required and cascades, while the client link is optional and NO
            // ACTION. A cache row therefore goes away with its rule but blocks deletion of its
            // client. The constraint name mentions ClientLicenseRule, yet the principal table is
            // NotificationRules.
            migrationBuilder.CreateTable(
                name: "ClientLicenseRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Client_ID = table.Column<int>(type: "integer", nullable: true),
                    ClientLicenseRule_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientLicenseRuleCaches", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.ClientLicenseRuleCaches_dbo.Clients_Client_ID",
                        column: x => x.Client_ID,
                        principalTable: "Clients",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.ClientLicenseRuleCaches_dbo.NotificationRules_ClientLicenseRule_ID",
                        column: x => x.ClientLicenseRule_ID,
                        principalTable: "NotificationRules",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Event_ID is a nullable bigint matching Events.ID with NO ACTION. An event listed
            // here cannot be deleted, directly or through a client cascade, until the cache row is
            // deleted or its Event_ID set to null.
            migrationBuilder.CreateTable(
                name: "EventRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Event_ID = table.Column<long>(type: "bigint", nullable: true),
                    EventRule_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.EventRuleCaches", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.EventRuleCaches_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID");
                    // The rule side cascades, so deleting a rule clears its cache rows whatever
                    // events they point at.
                    table.ForeignKey(
                        name: "FK_dbo.EventRuleCaches_dbo.NotificationRules_EventRule_ID",
                        column: x => x.EventRule_ID,
                        principalTable: "NotificationRules",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as EventRuleCaches, except that Event_ID is an integer because
            // SecurityEvents.ID is an integer; the column and key types must agree.
            migrationBuilder.CreateTable(
                name: "SecurityEventRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Event_ID = table.Column<int>(type: "integer", nullable: true),
                    EventRule_ID = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SecurityEventRuleCaches", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.SecurityEventRuleCaches_dbo.NotificationRules_EventRule_ID",
                        column: x => x.EventRule_ID,
                        principalTable: "NotificationRules",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.SecurityEventRuleCaches_dbo.SecurityEvents_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "SecurityEvents",
                        principalColumn: "ID");
                });

            // CommandTaskResponses stores per-command results for a ClientinfoClientTasks row
            // through the nullable pair ClientinfoClientTask_ClientInfoID and
            // ClientinfoClientTask_TaskID. BreakIfFail, ErrorCode, ExitCode, FileAttributes,
            // FileSize, Order, Status and TaskType are required with no default. Every response
            // row must fill them even when no file is involved.
            migrationBuilder.CreateTable(
                name: "CommandTaskResponses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BreakIfFail = table.Column<bool>(type: "boolean", nullable: false),
                    ClientinfoClientTask_ClientInfoID = table.Column<int>(type: "integer", nullable: true),
                    ClientinfoClientTask_TaskID = table.Column<int>(type: "integer", nullable: true),
                    CmdEndTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CmdStartTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ErrorCode = table.Column<int>(type: "integer", nullable: false),
                    ErrorMsg = table.Column<string>(type: "text", nullable: true),
                    ExitCode = table.Column<int>(type: "integer", nullable: false),
                    FileAttributes = table.Column<int>(type: "integer", nullable: false),
                    FileCreationTimeUtc = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    FileLastAccessTimeUtc = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    FileLastWriteTimeUtc = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    FileName = table.Column<string>(type: "text", nullable: true),
                    FileSize = table.Column<long>(type: "bigint", nullable: false),
                    Order = table.Column<int>(type: "integer", nullable: false),
                    Response = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    TaskType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.CommandTaskResponses", x => x.Id);
                    // As with the LinkedTask reference, this composite key is checked only when
                    // both columns are set. It does not cascade, so a ClientinfoClientTasks row
                    // with responses cannot be deleted. That also makes the cascades from
                    // ClientInfoes and ClientTasks into such a row fail.
                    table.ForeignKey(
                        name: "FK_dbo.CommandTaskResponses_dbo.ClientinfoClientTasks_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID",
                        columns: x => new { x.ClientinfoClientTask_ClientInfoID, x.ClientinfoClientTask_TaskID },
                        principalTable: "ClientinfoClientTasks",
                        principalColumns: new[] { "ClientInfoID", "TaskID" });
                });

            // InfectedFiles is the deepest level of the event cascade, which runs from Clients to
            // Events to InfectedPaths to here. InfectedPathID is required, so each file row needs
            // an existing path row.
            migrationBuilder.CreateTable(
                name: "InfectedFiles",
                columns: table => new
                {
                    ID = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InfectedPathID = table.Column<int>(type: "integer", nullable: false),
                    Action = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Result = table.Column<string>(type: "text", nullable: true),
                    Virus = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.InfectedFiles", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.InfectedFiles_dbo.InfectedPaths_InfectedPathID",
                        column: x => x.InfectedPathID,
                        principalTable: "InfectedPaths",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign key columns by itself. The indexes from here on
            // serve lookups by those columns and the checks each principal delete runs against its
            // dependents. Index names must be unique within the schema, so names such as
            // IX_OrganizationUnit_ID carry numeric suffixes when another table indexes a column
            // with the same name.
            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID",
                table: "Accounts",
                column: "OrganizationUnit_ID");

            // IX_Ace_Id1 here and IX_Ace_Id on AclAces are different names. Giving both the same
            // name would make the second CreateIndex fail with a name clash.
            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id1",
                table: "AceOrders",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Acl_Id1",
                table: "AceOrders",
                column: "Acl_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Key_Id",
                table: "Aces",
                column: "Key_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
                table: "Aces",
                column: "Storage_Id");

            // The AclAces primary key leads with Acl_Id, not Ace_Id. This index is what lets a
            // search by ace alone, or the cascade from Aces, use an index.
            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id",
                table: "AclAces",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Acl_Id",
                table: "AclAces",
                column: "Acl_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id1",
                table: "Acls",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_VerInfo_Id",
                table: "Attributes",
                column: "VerInfo_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id2",
                table: "Certificates",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Account_ID",
                table: "ClientAccounts",
                column: "Account_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Client_ID",
                table: "ClientAccounts",
                column: "Client_ID");

            // The primary key of ClientinfoClientTasks starts with ClientInfoID. The TaskID index
            // created below serves searches and the cascade from ClientTasks, which filter on the
            // second key column alone.
            migrationBuilder.CreateIndex(
                name: "IX_ClientInfoID",
                table: "ClientinfoClientTasks",
                column: "ClientInfoID");

            // A two-column index matching the LinkedTask foreign key, so finding the rows that
            // link to a given (ClientInfoID, TaskID) pair does not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_LinkedTask_ClientInfoID_LinkedTask_TaskID",
                table: "ClientinfoClientTasks",
                columns: new[] { "LinkedTask_ClientInfoID", "LinkedTask_TaskID" });

            migrationBuilder.CreateIndex(
                name: "IX_TaskID",
                table: "ClientinfoClientTasks",
                column: "TaskID");

            // IX_Client_ID1 is a plain index on ClientInfoes.Client_ID. The next call adds
            // IX_ClientInfoes_Client_ID on the same column with a uniqueness rule.
            migrationBuilder.CreateIndex(
                name: "IX_Client_ID1",
                table: "ClientInfoes",
                column: "Client_ID");

            // The unique index makes the database reject a second ClientInfoes row for the same
            // client. Client_ID is not null, so every row takes part in the check.
            migrationBuilder.CreateIndex(
                name: "IX_ClientInfoes_Client_ID",
                table: "ClientInfoes",
                column: "Client_ID",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Client_ID2",
                table: "ClientLicenseRuleCaches",
                column: "Client_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientLicenseRule_ID",
                table: "ClientLicenseRuleCaches",
                column: "ClientLicenseRule_ID");

            migrationBuilder.CreateIndex(
                name: "IX_CustomNewStorage_Id",
                table: "Clients",
                column: "CustomNewStorage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_CustomStorage_Id",
                table: "Clients",
                column: "CustomStorage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID1",
                table: "Clients",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID3",
                table: "ClientTasks",
                column: "OrganizationUnit_ID");

            // A two-column index in the same column order as the composite foreign key to
            // ClientinfoClientTasks, so responses for one (ClientInfoID, TaskID) pair are found
            // through the index.
            migrationBuilder.CreateIndex(
                name: "IX_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID",
                table: "CommandTaskResponses",
                columns: new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" });

            // Index over the uuid column Session_SessionId. It serves lookups by session and the
            // cascade that runs when a session is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Session_SessionId",
                table: "ConsoleNotifications",
                column: "Session_SessionId");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID2",
                table: "Contacts",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_FileSystemTarget_Id",
                table: "DLPObservationTargets",
                column: "FileSystemTarget_Id");

            migrationBuilder.CreateIndex(
                name: "IX_HttpTarget_Id",
                table: "DLPObservationTargets",
                column: "HttpTarget_Id");

            migrationBuilder.CreateIndex(
                name: "IX_RegistryTarget_Id",
                table: "DLPObservationTargets",
                column: "RegistryTarget_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientID2",
                table: "EventLogs",
                column: "ClientID");

            // Index on OccurrenceTime, so queries that filter or sort EventLogs by time can use
            // the index instead of reading every row.
            migrationBuilder.CreateIndex(
                name: "IX_OccurrenceTime",
                table: "EventLogs",
                column: "OccurrenceTime");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID",
                table: "EventRuleCaches",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_EventRule_ID",
                table: "EventRuleCaches",
                column: "EventRule_ID");

            // Events cascades from Clients, so this index on ClientID lets a client delete find
            // that client's events without a full scan.
            migrationBuilder.CreateIndex(
                name: "IX_ClientID1",
                table: "Events",
                column: "ClientID");

            // Events gets the same kind of time index as EventLogs, but this one is named
            // IX_OccurenceTime, with a different spelling from the column. Any later DropIndex
            // must use each name exactly as written.
            migrationBuilder.CreateIndex(
                name: "IX_OccurenceTime",
                table: "Events",
                column: "OccurrenceTime");

            migrationBuilder.CreateIndex(
                name: "IX_TaskID1",
                table: "Events",
                column: "TaskID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientInfo_ID",
                table: "ExtendedInfoStatus",
                column: "ClientInfo_ID");

            migrationBuilder.CreateIndex(
                name: "IX_InfectedPathID",
                table: "InfectedFiles",
                column: "InfectedPathID");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID1",
                table: "InfectedPaths",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientId",
                table: "LocalUsersCatalogs",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id3",
                table: "Macros",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Access_Id",
                table: "ModuleIdentities",
                column: "Access_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Paths_Id",
                table: "ModuleIdentities",
                column: "Paths_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id4",
                table: "ModuleIdentities",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_VerInfo_Id1",
                table: "ModuleIdentities",
                column: "VerInfo_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Key_Id1",
                table: "NetworkAddresses",
                column: "Key_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Contacts_ID",
                table: "NotificationContact",
                column: "Contacts_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_ID",
                table: "NotificationContact",
                column: "Notifications_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientID",
                table: "NotificationRules",
                column: "ClientID");

            migrationBuilder.CreateIndex(
                name: "IX_Notification_ID",
                table: "NotificationRules",
                column: "Notification_ID");

            // The unique index gives each notification at most one rule: inserting a second rule
            // for notification 12 fails.
            migrationBuilder.CreateIndex(
                name: "IX_NotificationRules_Notification_ID",
                table: "NotificationRules",
                column: "Notification_ID",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrgUnitID",
                table: "NotificationRules",
                column: "OrgUnitID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID4",
                table: "Notifications",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ContiguousGroup_ID",
                table: "OrganizationUnits",
                column: "ContiguousGroup_ID");

            migrationBuilder.CreateIndex(
                name: "IX_NewStorage_Id",
                table: "OrganizationUnits",
                column: "NewStorage_Id");

            // Index on the self-reference column. It is used when listing a unit's children and
            // when checking, on delete, whether a unit still has any.
            migrationBuilder.CreateIndex(
                name: "IX_ParentOrganizationUnit_ID",
                table: "OrganizationUnits",
                column: "ParentOrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id5",
                table: "OrganizationUnits",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Paths_Id1",
                table: "Path",
                column: "Paths_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Role_ID1",
                table: "Permissions",
                column: "Role_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Key_Id2",
                table: "Privileges",
                column: "Key_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Account_ID1",
                table: "RoleAccounts",
                column: "Account_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Role_ID",
                table: "RoleAccounts",
                column: "Role_ID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnitId",
                table: "SavedImages",
                column: "OrganizationUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_ImageID",
                table: "SavedImagesTasks",
                column: "ImageID");

            migrationBuilder.CreateIndex(
                name: "IX_TargetClientID",
                table: "SavedImagesTasks",
                column: "TargetClientID");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id2",
                table: "ScUsers",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID2",
                table: "SecurityEventRuleCaches",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_EventRule_ID1",
                table: "SecurityEventRuleCaches",
                column: "EventRule_ID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnitId1",
                table: "SecurityEvents",
                column: "OrganizationUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_SessionAccount_ID",
                table: "Sessions",
                column: "SessionAccount_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id6",
                table: "Settings",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID3",
                table: "SettingsEventExInfoes",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ObservationSettings_Id",
                table: "Storages",
                column: "ObservationSettings_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id3",
                table: "TimeIntervals",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID4",
                table: "UploadEvents",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Upload_ID",
                table: "UploadEvents",
                column: "Upload_ID");

            // GetShadowCopyIndex leads with IsRelated, then UserGUID. It serves filters on
            // IsRelated alone or on both columns, but a filter on UserGUID alone cannot use it as
            // a leading key.
            migrationBuilder.CreateIndex(
                name: "GetShadowCopyIndex",
                table: "Uploads",
                columns: new[] { "IsRelated", "UserGUID" });

            // GetVideoIndex leads with UserGUID, then ScreenGUID, so a search for one user's
            // uploads, with or without a ScreenGUID, can use it.
            migrationBuilder.CreateIndex(
                name: "GetVideoIndex",
                table: "Uploads",
                columns: new[] { "UserGUID", "ScreenGUID" });

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id7",
                table: "Usbs",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id4",
                table: "Users",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Macros_Id",
                table: "Values",
                column: "Macros_Id");

            migrationBuilder.CreateIndex(
                name: "IX_AccountId",
                table: "WindowsAccounts",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountId1",
                table: "WindowsSessions",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientId1",
                table: "WindowsSessions",
                column: "ClientId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops tables in dependency order. It starts with tables nothing references,
            // such as AceOrders and AclAces, and ends with Storages and DLPObservationSettings,
            // which other tables reference. Moving a principal table above any of its dependents
            // makes DROP TABLE fail with a dependency error. Indexes and constraints are not
            // dropped separately because PostgreSQL removes them together with their table.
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

            // CommandTaskResponses has to go before ClientinfoClientTasks, which is dropped
            // further down, because its composite foreign key points at that table.
            migrationBuilder.DropTable(
                name: "CommandTaskResponses");

            migrationBuilder.DropTable(
                name: "ConsoleNotifications");

            // DLPObservationTargets is dropped here, long before DLPObservationSettings at the
            // very end, because all three of its foreign keys point at that table.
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

            // ModuleIdentities is dropped before Accesses, Paths, VerInfoes and Storages, the four
            // tables it references.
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

            // RoleAccounts and Permissions are both dropped above Roles, because each holds a
            // foreign key to it.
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

            // From here the order follows the remaining dependencies. Acls goes after AclAces and
            // AceOrders but before Storages, and ClientinfoClientTasks goes after
            // CommandTaskResponses but before ClientInfoes and ClientTasks.
            migrationBuilder.DropTable(
                name: "Acls");

            migrationBuilder.DropTable(
                name: "ClientinfoClientTasks");

            // Sessions follows ConsoleNotifications, which references it, and precedes Accounts,
            // which it references.
            migrationBuilder.DropTable(
                name: "Sessions");

            // InfectedPaths follows InfectedFiles and precedes Events.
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

            // NotificationRules goes after all three rule cache tables and before Clients,
            // Notifications and OrganizationUnits.
            migrationBuilder.DropTable(
                name: "NotificationRules");

            migrationBuilder.DropTable(
                name: "SecurityEvents");

            migrationBuilder.DropTable(
                name: "Uploads");

            // Aces is dropped only after AceOrders, AclAces, ScUsers, TimeIntervals and Users, and
            // before Keys and Storages.
            migrationBuilder.DropTable(
                name: "Aces");

            migrationBuilder.DropTable(
                name: "Macros");

            migrationBuilder.DropTable(
                name: "ClientInfoes");

            // Accounts is dropped after Sessions, RoleAccounts, ClientAccounts, WindowsAccounts
            // and WindowsSessions, and before OrganizationUnits.
            migrationBuilder.DropTable(
                name: "Accounts");

            migrationBuilder.DropTable(
                name: "Events");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "Keys");

            // Clients goes after every table that references it, such as ClientInfoes, Events,
            // EventLogs and NotificationRules, and before its own principals NewStorages, Storages
            // and OrganizationUnits.
            migrationBuilder.DropTable(
                name: "Clients");

            migrationBuilder.DropTable(
                name: "ClientTasks");

            // The self-reference of OrganizationUnits does not stop it from being dropped. It
            // still has to follow the eight tables that point at it and precede ContiguousGroups,
            // NewStorages and Storages.
            migrationBuilder.DropTable(
                name: "OrganizationUnits");

            migrationBuilder.DropTable(
                name: "ContiguousGroups");

            migrationBuilder.DropTable(
                name: "NewStorages");

            // Storages is next to last because DLPObservationSettings, which it references, must
            // be dropped after it.
            migrationBuilder.DropTable(
                name: "Storages");

            // DLPObservationSettings references nothing, and the only tables that reference it,
            // Storages and DLPObservationTargets, are already gone.
            migrationBuilder.DropTable(
                name: "DLPObservationSettings");
        }
    }
}
