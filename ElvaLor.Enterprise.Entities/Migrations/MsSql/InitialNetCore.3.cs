using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    [DbContext(typeof(MsSqlContext))]
    [Migration("20230623175300_InitialNetCore")]
    public partial class InitialNetCore : Migration
    {
        /// <summary>
        /// Creates the schema. The two link tables come last, since they depend on their principal
        /// tables already existing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Accesses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Acl = table.Column<int>(type: "int", nullable: true),
                    Default = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Accesses", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ContiguousGroups",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ContiguousGroups", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "DLPObservationSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.DLPObservationSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Groups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Data = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Groups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Keys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Discriminator = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    DisableClipboard = table.Column<int>(type: "int", nullable: true),
                    DisableGlobalHooks = table.Column<int>(type: "int", nullable: true),
                    DisableThreads = table.Column<int>(type: "int", nullable: true),
                    GroupId = table.Column<int>(type: "int", nullable: true),
                    CompatibleID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceClassGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    DeviceID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Permission = table.Column<int>(type: "int", nullable: true),
                    VolumeType = table.Column<int>(type: "int", nullable: true),
                    Create = table.Column<int>(type: "int", nullable: true),
                    Delete = table.Column<int>(type: "int", nullable: true),
                    Open = table.Column<int>(type: "int", nullable: true),
                    Flow = table.Column<int>(type: "int", nullable: true),
                    Protocol = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Keys", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "NewStorages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Created = table.Column<DateTime>(type: "datetime", nullable: false),
                    Data = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsCustom = table.Column<bool>(type: "bit", nullable: false),
                    IsUsed = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NewStorages", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Paths",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Percent = table.Column<int>(type: "int", nullable: false),
                    Required = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Paths", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Roles",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    InternalRole = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Roles", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "ServerSettings",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Key = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ServerSettings", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "SMTPServers",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Email = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Port = table.Column<short>(type: "smallint", nullable: true),
                    Server = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UseSSL = table.Column<bool>(type: "bit", nullable: false),
                    UserLogin = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserPassword = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.SMTPServers", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "TimedWorkers",
                columns: table => new
                {
                    Name = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    LastRun = table.Column<DateTime>(type: "datetime", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.TimedWorkers", x => x.Name);
                });

            migrationBuilder.CreateTable(
                name: "UpdatesInfoes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ComponentName = table.Column<int>(type: "int", nullable: false),
                    CurrentVersion = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastUpdate = table.Column<DateTime>(type: "datetime", nullable: true),
                    LastUpdateCheck = table.Column<DateTime>(type: "datetime", nullable: true),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NewVersion = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    UpdatesSize = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.UpdatesInfoes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Uploads",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BackupFileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsRelated = table.Column<bool>(type: "bit", nullable: true),
                    Metadata = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ScreenGUID = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((0))"),
                    UploadData = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    UserGUID = table.Column<Guid>(type: "uniqueidentifier", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Uploads", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "VerInfoes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Matchall = table.Column<int>(type: "int", nullable: false),
                    Percent = table.Column<int>(type: "int", nullable: false),
                    Required = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.VerInfoes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DLPObservationTargets",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FileSystemTarget_Id = table.Column<int>(type: "int", nullable: true),
                    HttpTarget_Id = table.Column<int>(type: "int", nullable: true),
                    RegistryTarget_Id = table.Column<int>(type: "int", nullable: true),
                    IsBackup = table.Column<bool>(type: "bit", nullable: true),
                    IsDumpRecv = table.Column<bool>(type: "bit", nullable: true),
                    IsDumpSend = table.Column<bool>(type: "bit", nullable: true),
                    IsVideo = table.Column<bool>(type: "bit", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RuleRights = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.DLPObservationTargets", x => x.Id);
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

            migrationBuilder.CreateTable(
                name: "Storages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ObservationSettings_Id = table.Column<int>(type: "int", nullable: true),
                    Created = table.Column<DateTime>(type: "datetime", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsCustom = table.Column<bool>(type: "bit", nullable: false, defaultValueSql: "((0))"),
                    IsUsed = table.Column<bool>(type: "bit", nullable: false, defaultValueSql: "((1))"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Storages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Storages_dbo.DLPObservationSettings_ObservationSettings_Id",
                        column: x => x.ObservationSettings_Id,
                        principalTable: "DLPObservationSettings",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "NetworkAddresses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Address = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AddressEnd = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Discriminator = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Key_Id = table.Column<int>(type: "int", nullable: true),
                    Log = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    Port = table.Column<int>(type: "int", nullable: false),
                    PortEnd = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NetworkAddresses", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.NetworkAddresses_dbo.Keys_Key_Id",
                        column: x => x.Key_Id,
                        principalTable: "Keys",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Privileges",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Allow = table.Column<int>(type: "int", nullable: false),
                    Key_Id = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Path",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Paths_Id = table.Column<int>(type: "int", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Permissions",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Role_ID = table.Column<int>(type: "int", nullable: false),
                    Value = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "Attributes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    VerInfo_Id = table.Column<int>(type: "int", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Aces",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Key_Id = table.Column<int>(type: "int", nullable: true),
                    Device = table.Column<int>(type: "int", nullable: false),
                    Disabled = table.Column<int>(type: "int", nullable: false),
                    Mask = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Speciality = table.Column<int>(type: "int", nullable: false),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    TypeInInt = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    Uid = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Aces", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Aces_dbo.Keys_Key_Id",
                        column: x => x.Key_Id,
                        principalTable: "Keys",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dbo.Aces_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Acls",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    Uid = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Acls", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Acls_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Certificates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ExpirationDate = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Pubkey = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Serial = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    Subject = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Trust = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Certificates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.Certificates_dbo.Storages_Storage_Id",
                        column: x => x.Storage_Id,
                        principalTable: "Storages",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Macros",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Storage_Id = table.Column<int>(type: "int", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "ModuleIdentities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Access_Id = table.Column<int>(type: "int", nullable: false),
                    Paths_Id = table.Column<int>(type: "int", nullable: false),
                    VerInfo_Id = table.Column<int>(type: "int", nullable: false),
                    Account = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((0))"),
                    Comment = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Critical = table.Column<int>(type: "int", nullable: false),
                    MustPresentLogin = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    MustPresentSys = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SaveHistory = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    SetWatchingPid = table.Column<int>(type: "int", nullable: false),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    System = table.Column<int>(type: "int", nullable: false),
                    Threshold = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    Uid = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ModuleIdentities", x => x.Id);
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

            migrationBuilder.CreateTable(
                name: "OrganizationUnits",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ContiguousGroup_ID = table.Column<int>(type: "int", nullable: true),
                    NewStorage_Id = table.Column<int>(type: "int", nullable: true),
                    ParentOrganizationUnit_ID = table.Column<int>(type: "int", nullable: true, defaultValueSql: "((1))"),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.OrganizationUnits", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.ContiguousGroups_ContiguousGroup_ID",
                        column: x => x.ContiguousGroup_ID,
                        principalTable: "ContiguousGroups",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.OrganizationUnits_dbo.NewStorages_NewStorage_Id",
                        column: x => x.NewStorage_Id,
                        principalTable: "NewStorages",
                        principalColumn: "Id");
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

            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    ClientType = table.Column<int>(type: "int", nullable: false, defaultValue: 0),
                    IsDlp = table.Column<bool>(type: "bit", nullable: false),
                    Key = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Overwrite = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Usbs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Active = table.Column<int>(type: "int", nullable: false),
                    Approved = table.Column<int>(type: "int", nullable: false),
                    Create = table.Column<int>(type: "int", nullable: false),
                    Delete = table.Column<int>(type: "int", nullable: false),
                    DeviceId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceInstanceId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DriveLetter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Open = table.Column<int>(type: "int", nullable: false),
                    Revision = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Storage_Id = table.Column<int>(type: "int", nullable: true),
                    Uid = table.Column<int>(type: "int", nullable: false),
                    VendorId = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "ScUsers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Ace_Id = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "TimeIntervals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Ace_Id = table.Column<int>(type: "int", nullable: true),
                    From = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    To = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Ace_Id = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Sid = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "AceOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Ace_Id = table.Column<int>(type: "int", nullable: true),
                    Acl_Id = table.Column<int>(type: "int", nullable: true),
                    IndexNumber = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "AclAces",
                columns: table => new
                {
                    Acl_Id = table.Column<int>(type: "int", nullable: false),
                    Ace_Id = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.AclAces", x => new { x.Acl_Id, x.Ace_Id });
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

            migrationBuilder.CreateTable(
                name: "Values",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Macros_Id = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Accounts",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnit_ID = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    AccountValidTo = table.Column<DateTime>(type: "datetime", nullable: true),
                    IsLocked = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    IsWindowsLoginEnable = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    LastActivityTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    LastWindowsLoginComputer = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastWindowsLoginTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    LockedToTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OldPasswordHashes = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PasswordCantBeChangedToTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    PasswordHash = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PasswordValidToTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    RemovalTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    TokenHash = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TokenName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    WrongPasswordAttempts = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Accounts", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.Accounts_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            migrationBuilder.CreateTable(
                name: "Clients",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CustomNewStorage_Id = table.Column<int>(type: "int", nullable: true),
                    CustomStorage_Id = table.Column<int>(type: "int", nullable: true),
                    OrganizationUnit_ID = table.Column<int>(type: "int", nullable: true),
                    AVBasesVersion = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    GUID = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    IsLocalManagementDisabled = table.Column<bool>(type: "bit", nullable: false, defaultValueSql: "((0))"),
                    IsUsed = table.Column<bool>(type: "bit", nullable: false, defaultValueSql: "((1))"),
                    LastEventID = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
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

            migrationBuilder.CreateTable(
                name: "ClientTasks",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnit_ID = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    CreationDate = table.Column<DateTime>(type: "datetime", nullable: false),
                    Discriminator = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    StartDate = table.Column<DateTime>(type: "datetime", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Command = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ClientState = table.Column<int>(type: "int", nullable: true),
                    Hashes = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OnlyClean = table.Column<bool>(type: "bit", nullable: true),
                    RebootClients = table.Column<bool>(type: "bit", nullable: true),
                    UpdateAVBD = table.Column<bool>(type: "bit", nullable: true),
                    UpdateModules = table.Column<bool>(type: "bit", nullable: true),
                    ScanAllHardDrives = table.Column<bool>(type: "bit", nullable: true),
                    ScanAllNetworkDirves = table.Column<bool>(type: "bit", nullable: true),
                    ScanAllRemovableDevices = table.Column<bool>(type: "bit", nullable: true),
                    ScanBootSectors = table.Column<bool>(type: "bit", nullable: true),
                    ScanMemory = table.Column<bool>(type: "bit", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientTasks", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.ClientTasks_dbo.OrganizationUnits_OrganizationUnit_ID",
                        column: x => x.OrganizationUnit_ID,
                        principalTable: "OrganizationUnits",
                        principalColumn: "ID");
                });

            migrationBuilder.CreateTable(
                name: "Contacts",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnit_ID = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    Mail = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnit_ID = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    LastSendTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SendPeriod = table.Column<TimeSpan>(type: "time", nullable: false),
                    ShowInConsole = table.Column<bool>(type: "bit", nullable: false, defaultValue: false),
                    Theme = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "SavedImages",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnitId = table.Column<int>(type: "int", nullable: true),
                    Comment = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ImageData = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "SecurityEvents",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    OrganizationUnitId = table.Column<int>(type: "int", nullable: true),
                    AccountData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AccountName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Action = table.Column<int>(type: "int", nullable: false),
                    ClientGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    ClientName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ContactName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventAccountName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NotificationName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OccurenceTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    OrgUnitName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RequestErrorMessage = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RequestIP = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RequestPort = table.Column<int>(type: "int", nullable: true),
                    RequestUri = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RoleName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RolePermissions = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SessionIDHash = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SettingsCreationTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    SettingsName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TaskID = table.Column<int>(type: "int", nullable: true),
                    Tasktype = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TimeZoneFlag = table.Column<int>(type: "int", nullable: true),
                    UnauthCause = table.Column<int>(type: "int", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "RoleAccounts",
                columns: table => new
                {
                    Role_ID = table.Column<int>(type: "int", nullable: false),
                    Account_ID = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "Sessions",
                columns: table => new
                {
                    SessionId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    SessionAccount_ID = table.Column<int>(type: "int", nullable: false),
                    LastRequestTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    SessionIp = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Sessions", x => x.SessionId);
                    table.ForeignKey(
                        name: "FK_dbo.Sessions_dbo.Accounts_SessionAccount_ID",
                        column: x => x.SessionAccount_ID,
                        principalTable: "Accounts",
                        principalColumn: "ID");
                });

            migrationBuilder.CreateTable(
                name: "WindowsAccounts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AccountId = table.Column<int>(type: "int", nullable: true),
                    ComputerOrDomainName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    IsDomainUser = table.Column<bool>(type: "bit", nullable: false),
                    IsWindowsPasswordInstalled = table.Column<bool>(type: "bit", nullable: false),
                    IsWindowsPasswordSaved = table.Column<bool>(type: "bit", nullable: false),
                    WindowsUserDN = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    WindowsUserLogin = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    WindowsUserPassword = table.Column<string>(type: "nvarchar(512)", maxLength: 512, nullable: true),
                    WindowsUserSID = table.Column<string>(type: "nvarchar(96)", maxLength: 96, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.WindowsAccounts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dbo.WindowsAccounts_dbo.Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "ID");
                });

            migrationBuilder.CreateTable(
                name: "ClientAccounts",
                columns: table => new
                {
                    Client_ID = table.Column<int>(type: "int", nullable: false),
                    Account_ID = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "ClientInfoes",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Client_ID = table.Column<int>(type: "int", nullable: false),
                    ApplyState = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CertExpireDate = table.Column<DateTime>(type: "datetime", nullable: true),
                    CertificateIssuedBy = table.Column<bool>(type: "bit", nullable: true),
                    DaysBeforeExpiration_Value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FullDNS = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IP = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    MachineGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValue: new Guid("00000000-0000-0000-0000-000000000000")),
                    NeedCertRefresh = table.Column<bool>(type: "bit", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    ProductVersion_Value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StatusStringID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StorageType = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    Type = table.Column<int>(type: "int", nullable: false, defaultValueSql: "((1))"),
                    UserComments = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ClientInfoes", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.ClientInfoes_dbo.Clients_Client_ID",
                        column: x => x.Client_ID,
                        principalTable: "Clients",
                        principalColumn: "ID");
                });

            migrationBuilder.CreateTable(
                name: "EventLogs",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClientID = table.Column<int>(type: "int", nullable: false),
                    Channel = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ChannelID = table.Column<int>(type: "int", nullable: false),
                    EventID = table.Column<int>(type: "int", nullable: false),
                    EventRecordID = table.Column<long>(type: "bigint", nullable: false),
                    ExecutionProcessID = table.Column<int>(type: "int", nullable: false),
                    Level = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LevelID = table.Column<int>(type: "int", nullable: false),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    Opcode = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OpcodeID = table.Column<int>(type: "int", nullable: false),
                    ProviderGuid = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProviderName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Task = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TaskID = table.Column<int>(type: "int", nullable: false),
                    TimeZoneBias = table.Column<int>(type: "int", nullable: false),
                    UserID = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.EventLogs", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.EventLogs_dbo.Clients_ClientID",
                        column: x => x.ClientID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LocalUsersCatalogs",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClientId = table.Column<int>(type: "int", nullable: true),
                    ComputerSID = table.Column<string>(type: "nvarchar(96)", maxLength: 96, nullable: true),
                    SamAccountName = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    UserDisplayName = table.Column<string>(type: "nvarchar(64)", maxLength: 64, nullable: true),
                    UserSID = table.Column<string>(type: "nvarchar(96)", maxLength: 96, nullable: true)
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

            migrationBuilder.CreateTable(
                name: "WindowsSessions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AccountId = table.Column<int>(type: "int", nullable: false),
                    ClientId = table.Column<int>(type: "int", nullable: false),
                    LastActivityTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "Events",
                columns: table => new
                {
                    ID = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClientID = table.Column<int>(type: "int", nullable: false),
                    TaskID = table.Column<int>(type: "int", nullable: true),
                    AccessMask = table.Column<int>(type: "int", nullable: true),
                    ActionStatusStringID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ActionStringID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AppControl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AttachPath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BackupFileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    BinaryPath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CatalogCertificatesCount = table.Column<int>(type: "int", nullable: true),
                    CheckedObjectsCount = table.Column<int>(type: "int", nullable: true),
                    CommandLine = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DecisionStringID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceClass = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceDesc = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeviceId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    __Disc__ = table.Column<string>(type: "nvarchar(128)", maxLength: 128, nullable: false),
                    DisplayName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DriveType = table.Column<int>(type: "int", nullable: true),
                    EmbeddedCertificatesCount = table.Column<int>(type: "int", nullable: true),
                    EndTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    Error = table.Column<int>(type: "int", nullable: true),
                    ErrorText = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventId = table.Column<long>(type: "bigint", nullable: false),
                    FSControl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileIndex = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FilePath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Flags = table.Column<long>(type: "bigint", nullable: true),
                    Header = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Importance = table.Column<int>(type: "int", nullable: false),
                    Ip = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    KeyLoggerData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    KeyLoggerTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NetworkControl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NumberOfThreatsFound = table.Column<int>(type: "int", nullable: true),
                    NumberOfThreatsNeutralized = table.Column<int>(type: "int", nullable: true),
                    OccurrenceTime = table.Column<DateTime>(type: "datetime", nullable: false),
                    ParentPid = table.Column<int>(type: "int", nullable: true),
                    ParentProcess = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Pid = table.Column<int>(type: "int", nullable: true),
                    PrintDesc = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PrinterName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProcessDesc = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProcessPath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RegistryControl = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RegistryPath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ScreenGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    ServiceEvent = table.Column<int>(type: "int", nullable: true),
                    ServiceName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    StatusStringID = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TimeZoneFlag = table.Column<int>(type: "int", nullable: true),
                    Url = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    User = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserLogoffName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserLogonName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ZoneStringID = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.Events", x => x.ID);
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

            migrationBuilder.CreateTable(
                name: "NotificationContact",
                columns: table => new
                {
                    Notifications_ID = table.Column<int>(type: "int", nullable: false),
                    Contacts_ID = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "NotificationRules",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Notification_ID = table.Column<int>(type: "int", nullable: false),
                    SecurityEventsMask = table.Column<long>(type: "bigint", nullable: true),
                    __Disc__ = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ClientID = table.Column<int>(type: "int", nullable: true),
                    Period = table.Column<int>(type: "int", nullable: true),
                    DaysBeforeExpiration = table.Column<int>(type: "int", nullable: true),
                    ProcessName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OrgUnitID = table.Column<int>(type: "int", nullable: true),
                    Period1 = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.NotificationRules", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.NotificationRules_dbo.Clients_ClientID",
                        column: x => x.ClientID,
                        principalTable: "Clients",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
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

            migrationBuilder.CreateTable(
                name: "SavedImagesTasks",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ImageID = table.Column<int>(type: "int", nullable: true),
                    TargetClientID = table.Column<int>(type: "int", nullable: true),
                    ComparisonResult = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    FinishTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    Pinned = table.Column<bool>(type: "bit", nullable: true),
                    ProgressState = table.Column<int>(type: "int", nullable: true),
                    StartTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    TaskType = table.Column<int>(type: "int", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "ConsoleNotifications",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Session_SessionId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.ConsoleNotifications", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.ConsoleNotifications_dbo.Sessions_Session_SessionId",
                        column: x => x.Session_SessionId,
                        principalTable: "Sessions",
                        principalColumn: "SessionId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ExtendedInfoStatus",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClientInfo_ID = table.Column<int>(type: "int", nullable: false),
                    State = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "InfectedPaths",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false),
                    Path = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "SettingsEventExInfoes",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false),
                    SettingName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SettingValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateTable(
                name: "ClientLicenseRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Client_ID = table.Column<int>(type: "int", nullable: true),
                    ClientLicenseRule_ID = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "EventRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Event_ID = table.Column<long>(type: "bigint", nullable: true),
                    EventRule_ID = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.EventRuleCaches", x => x.ID);
                    table.ForeignKey(
                        name: "FK_dbo.EventRuleCaches_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID");
                    table.ForeignKey(
                        name: "FK_dbo.EventRuleCaches_dbo.NotificationRules_EventRule_ID",
                        column: x => x.EventRule_ID,
                        principalTable: "NotificationRules",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "SecurityEventRuleCaches",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Event_ID = table.Column<int>(type: "int", nullable: true),
                    EventRule_ID = table.Column<int>(type: "int", nullable: false)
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

            migrationBuilder.CreateTable(
                name: "CommandTaskResponses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    BreakIfFail = table.Column<bool>(type: "bit", nullable: false),
                    ClientinfoClientTask_ClientInfoID = table.Column<int>(type: "int", nullable: true),
                    ClientinfoClientTask_TaskID = table.Column<int>(type: "int", nullable: true),
                    CmdEndTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    CmdStartTime = table.Column<DateTime>(type: "datetime", nullable: true),
                    ErrorCode = table.Column<int>(type: "int", nullable: false),
                    ErrorMsg = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ExitCode = table.Column<int>(type: "int", nullable: false),
                    FileAttributes = table.Column<int>(type: "int", nullable: false),
                    FileCreationTimeUtc = table.Column<DateTime>(type: "datetime", nullable: true),
                    FileLastAccessTimeUtc = table.Column<DateTime>(type: "datetime", nullable: true),
                    FileLastWriteTimeUtc = table.Column<DateTime>(type: "datetime", nullable: true),
                    FileName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    FileSize = table.Column<long>(type: "bigint", nullable: false),
                    Order = table.Column<int>(type: "int", nullable: false),
                    Response = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    TaskType = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dbo.CommandTaskResponses", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "InfectedFiles",
                columns: table => new
                {
                    ID = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    InfectedPathID = table.Column<int>(type: "int", nullable: false),
                    Action = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Result = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Virus = table.Column<string>(type: "nvarchar(max)", nullable: true)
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

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID",
                table: "Accounts",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id",
                table: "AceOrders",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Acl_Id",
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

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id",
                table: "AclAces",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Acl_Id",
                table: "AclAces",
                column: "Acl_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
                table: "Acls",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_VerInfo_Id",
                table: "Attributes",
                column: "VerInfo_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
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

            migrationBuilder.CreateIndex(
                name: "IX_Client_ID",
                table: "ClientInfoes",
                column: "Client_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientInfoes_Client_ID",
                table: "ClientInfoes",
                column: "Client_ID",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Client_ID",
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
                name: "IX_OrganizationUnit_ID",
                table: "Clients",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID",
                table: "ClientTasks",
                column: "OrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID",
                table: "CommandTaskResponses",
                columns: new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" });

            migrationBuilder.CreateIndex(
                name: "IX_Session_SessionId",
                table: "ConsoleNotifications",
                column: "Session_SessionId");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnit_ID",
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
                name: "IX_ClientID",
                table: "EventLogs",
                column: "ClientID");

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

            migrationBuilder.CreateIndex(
                name: "IX_ClientID",
                table: "Events",
                column: "ClientID");

            migrationBuilder.CreateIndex(
                name: "IX_OccurenceTime",
                table: "Events",
                column: "OccurrenceTime");

            migrationBuilder.CreateIndex(
                name: "IX_TaskID",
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
                name: "IX_Event_ID",
                table: "InfectedPaths",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ClientId",
                table: "LocalUsersCatalogs",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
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
                name: "IX_Storage_Id",
                table: "ModuleIdentities",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_VerInfo_Id",
                table: "ModuleIdentities",
                column: "VerInfo_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Key_Id",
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
                name: "IX_OrganizationUnit_ID",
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

            migrationBuilder.CreateIndex(
                name: "IX_ParentOrganizationUnit_ID",
                table: "OrganizationUnits",
                column: "ParentOrganizationUnit_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
                table: "OrganizationUnits",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Paths_Id",
                table: "Path",
                column: "Paths_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Role_ID",
                table: "Permissions",
                column: "Role_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Key_Id",
                table: "Privileges",
                column: "Key_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Account_ID",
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
                name: "IX_Ace_Id",
                table: "ScUsers",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID",
                table: "SecurityEventRuleCaches",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_EventRule_ID",
                table: "SecurityEventRuleCaches",
                column: "EventRule_ID");

            migrationBuilder.CreateIndex(
                name: "IX_OrganizationUnitId",
                table: "SecurityEvents",
                column: "OrganizationUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_SessionAccount_ID",
                table: "Sessions",
                column: "SessionAccount_ID");

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
                table: "Settings",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Event_ID",
                table: "SettingsEventExInfoes",
                column: "Event_ID");

            migrationBuilder.CreateIndex(
                name: "IX_ObservationSettings_Id",
                table: "Storages",
                column: "ObservationSettings_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id",
                table: "TimeIntervals",
                column: "Ace_Id");

            migrationBuilder.CreateIndex(
                name: "GetShadowCopyIndex",
                table: "Uploads",
                columns: new[] { "IsRelated", "UserGUID" });

            migrationBuilder.CreateIndex(
                name: "GetVideoIndex",
                table: "Uploads",
                columns: new[] { "UserGUID", "ScreenGUID" });

            migrationBuilder.CreateIndex(
                name: "IX_Storage_Id",
                table: "Usbs",
                column: "Storage_Id");

            migrationBuilder.CreateIndex(
                name: "IX_Ace_Id",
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
                name: "IX_AccountId",
                table: "WindowsSessions",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientId",
                table: "WindowsSessions",
                column: "ClientId");

            migrationBuilder.CreateTable(
                name: "dbo.ClientinfoClientTasks",
                columns: table => new
                {
                    ClientInfoID = table.Column<long>(type: "bigint", nullable: false),
                    TaskID = table.Column<long>(type: "bigint", nullable: false),
                    LinkedTask_ClientInfoID = table.Column<long>(type: "bigint", nullable: true),
                    LinkedTask_TaskID = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    // Composite key: a client holds a given task at most once, and one client can
                    // hold many tasks.
                    table.PrimaryKey("PK_dbo.ClientinfoClientTasks", x => new { x.ClientInfoID, x.TaskID });
                    // Optional link to another row of this same table. The two nullable columns
                    // act as one composite key, and SQL Server only checks it when both are
                    // non-null, so a row with either column null has no linked task. No onDelete
                    // is given, so deleting a linked row is blocked while others still point at
                    // it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID",
                        columns: x => new { x.LinkedTask_ClientInfoID, x.LinkedTask_TaskID },
                        principalTable: "ClientinfoClientTasks",
                        principalColumns: new[] { "ClientInfoID", "TaskID" });
                    // Deleting a client removes its task assignments with it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID",
                        column: x => x.ClientInfoID,
                        principalTable: "ClientInfoes",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a task removes every client's assignment to it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID",
                        column: x => x.TaskID,
                        principalTable: "ClientTasks",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "dbo.UploadEvents",
                columns: table => new
                {
                    Upload_ID = table.Column<long>(type: "bigint", nullable: false),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: each event is recorded against a given upload at most once.
                    table.PrimaryKey("PK_dbo.UploadEvents", x => new { x.Upload_ID, x.Event_ID });
                    // Deleting an event or an upload removes the rows that link them.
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

            migrationBuilder.AddForeignKey(
                name: "FK_dbo.CommandTaskResponses_dbo.ClientinfoClientTasks_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID",
                table: "CommandTaskResponses",
                columns: new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" },
                principalTable: "ClientinfoClientTasks",
                principalColumns: new[] { "ClientInfoID", "TaskID" });
        }
    }
}
