using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using ElvaLor.Enterprise.Entities;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    public partial class InitialNetCore
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.17")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            modelBuilder.Entity("AclAce", b =>
                {
                    b.Property<int>("AclId")
                        .HasColumnType("integer")
                        .HasColumnName("Acl_Id");

                    b.Property<int>("AceId")
                        .HasColumnType("integer")
                        .HasColumnName("Ace_Id");

                    b.HasKey("AclId", "AceId")
                        .HasName("PK_dbo.AclAces");

                    b.HasIndex(new[] { "AceId" }, "IX_Ace_Id");

                    b.HasIndex(new[] { "AclId" }, "IX_Acl_Id");

                    b.ToTable("AclAces", (string)null);
                });

            modelBuilder.Entity("ClientAccount", b =>
                {
                    b.Property<int>("ClientId")
                        .HasColumnType("integer")
                        .HasColumnName("Client_ID");

                    b.Property<int>("AccountId")
                        .HasColumnType("integer")
                        .HasColumnName("Account_ID");

                    b.HasKey("ClientId", "AccountId")
                        .HasName("PK_dbo.ClientAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_Account_ID");

                    b.HasIndex(new[] { "ClientId" }, "IX_Client_ID");

                    b.ToTable("ClientAccounts", (string)null);
                });

            modelBuilder.Entity("NotificationContact", b =>
                {
                    b.Property<int>("NotificationsId")
                        .HasColumnType("integer")
                        .HasColumnName("Notifications_ID");

                    b.Property<int>("ContactsId")
                        .HasColumnType("integer")
                        .HasColumnName("Contacts_ID");

                    b.HasKey("NotificationsId", "ContactsId")
                        .HasName("PK_dbo.NotificationContact");

                    b.HasIndex(new[] { "ContactsId" }, "IX_Contacts_ID");

                    b.HasIndex(new[] { "NotificationsId" }, "IX_Notifications_ID");

                    b.ToTable("NotificationContact");
                });

            modelBuilder.Entity("RoleAccount", b =>
                {
                    b.Property<int>("RoleId")
                        .HasColumnType("integer")
                        .HasColumnName("Role_ID");

                    b.Property<int>("AccountId")
                        .HasColumnType("integer")
                        .HasColumnName("Account_ID");

                    b.HasKey("RoleId", "AccountId")
                        .HasName("PK_dbo.RoleAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_Account_ID")
                        .HasDatabaseName("IX_Account_ID1");

                    b.HasIndex(new[] { "RoleId" }, "IX_Role_ID");

                    b.ToTable("RoleAccounts", (string)null);
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Access", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Acl")
                        .HasColumnType("integer");

                    b.Property<int>("Default")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Accesses");

                    b.ToTable("Accesses");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Account", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<DateTime?>("AccountValidTo")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsLocked")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsWindowsLoginEnable")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<DateTime?>("LastActivityTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("LastWindowsLoginComputer")
                        .HasColumnType("text");

                    b.Property<DateTime?>("LastWindowsLoginTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LockedToTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<string>("OldPasswordHashes")
                        .HasColumnType("text");

                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<DateTime?>("PasswordCantBeChangedToTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("PasswordHash")
                        .HasColumnType("text");

                    b.Property<DateTime?>("PasswordValidToTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("RemovalTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("TokenHash")
                        .HasColumnType("text");

                    b.Property<string>("TokenName")
                        .HasColumnType("text");

                    b.Property<int?>("WrongPasswordAttempts")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Accounts");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID");

                    b.ToTable("Accounts");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Ace", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasColumnName("ID")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Device")
                        .HasColumnType("integer");

                    b.Property<int>("Disabled")
                        .HasColumnType("integer");

                    b.Property<int?>("Key_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Mask")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("Speciality")
                        .HasColumnType("integer");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<int>("TypeInInt")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<int>("Uid")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Aces");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id");

                    b.ToTable("Aces");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AceOrder", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("integer");

                    b.Property<int?>("Acl_Id")
                        .HasColumnType("integer");

                    b.Property<int>("IndexNumber")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.AceOrders");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id1");

                    b.HasIndex(new[] { "Acl_Id" }, "IX_Acl_Id")
                        .HasDatabaseName("IX_Acl_Id1");

                    b.ToTable("AceOrders");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Acl", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Uid")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Acls");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id1");

                    b.ToTable("Acls");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Attribute", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<string>("Value")
                        .HasColumnType("text");

                    b.Property<int?>("VerInfo_Id")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Attributes");

                    b.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id");

                    b.ToTable("Attributes");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Certificate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("ExpirationDate")
                        .HasColumnType("text");

                    b.Property<string>("Pubkey")
                        .HasColumnType("text");

                    b.Property<string>("Serial")
                        .HasColumnType("text");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<string>("Subject")
                        .HasColumnType("text");

                    b.Property<int>("Trust")
                        .HasColumnType("integer");

                    b.Property<int>("Type")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Certificates");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id2");

                    b.ToTable("Certificates");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Client", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("AVBasesVersion")
                        .HasColumnType("text");

                    b.Property<int?>("CustomNewStorage_Id")
                        .HasColumnType("integer");

                    b.Property<int?>("CustomStorage_Id")
                        .HasColumnType("integer");

                    b.Property<Guid>("GUID")
                        .HasColumnType("uuid");

                    b.Property<bool>("IsLocalManagementDisabled")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsUsed")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(true);

                    b.Property<long>("LastEventID")
                        .HasColumnType("bigint");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("OrganizationUnit_ID")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Clients");

                    b.HasIndex(new[] { "CustomNewStorage_Id" }, "IX_CustomNewStorage_Id");

                    b.HasIndex(new[] { "CustomStorage_Id" }, "IX_CustomStorage_Id");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID1");

                    b.ToTable("Clients");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientInfo", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("ApplyState")
                        .HasColumnType("text");

                    b.Property<DateTime?>("CertExpireDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool?>("CertificateIssuedBy")
                        .HasColumnType("boolean");

                    b.Property<int>("Client_ID")
                        .HasColumnType("integer");

                    b.Property<string>("DaysBeforeExpiration")
                        .HasColumnType("text")
                        .HasColumnName("DaysBeforeExpiration_Value");

                    b.Property<string>("FullDNS")
                        .HasColumnType("text");

                    b.Property<string>("IP")
                        .HasColumnType("text");

                    b.Property<Guid>("MachineGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasDefaultValue(new Guid("00000000-0000-0000-0000-000000000000"));

                    b.Property<bool?>("NeedCertRefresh")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("OccurrenceTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("ProductVersion")
                        .HasColumnType("text")
                        .HasColumnName("ProductVersion_Value");

                    b.Property<string>("StatusStringID")
                        .HasColumnType("text");

                    b.Property<int>("StorageType")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<int>("Type")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<string>("UserComments")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientInfoes");

                    b.HasIndex(new[] { "Client_ID" })
                        .IsUnique();

                    b.HasIndex(new[] { "Client_ID" }, "IX_Client_ID")
                        .HasDatabaseName("IX_Client_ID1");

                    b.ToTable("ClientInfoes");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("ClientLicenseRule_ID")
                        .HasColumnType("integer");

                    b.Property<int?>("Client_ID")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientLicenseRuleCaches");

                    b.HasIndex(new[] { "ClientLicenseRule_ID" }, "IX_ClientLicenseRule_ID");

                    b.HasIndex(new[] { "Client_ID" }, "IX_Client_ID")
                        .HasDatabaseName("IX_Client_ID2");

                    b.ToTable("ClientLicenseRuleCaches");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ConsoleNotification", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Message")
                        .HasColumnType("text");

                    b.Property<Guid>("Session_SessionId")
                        .HasColumnType("uuid");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ConsoleNotifications");

                    b.HasIndex(new[] { "Session_SessionId" }, "IX_Session_SessionId");

                    b.ToTable("ConsoleNotifications");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Contact", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Mail")
                        .HasColumnType("text");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Contacts");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID2");

                    b.ToTable("Contacts");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ContiguousGroup", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ContiguousGroups");

                    b.ToTable("ContiguousGroups");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationSettings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.HasKey("Id")
                        .HasName("PK_dbo.DLPObservationSettings");

                    b.ToTable("DLPObservationSettings");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationTarget", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("FileSystemTarget_Id")
                        .HasColumnType("integer");

                    b.Property<int?>("HttpTarget_Id")
                        .HasColumnType("integer");

                    b.Property<bool?>("IsBackup")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsDumpRecv")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsDumpSend")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsVideo")
                        .HasColumnType("boolean");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("RegistryTarget_Id")
                        .HasColumnType("integer");

                    b.Property<int?>("RuleRights")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.DLPObservationTargets");

                    b.HasIndex(new[] { "FileSystemTarget_Id" }, "IX_FileSystemTarget_Id");

                    b.HasIndex(new[] { "HttpTarget_Id" }, "IX_HttpTarget_Id");

                    b.HasIndex(new[] { "RegistryTarget_Id" }, "IX_RegistryTarget_Id");

                    b.ToTable("DLPObservationTargets");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTask", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<DateTime>("CreationDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int>("OrganizationUnit_ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<DateTime>("StartDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ClientTasks");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID3");

                    b.ToTable("ClientTasks");

                    b.HasDiscriminator<string>("Discriminator").HasValue("ClientTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", b =>
                {
                    b.Property<int>("ClientInfoID")
                        .HasColumnType("integer")
                        .HasColumnName("ClientInfoID");

                    b.Property<int>("TaskID")
                        .HasColumnType("integer")
                        .HasColumnName("TaskID");

                    b.Property<DateTime?>("EndTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("LinkedTask_ClientInfoID")
                        .HasColumnType("integer");

                    b.Property<int?>("LinkedTask_TaskID")
                        .HasColumnType("integer");

                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.HasKey("ClientInfoID", "TaskID")
                        .HasName("PK_dbo.ClientinfoClientTasks");

                    b.HasIndex(new[] { "ClientInfoID" }, "IX_ClientInfoID");

                    b.HasIndex(new[] { "LinkedTask_ClientInfoID", "LinkedTask_TaskID" }, "IX_LinkedTask_ClientInfoID_LinkedTask_TaskID");

                    b.HasIndex(new[] { "TaskID" }, "IX_TaskID");

                    b.ToTable("ClientinfoClientTasks");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.CommandTaskResponse", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<bool>("BreakIfFail")
                        .HasColumnType("boolean");

                    b.Property<int?>("ClientinfoClientTask_ClientInfoID")
                        .HasColumnType("integer");

                    b.Property<int?>("ClientinfoClientTask_TaskID")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("CmdEndTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("CmdStartTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("ErrorCode")
                        .HasColumnType("integer");

                    b.Property<string>("ErrorMsg")
                        .HasColumnType("text");

                    b.Property<int>("ExitCode")
                        .HasColumnType("integer");

                    b.Property<int>("FileAttributes")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("FileCreationTimeUtc")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("FileLastAccessTimeUtc")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("FileLastWriteTimeUtc")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("FileName")
                        .HasColumnType("text");

                    b.Property<long>("FileSize")
                        .HasColumnType("bigint");

                    b.Property<int>("Order")
                        .HasColumnType("integer");

                    b.Property<string>("Response")
                        .HasColumnType("text");

                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.Property<int>("TaskType")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.CommandTaskResponses");

                    b.HasIndex(new[] { "ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID" }, "IX_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");

                    b.ToTable("CommandTaskResponses");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.UpdatesInfo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("ComponentName")
                        .HasColumnType("integer");

                    b.Property<string>("CurrentVersion")
                        .HasColumnType("text");

                    b.Property<DateTime?>("LastUpdate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LastUpdateCheck")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Message")
                        .HasColumnType("text");

                    b.Property<string>("NewVersion")
                        .HasColumnType("text");

                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.Property<int?>("UpdatesSize")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.UpdatesInfoes");

                    b.ToTable("UpdatesInfoes");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Event", b =>
                {
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("AccessMask")
                        .HasColumnType("integer");

                    b.Property<string>("ActionStatusStringID")
                        .HasColumnType("text");

                    b.Property<string>("ActionStringID")
                        .HasColumnType("text");

                    b.Property<string>("AppControl")
                        .HasColumnType("text");

                    b.Property<string>("AttachPath")
                        .HasColumnType("text");

                    b.Property<string>("BackupFileName")
                        .HasColumnType("text");

                    b.Property<string>("BinaryPath")
                        .HasColumnType("text");

                    b.Property<int?>("CatalogCertificatesCount")
                        .HasColumnType("integer");

                    b.Property<int?>("CheckedObjectsCount")
                        .HasColumnType("integer");

                    b.Property<int>("ClientID")
                        .HasColumnType("integer");

                    b.Property<string>("CommandLine")
                        .HasColumnType("text");

                    b.Property<string>("DecisionStringID")
                        .HasColumnType("text");

                    b.Property<string>("DeviceClass")
                        .HasColumnType("text");

                    b.Property<string>("DeviceDesc")
                        .HasColumnType("text");

                    b.Property<string>("DeviceId")
                        .HasColumnType("text");

                    b.Property<string>("Disc")
                        .IsRequired()
                        .HasMaxLength(128)
                        .HasColumnType("character varying(128)")
                        .HasColumnName("__Disc__");

                    b.Property<string>("DisplayName")
                        .HasColumnType("text");

                    b.Property<int?>("DriveType")
                        .HasColumnType("integer");

                    b.Property<int?>("EmbeddedCertificatesCount")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("EndTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("Error")
                        .HasColumnType("integer");

                    b.Property<string>("ErrorText")
                        .HasColumnType("text");

                    b.Property<long>("EventId")
                        .HasColumnType("bigint");

                    b.Property<string>("FSControl")
                        .HasColumnType("text");

                    b.Property<string>("FileIndex")
                        .HasColumnType("text");

                    b.Property<string>("FilePath")
                        .HasColumnType("text");

                    b.Property<long?>("Flags")
                        .HasColumnType("bigint");

                    b.Property<string>("Header")
                        .HasColumnType("text");

                    b.Property<int>("Importance")
                        .HasColumnType("integer");

                    b.Property<string>("Ip")
                        .HasColumnType("text");

                    b.Property<string>("KeyLoggerData")
                        .HasColumnType("text");

                    b.Property<DateTime?>("KeyLoggerTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Message")
                        .HasColumnType("text");

                    b.Property<string>("NetworkControl")
                        .HasColumnType("text");

                    b.Property<int?>("NumberOfThreatsFound")
                        .HasColumnType("integer");

                    b.Property<int?>("NumberOfThreatsNeutralized")
                        .HasColumnType("integer");

                    b.Property<DateTime>("OccurrenceTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("ParentPid")
                        .HasColumnType("integer");

                    b.Property<string>("ParentProcess")
                        .HasColumnType("text");

                    b.Property<int?>("Pid")
                        .HasColumnType("integer");

                    b.Property<string>("PrintDesc")
                        .HasColumnType("text");

                    b.Property<string>("PrinterName")
                        .HasColumnType("text");

                    b.Property<string>("ProcessDesc")
                        .HasColumnType("text");

                    b.Property<string>("ProcessPath")
                        .HasColumnType("text");

                    b.Property<string>("RegistryControl")
                        .HasColumnType("text");

                    b.Property<string>("RegistryPath")
                        .HasColumnType("text");

                    b.Property<Guid?>("ScreenGuid")
                        .HasColumnType("uuid");

                    b.Property<int?>("ServiceEvent")
                        .HasColumnType("integer");

                    b.Property<string>("ServiceName")
                        .HasColumnType("text");

                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("StatusStringID")
                        .HasColumnType("text");

                    b.Property<int?>("TaskID")
                        .HasColumnType("integer");

                    b.Property<int?>("TimeZoneFlag")
                        .HasColumnType("integer");

                    b.Property<string>("Url")
                        .HasColumnType("text");

                    b.Property<string>("User")
                        .HasColumnType("text");

                    b.Property<string>("UserLogoffName")
                        .HasColumnType("text");

                    b.Property<string>("UserLogonName")
                        .HasColumnType("text");

                    b.Property<string>("ZoneStringID")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Events");

                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID")
                        .HasDatabaseName("IX_ClientID1");

                    b.HasIndex(new[] { "OccurrenceTime" }, "IX_OccurenceTime");

                    b.HasIndex(new[] { "TaskID" }, "IX_TaskID")
                        .HasDatabaseName("IX_TaskID1");

                    b.ToTable("Events");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventLog", b =>
                {
                    b.Property<long?>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Channel")
                        .HasColumnType("text");

                    b.Property<int>("ChannelID")
                        .HasColumnType("integer");

                    b.Property<int>("ClientID")
                        .HasColumnType("integer");

                    b.Property<int>("EventID")
                        .HasColumnType("integer");

                    b.Property<long>("EventRecordID")
                        .HasColumnType("bigint");

                    b.Property<int>("ExecutionProcessID")
                        .HasColumnType("integer");

                    b.Property<string>("Level")
                        .HasColumnType("text");

                    b.Property<int>("LevelID")
                        .HasColumnType("integer");

                    b.Property<string>("Message")
                        .HasColumnType("text");

                    b.Property<DateTime>("OccurrenceTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Opcode")
                        .HasColumnType("text");

                    b.Property<int>("OpcodeID")
                        .HasColumnType("integer");

                    b.Property<string>("ProviderGuid")
                        .HasColumnType("text");

                    b.Property<string>("ProviderName")
                        .HasColumnType("text");

                    b.Property<string>("Task")
                        .HasColumnType("text");

                    b.Property<int>("TaskID")
                        .HasColumnType("integer");

                    b.Property<int>("TimeZoneBias")
                        .HasColumnType("integer");

                    b.Property<string>("UserID")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.EventLogs");

                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID")
                        .HasDatabaseName("IX_ClientID2");

                    b.HasIndex(new[] { "OccurrenceTime" }, "IX_OccurrenceTime");

                    b.ToTable("EventLogs");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("EventRule_ID")
                        .HasColumnType("integer");

                    b.Property<long?>("Event_ID")
                        .HasColumnType("bigint");

                    b.HasKey("ID")
                        .HasName("PK_dbo.EventRuleCaches");

                    b.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID");

                    b.ToTable("EventRuleCaches");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ExtendedInfoStatus", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("ClientInfo_ID")
                        .HasColumnType("integer");

                    b.Property<int>("State")
                        .HasColumnType("integer");

                    b.Property<int>("Type")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ExtendedInfoStatus");

                    b.HasIndex(new[] { "ClientInfo_ID" }, "IX_ClientInfo_ID");

                    b.ToTable("ExtendedInfoStatus");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Data")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Groups");

                    b.ToTable("Groups");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedFile", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Action")
                        .HasColumnType("text");

                    b.Property<int>("InfectedPathID")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<string>("Result")
                        .HasColumnType("text");

                    b.Property<string>("Virus")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.InfectedFiles");

                    b.HasIndex(new[] { "InfectedPathID" }, "IX_InfectedPathID");

                    b.ToTable("InfectedFiles");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedPath", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("Event_ID")
                        .HasColumnType("bigint");

                    b.Property<string>("Path")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.InfectedPaths");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID1");

                    b.ToTable("InfectedPaths");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Key", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Keys");

                    b.ToTable("Keys");

                    b.HasDiscriminator<string>("Discriminator").HasValue("Key");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LocalUsersCatalog", b =>
                {
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("ClientId")
                        .HasColumnType("integer");

                    b.Property<string>("ComputerSID")
                        .HasMaxLength(96)
                        .HasColumnType("character varying(96)");

                    b.Property<string>("SamAccountName")
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    b.Property<string>("UserDisplayName")
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    b.Property<string>("UserSID")
                        .HasMaxLength(96)
                        .HasColumnType("character varying(96)");

                    b.HasKey("ID")
                        .HasName("PK_dbo.LocalUsersCatalogs");

                    b.HasIndex(new[] { "ClientId" }, "IX_ClientId");

                    b.ToTable("LocalUsersCatalogs");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Macros", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Macros");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id3");

                    b.ToTable("Macros");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModuleIdentity", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Access_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Account")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((0))");

                    b.Property<string>("Comment")
                        .HasColumnType("text");

                    b.Property<int>("Critical")
                        .HasColumnType("integer");

                    b.Property<int>("MustPresentLogin")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<int>("MustPresentSys")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("Paths_Id")
                        .HasColumnType("integer");

                    b.Property<int>("SaveHistory")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<int>("SetWatchingPid")
                        .HasColumnType("integer");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<int>("System")
                        .HasColumnType("integer");

                    b.Property<int>("Threshold")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<int>("Uid")
                        .HasColumnType("integer");

                    b.Property<int>("VerInfo_Id")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.ModuleIdentities");

                    b.HasIndex(new[] { "Access_Id" }, "IX_Access_Id");

                    b.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id4");

                    b.HasIndex(new[] { "VerInfo_Id" }, "IX_VerInfo_Id")
                        .HasDatabaseName("IX_VerInfo_Id1");

                    b.ToTable("ModuleIdentities");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ModulePath", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("Paths_Id")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Path");

                    b.HasIndex(new[] { "Paths_Id" }, "IX_Paths_Id")
                        .HasDatabaseName("IX_Paths_Id1");

                    b.ToTable("Path");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkAddress", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Address")
                        .HasColumnType("text");

                    b.Property<string>("AddressEnd")
                        .HasColumnType("text");

                    b.Property<string>("Discriminator")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int?>("Key_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Log")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<int>("Port")
                        .HasColumnType("integer");

                    b.Property<int>("PortEnd")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.NetworkAddresses");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id")
                        .HasDatabaseName("IX_Key_Id1");

                    b.ToTable("NetworkAddresses");

                    b.HasDiscriminator<string>("Discriminator").HasValue("NetworkAddress");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NewStorage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<DateTime>("Created")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Data")
                        .HasColumnType("text");

                    b.Property<string>("Description")
                        .HasColumnType("text");

                    b.Property<bool>("IsCustom")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsUsed")
                        .HasColumnType("boolean");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.NewStorages");

                    b.ToTable("NewStorages");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Notification", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<bool>("IsActive")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("LastSendTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("OrganizationUnit_ID")
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<TimeSpan>("SendPeriod")
                        .HasColumnType("interval");

                    b.Property<bool>("ShowInConsole")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<string>("Theme")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Notifications");

                    b.HasIndex(new[] { "OrganizationUnit_ID" }, "IX_OrganizationUnit_ID")
                        .HasDatabaseName("IX_OrganizationUnit_ID4");

                    b.ToTable("Notifications");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NotificationRule", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Notification_ID")
                        .HasColumnType("integer");

                    b.Property<long?>("SecurityEventsMask")
                        .HasColumnType("bigint");

                    b.Property<string>("__Disc__")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.NotificationRules");

                    b.HasIndex(new[] { "Notification_ID" })
                        .IsUnique();

                    b.HasIndex(new[] { "Notification_ID" }, "IX_Notification_ID");

                    b.ToTable("NotificationRules");

                    b.HasDiscriminator<string>("__Disc__").HasValue("NotificationRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrganizationUnit", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("ContiguousGroup_ID")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("NewStorage_Id")
                        .HasColumnType("integer");

                    b.Property<int?>("ParentOrganizationUnit_ID")
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((1))");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.OrganizationUnits");

                    b.HasIndex(new[] { "ContiguousGroup_ID" }, "IX_ContiguousGroup_ID");

                    b.HasIndex(new[] { "NewStorage_Id" }, "IX_NewStorage_Id");

                    b.HasIndex(new[] { "ParentOrganizationUnit_ID" }, "IX_ParentOrganizationUnit_ID");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id5");

                    b.ToTable("OrganizationUnits");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Paths", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Percent")
                        .HasColumnType("integer");

                    b.Property<int>("Required")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Paths");

                    b.ToTable("Paths");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Permission", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Role_ID")
                        .HasColumnType("integer");

                    b.Property<int>("Value")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Permissions");

                    b.HasIndex(new[] { "Role_ID" }, "IX_Role_ID")
                        .HasDatabaseName("IX_Role_ID1");

                    b.ToTable("Permissions");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Privilege", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Allow")
                        .HasColumnType("integer");

                    b.Property<int?>("Key_Id")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Privileges");

                    b.HasIndex(new[] { "Key_Id" }, "IX_Key_Id")
                        .HasDatabaseName("IX_Key_Id2");

                    b.ToTable("Privileges");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Role", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<bool>("InternalRole")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Roles");

                    b.ToTable("Roles");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SMTPServer", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Email")
                        .HasColumnType("text");

                    b.Property<short?>("Port")
                        .HasColumnType("smallint");

                    b.Property<string>("Server")
                        .HasColumnType("text");

                    b.Property<bool>("UseSSL")
                        .HasColumnType("boolean");

                    b.Property<string>("UserLogin")
                        .HasColumnType("text");

                    b.Property<string>("UserPassword")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SMTPServers");

                    b.ToTable("SMTPServers");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImage", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Comment")
                        .HasColumnType("text");

                    b.Property<byte[]>("ImageData")
                        .HasColumnType("bytea");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("OrganizationUnitId")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SavedImages");

                    b.HasIndex(new[] { "OrganizationUnitId" }, "IX_OrganizationUnitId");

                    b.ToTable("SavedImages");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SavedImagesTask", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<byte[]>("ComparisonResult")
                        .HasColumnType("bytea");

                    b.Property<DateTime?>("FinishTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("ImageID")
                        .HasColumnType("integer");

                    b.Property<bool?>("Pinned")
                        .HasColumnType("boolean");

                    b.Property<int?>("ProgressState")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("StartTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("TargetClientID")
                        .HasColumnType("integer");

                    b.Property<int?>("TaskType")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SavedImagesTasks");

                    b.HasIndex(new[] { "ImageID" }, "IX_ImageID");

                    b.HasIndex(new[] { "TargetClientID" }, "IX_TargetClientID");

                    b.ToTable("SavedImagesTasks");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ScUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.ScUsers");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id2");

                    b.ToTable("ScUsers");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEvent", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("AccountData")
                        .HasColumnType("text");

                    b.Property<string>("AccountName")
                        .HasColumnType("text");

                    b.Property<int>("Action")
                        .HasColumnType("integer");

                    b.Property<Guid?>("ClientGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("ClientName")
                        .HasColumnType("text");

                    b.Property<string>("ContactName")
                        .HasColumnType("text");

                    b.Property<string>("EventAccountName")
                        .HasColumnType("text");

                    b.Property<string>("NotificationName")
                        .HasColumnType("text");

                    b.Property<DateTime>("OccurenceTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("OrgUnitName")
                        .HasColumnType("text");

                    b.Property<int?>("OrganizationUnitId")
                        .HasColumnType("integer");

                    b.Property<string>("RequestErrorMessage")
                        .HasColumnType("text");

                    b.Property<string>("RequestIP")
                        .HasColumnType("text");

                    b.Property<int?>("RequestPort")
                        .HasColumnType("integer");

                    b.Property<string>("RequestUri")
                        .HasColumnType("text");

                    b.Property<string>("RoleName")
                        .HasColumnType("text");

                    b.Property<string>("RolePermissions")
                        .HasColumnType("text");

                    b.Property<string>("SessionIDHash")
                        .HasColumnType("text");

                    b.Property<DateTime?>("SettingsCreationTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("SettingsName")
                        .HasColumnType("text");

                    b.Property<int?>("TaskID")
                        .HasColumnType("integer");

                    b.Property<string>("Tasktype")
                        .HasColumnType("text");

                    b.Property<int?>("TimeZoneFlag")
                        .HasColumnType("integer");

                    b.Property<int?>("UnauthCause")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SecurityEvents");

                    b.HasIndex(new[] { "OrganizationUnitId" }, "IX_OrganizationUnitId")
                        .HasDatabaseName("IX_OrganizationUnitId1");

                    b.ToTable("SecurityEvents");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRuleCache", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("EventRule_ID")
                        .HasColumnType("integer");

                    b.Property<int?>("Event_ID")
                        .HasColumnType("integer");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SecurityEventRuleCaches");

                    b.HasIndex(new[] { "EventRule_ID" }, "IX_EventRule_ID")
                        .HasDatabaseName("IX_EventRule_ID1");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID2");

                    b.ToTable("SecurityEventRuleCaches");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ServerSetting", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Key")
                        .HasColumnType("text");

                    b.Property<string>("Value")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.ServerSettings");

                    b.ToTable("ServerSettings");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Session", b =>
                {
                    b.Property<Guid>("SessionId")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("LastRequestTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("SessionAccount_ID")
                        .HasColumnType("integer");

                    b.Property<string>("SessionIp")
                        .HasColumnType("text");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("SessionId")
                        .HasName("PK_dbo.Sessions");

                    b.HasIndex(new[] { "SessionAccount_ID" }, "IX_SessionAccount_ID");

                    b.ToTable("Sessions");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Setting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("ClientType")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValue(0);

                    b.Property<bool>("IsDlp")
                        .HasColumnType("boolean");

                    b.Property<string>("Key")
                        .HasColumnType("text");

                    b.Property<int>("Overwrite")
                        .HasColumnType("integer");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Type")
                        .HasColumnType("integer");

                    b.Property<string>("Value")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Settings");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id6");

                    b.ToTable("Settings");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SettingsEventExInfo", b =>
                {
                    b.Property<int>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("Event_ID")
                        .HasColumnType("bigint");

                    b.Property<string>("SettingName")
                        .HasColumnType("text");

                    b.Property<string>("SettingValue")
                        .HasColumnType("text");

                    b.HasKey("ID")
                        .HasName("PK_dbo.SettingsEventExInfoes");

                    b.HasIndex(new[] { "Event_ID" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID3");

                    b.ToTable("SettingsEventExInfoes");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Storage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<DateTime>("Created")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Description")
                        .HasColumnType("text");

                    b.Property<bool>("IsCustom")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(false);

                    b.Property<bool>("IsUsed")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(true);

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int?>("ObservationSettings_Id")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Storages");

                    b.HasIndex(new[] { "ObservationSettings_Id" }, "IX_ObservationSettings_Id");

                    b.ToTable("Storages");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.TimeInterval", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("integer");

                    b.Property<string>("From")
                        .HasColumnType("text");

                    b.Property<string>("To")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.TimeIntervals");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id3");

                    b.ToTable("TimeIntervals");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.TimedWorker", b =>
                {
                    b.Property<string>("Name")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime>("LastRun")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("Name")
                        .HasName("PK_dbo.TimedWorkers");

                    b.ToTable("TimedWorkers");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Upload", b =>
                {
                    b.Property<long>("ID")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("BackupFileName")
                        .HasColumnType("text");

                    b.Property<bool?>("IsRelated")
                        .HasColumnType("boolean");

                    b.Property<string>("Metadata")
                        .HasColumnType("text");

                    b.Property<Guid?>("ScreenGUID")
                        .HasColumnType("uuid");

                    b.Property<int>("Type")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasDefaultValueSql("((0))");

                    b.Property<byte[]>("UploadData")
                        .HasColumnType("bytea");

                    b.Property<Guid?>("UserGUID")
                        .HasColumnType("uuid");

                    b.HasKey("ID")
                        .HasName("PK_dbo.Uploads");

                    b.HasIndex(new[] { "IsRelated", "UserGUID" }, "GetShadowCopyIndex");

                    b.HasIndex(new[] { "UserGUID", "ScreenGUID" }, "GetVideoIndex");

                    b.ToTable("Uploads");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Usb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Active")
                        .HasColumnType("integer");

                    b.Property<int>("Approved")
                        .HasColumnType("integer");

                    b.Property<int>("Create")
                        .HasColumnType("integer");

                    b.Property<int>("Delete")
                        .HasColumnType("integer");

                    b.Property<string>("DeviceId")
                        .HasColumnType("text");

                    b.Property<string>("DeviceInstanceId")
                        .HasColumnType("text");

                    b.Property<string>("DriveLetter")
                        .HasColumnType("text");

                    b.Property<int>("Open")
                        .HasColumnType("integer");

                    b.Property<string>("Revision")
                        .HasColumnType("text");

                    b.Property<int?>("Storage_Id")
                        .HasColumnType("integer");

                    b.Property<int>("Uid")
                        .HasColumnType("integer");

                    b.Property<string>("VendorId")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Usbs");

                    b.HasIndex(new[] { "Storage_Id" }, "IX_Storage_Id")
                        .HasDatabaseName("IX_Storage_Id7");

                    b.ToTable("Usbs");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.User", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Ace_Id")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<string>("Sid")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Users");

                    b.HasIndex(new[] { "Ace_Id" }, "IX_Ace_Id")
                        .HasDatabaseName("IX_Ace_Id4");

                    b.ToTable("Users");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Value", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("Macros_Id")
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.HasKey("Id")
                        .HasName("PK_dbo.Values");

                    b.HasIndex(new[] { "Macros_Id" }, "IX_Macros_Id");

                    b.ToTable("Values");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.VerInfo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("Matchall")
                        .HasColumnType("integer");

                    b.Property<int>("Percent")
                        .HasColumnType("integer");

                    b.Property<int>("Required")
                        .HasColumnType("integer");

                    b.HasKey("Id")
                        .HasName("PK_dbo.VerInfoes");

                    b.ToTable("VerInfoes");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsAccount", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int?>("AccountId")
                        .HasColumnType("integer");

                    b.Property<string>("ComputerOrDomainName")
                        .HasMaxLength(255)
                        .HasColumnType("character varying(255)");

                    b.Property<bool>("IsDomainUser")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsWindowsPasswordInstalled")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsWindowsPasswordSaved")
                        .HasColumnType("boolean");

                    b.Property<string>("WindowsUserDN")
                        .HasColumnType("text");

                    b.Property<string>("WindowsUserLogin")
                        .HasMaxLength(64)
                        .HasColumnType("character varying(64)");

                    b.Property<string>("WindowsUserPassword")
                        .HasMaxLength(512)
                        .HasColumnType("character varying(512)");

                    b.Property<string>("WindowsUserSID")
                        .HasMaxLength(96)
                        .HasColumnType("character varying(96)");

                    b.HasKey("Id")
                        .HasName("PK_dbo.WindowsAccounts");

                    b.HasIndex(new[] { "AccountId" }, "IX_AccountId");

                    b.ToTable("WindowsAccounts");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.WindowsSession", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("AccountId")
                        .HasColumnType("integer");

                    b.Property<int>("ClientId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("LastActivityTime")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("Id")
                        .HasName("PK_dbo.WindowsSessions");

                    b.HasIndex(new[] { "AccountId" }, "IX_AccountId")
                        .HasDatabaseName("IX_AccountId1");

                    b.HasIndex(new[] { "ClientId" }, "IX_ClientId")
                        .HasDatabaseName("IX_ClientId1");

                    b.ToTable("WindowsSessions");
                });

            modelBuilder.Entity("UploadEvent", b =>
                {
                    b.Property<long>("UploadId")
                        .HasColumnType("bigint")
                        .HasColumnName("Upload_ID");

                    b.Property<long>("EventId")
                        .HasColumnType("bigint")
                        .HasColumnName("Event_ID");

                    b.HasKey("UploadId", "EventId")
                        .HasName("PK_dbo.UploadEvents");

                    b.HasIndex(new[] { "EventId" }, "IX_Event_ID")
                        .HasDatabaseName("IX_Event_ID4");

                    b.HasIndex(new[] { "UploadId" }, "IX_Upload_ID");

                    b.ToTable("UploadEvents");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.CommandTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<string>("Command")
                        .HasColumnType("text");

                    b.HasDiscriminator()
                        .HasValue("CommandTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.EmergencyModeTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<int>("ClientState")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("EmergencyModeTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileInfoTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<string>("Hashes")
                        .HasColumnType("text");

                    b.HasDiscriminator()
                        .HasValue("ProfileInfoTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.ProfileTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<bool?>("OnlyClean")
                        .HasColumnType("boolean");

                    b.HasDiscriminator()
                        .HasValue("ProfileTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.ClientTasks.UpdateClientTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<bool?>("RebootClients")
                        .HasColumnType("boolean");

                    b.Property<bool?>("UpdateAVBD")
                        .HasColumnType("boolean");

                    b.Property<bool?>("UpdateModules")
                        .HasColumnType("boolean");

                    b.HasDiscriminator()
                        .HasValue("UpdateClientTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ScanClientTask", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Domain.ClientTask");

                    b.Property<bool?>("ScanAllHardDrives")
                        .HasColumnType("boolean");

                    b.Property<bool?>("ScanAllNetworkDirves")
                        .HasColumnType("boolean");

                    b.Property<bool?>("ScanAllRemovableDevices")
                        .HasColumnType("boolean");

                    b.Property<bool?>("ScanBootSectors")
                        .HasColumnType("boolean");

                    b.Property<bool?>("ScanMemory")
                        .HasColumnType("boolean");

                    b.HasDiscriminator()
                        .HasValue("ScanClientTask");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AccessFlagKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("DisableClipboard")
                        .HasColumnType("integer");

                    b.Property<int>("DisableGlobalHooks")
                        .HasColumnType("integer");

                    b.Property<int>("DisableThreads")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("AccessFlagKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AccessRightsKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("GroupId")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("AccessRightsKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DeviceKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<string>("CompatibleID")
                        .HasColumnType("text");

                    b.Property<Guid>("DeviceClassGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("DeviceID")
                        .HasColumnType("text");

                    b.Property<string>("Name")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("text");

                    b.Property<int>("Permission")
                        .HasColumnType("integer");

                    b.Property<int>("VolumeType")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("DeviceKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.FileKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Create")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<int>("Delete")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("text");

                    b.Property<int>("Open")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<int>("VolumeType")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("FileKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LoadImageKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("VolumeType")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("LoadImageKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Flow")
                        .HasColumnType("integer");

                    b.Property<int>("Protocol")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("NetworkKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.RegistryKey", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.Key");

                    b.Property<int>("Create")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<int>("Delete")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<string>("Name")
                        .HasColumnType("text");

                    b.Property<int>("Open")
                        .ValueGeneratedOnUpdateSometimes()
                        .HasColumnType("integer");

                    b.Property<int>("VolumeType")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("RegistryKey");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkSource", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NetworkAddress");

                    b.HasDiscriminator()
                        .HasValue("NetworkSource");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NetworkTarget", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NetworkAddress");

                    b.HasDiscriminator()
                        .HasValue("NetworkTarget");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientConnectionControlRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.Property<int>("ClientID")
                        .HasColumnType("integer");

                    b.Property<int>("Period")
                        .HasColumnType("integer");

                    b.HasIndex(new[] { "ClientID" }, "IX_ClientID");

                    b.HasDiscriminator()
                        .HasValue("ClientConnectionControlRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.Property<int?>("DaysBeforeExpiration")
                        .HasColumnType("integer");

                    b.HasDiscriminator()
                        .HasValue("ClientLicenseRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator()
                        .HasValue("EventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.MinDiskSpaceRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator()
                        .HasValue("MinDiskSpaceRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrgUnitConnectionControlRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.Property<int>("OrgUnitID")
                        .HasColumnType("integer");

                    b.Property<int>("Period")
                        .HasColumnType("integer")
                        .HasColumnName("Period1");

                    b.HasIndex(new[] { "OrgUnitID" }, "IX_OrgUnitID");

                    b.HasDiscriminator()
                        .HasValue("OrgUnitConnectionControlRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.SecurityEventRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.NotificationRule");

                    b.HasDiscriminator()
                        .HasValue("SecurityEventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ActivityControlOffRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator()
                        .HasValue("ActivityControlOffRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.PolicyViolationRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator()
                        .HasValue("PolicyViolationRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ProcessLaunchDenyRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator()
                        .HasValue("ProcessLaunchDenyRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ProcessLaunchNameRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.Property<string>("ProcessName")
                        .HasColumnType("text");

                    b.HasDiscriminator()
                        .HasValue("ProcessLaunchNameRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.VirusScanThreatsFoundRule", b =>
                {
                    b.HasBaseType("ElvaLor.Enterprise.Entities.EventRule");

                    b.HasDiscriminator()
                        .HasValue("VirusScanThreatsFoundRule");
                });

            modelBuilder.Entity("AclAce", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", null)
                        .WithMany()
                        .HasForeignKey("AceId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.AclAces_dbo.Aces_Ace_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Acl", null)
                        .WithMany()
                        .HasForeignKey("AclId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.AclAces_dbo.Acls_Acl_Id");
                });

            modelBuilder.Entity("ClientAccount", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", null)
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.ClientAccounts_dbo.Accounts_Account_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", null)
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.ClientAccounts_dbo.Clients_Client_ID");
                });

            modelBuilder.Entity("NotificationContact", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Contact", null)
                        .WithMany()
                        .HasForeignKey("ContactsId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.NotificationContact_dbo.Contacts_Contacts_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Notification", null)
                        .WithMany()
                        .HasForeignKey("NotificationsId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.NotificationContact_dbo.Notifications_Notifications_ID");
                });

            modelBuilder.Entity("RoleAccount", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", null)
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.RoleAccounts_dbo.Accounts_Account_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Role", null)
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_dbo.RoleAccounts_dbo.Roles_Role_ID");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Account", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Accounts_dbo.OrganizationUnits_OrganizationUnit_ID");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Ace", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Key", "Key")
                        .WithMany()
                        .HasForeignKey("Key_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.Aces_dbo.Keys_Key_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("Aces")
                        .HasForeignKey("Storage_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.Aces_dbo.Storages_Storage_Id");

                    b.Navigation("Key");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.AceOrder", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Ace", "Ace")
                        .WithMany("AceOrders")
                        .HasForeignKey("Ace_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.AceOrders_dbo.Aces_Ace_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Acl", "Acl")
                        .WithMany("AcesOrder")
                        .HasForeignKey("Acl_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.AceOrders_dbo.Acls_Acl_Id");

                    b.Navigation("Ace");

                    b.Navigation("Acl");
                });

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
                    b.HasOne("ElvaLor.Enterprise.Entities.NewStorage", "CustomNewStorage")
                        .WithMany()
                        .HasForeignKey("CustomNewStorage_Id")
                        .HasConstraintName("FK_dbo.Clients_dbo.NewStorages_CustomNewStorage_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", "CustomStorage")
                        .WithMany()
                        .HasForeignKey("CustomStorage_Id")
                        .HasConstraintName("FK_dbo.Clients_dbo.Storages_CustomStorage_Id");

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
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithOne("ClientInfo")
                        .HasForeignKey("ElvaLor.Enterprise.Entities.ClientInfo", "Client_ID")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.ClientInfoes_dbo.Clients_Client_ID");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientLicenseRuleCache", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.ClientLicenseRule", "ClientLicenseRule")
                        .WithMany("ClientLicenseRuleCaches")
                        .HasForeignKey("ClientLicenseRule_ID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.NotificationRules_ClientLicenseRule_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany("ClientLicenseRuleCache")
                        .HasForeignKey("Client_ID")
                        .HasConstraintName("FK_dbo.ClientLicenseRuleCaches_dbo.Clients_Client_ID");

                    b.Navigation("Client");

                    b.Navigation("ClientLicenseRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ConsoleNotification", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Session", "Session")
                        .WithMany("ConsoleNotifications")
                        .HasForeignKey("Session_SessionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ConsoleNotifications_dbo.Sessions_Session_SessionId");

                    b.Navigation("Session");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Contact", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Contacts_dbo.OrganizationUnits_OrganizationUnit_ID");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.DLPObservationTarget", b =>
                {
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
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrganizationUnit")
                        .WithMany()
                        .HasForeignKey("OrganizationUnit_ID")
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ClientTasks_dbo.OrganizationUnits_OrganizationUnit_ID");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.ClientInfo", "ClientInfo")
                        .WithMany("ClientTasks")
                        .HasForeignKey("ClientInfoID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.ClientTask", "Task")
                        .WithMany("ClientTasks")
                        .HasForeignKey("TaskID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", "LinkedTask")
                        .WithMany()
                        .HasForeignKey("LinkedTask_ClientInfoID", "LinkedTask_TaskID")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID");

                    b.Navigation("ClientInfo");

                    b.Navigation("LinkedTask");

                    b.Navigation("Task");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Domain.Tasks.CommandTaskResponse", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.Tasks.ClientinfoClientTask", null)
                        .WithMany("CommandResponses")
                        .HasForeignKey("ClientinfoClientTask_ClientInfoID", "ClientinfoClientTask_TaskID")
                        .HasConstraintName("FK_dbo.CommandTaskResponses_dbo.ClientinfoClientTasks_ClientinfoClientTask_ClientInfoID_ClientinfoClientTask_TaskID");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Event", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany("Events")
                        .HasForeignKey("ClientID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Events_dbo.Clients_ClientID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Domain.ClientTask", "Task")
                        .WithMany()
                        .HasForeignKey("TaskID")
                        .HasConstraintName("FK_dbo.Events_dbo.ClientTasks_TaskID");

                    b.Navigation("Client");

                    b.Navigation("Task");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventLog", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.EventLogs_dbo.Clients_ClientID");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.EventRuleCache", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.EventRule", "EventRule")
                        .WithMany("EventRuleCaches")
                        .HasForeignKey("EventRule_ID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.EventRuleCaches_dbo.NotificationRules_EventRule_ID");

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
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ExtendedInfoStatus_dbo.ClientInfoes_ClientInfo_ID");

                    b.Navigation("ClientInfo");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedFile", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.InfectedPath", "InfectedPath")
                        .WithMany("InfectedFiles")
                        .HasForeignKey("InfectedPathID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.InfectedFiles_dbo.InfectedPaths_InfectedPathID");

                    b.Navigation("InfectedPath");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.InfectedPath", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Event", "Event")
                        .WithMany("Infecteds")
                        .HasForeignKey("Event_ID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.InfectedPaths_dbo.Events_Event_ID");

                    b.Navigation("Event");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.LocalUsersCatalog", b =>
                {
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
                    b.HasOne("ElvaLor.Enterprise.Entities.Access", "Access")
                        .WithMany()
                        .HasForeignKey("Access_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Accesses_Access_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Paths", "Paths")
                        .WithMany()
                        .HasForeignKey("Paths_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Paths_Paths_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.Storage", null)
                        .WithMany("ModuleIdentities")
                        .HasForeignKey("Storage_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.Storages_Storage_Id");

                    b.HasOne("ElvaLor.Enterprise.Entities.VerInfo", "VerInfo")
                        .WithMany()
                        .HasForeignKey("VerInfo_Id")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.ModuleIdentities_dbo.VerInfoes_VerInfo_Id");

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
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Notifications_dbo.OrganizationUnits_OrganizationUnit_ID");

                    b.Navigation("OrganizationUnit");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.NotificationRule", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Notification", "Notification")
                        .WithOne("NotificationRule")
                        .HasForeignKey("ElvaLor.Enterprise.Entities.NotificationRule", "Notification_ID")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.Notifications_Notification_ID");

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
                    b.HasOne("ElvaLor.Enterprise.Entities.Role", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("Role_ID")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Permissions_dbo.Roles_Role_ID");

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
                    b.HasOne("ElvaLor.Enterprise.Entities.SecurityEventRule", "EventRule")
                        .WithMany("SecurityEventRuleCaches")
                        .HasForeignKey("EventRule_ID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.NotificationRules_EventRule_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.SecurityEvent", "Event")
                        .WithMany()
                        .HasForeignKey("Event_ID")
                        .HasConstraintName("FK_dbo.SecurityEventRuleCaches_dbo.SecurityEvents_Event_ID");

                    b.Navigation("Event");

                    b.Navigation("EventRule");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Session", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", "SessionAccount")
                        .WithMany("Sessions")
                        .HasForeignKey("SessionAccount_ID")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.Sessions_dbo.Accounts_SessionAccount_ID");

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
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.SettingsEventExInfoes_dbo.Events_Event_ID");

                    b.Navigation("Event");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.Storage", b =>
                {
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
                    b.HasOne("ElvaLor.Enterprise.Entities.Account", "Account")
                        .WithMany("WindowsSessions")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.WindowsSessions_dbo.Accounts_AccountId");

                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.WindowsSessions_dbo.Clients_ClientId");

                    b.Navigation("Account");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("UploadEvent", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Event", null)
                        .WithMany()
                        .HasForeignKey("EventId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.UploadEvents_dbo.Events_Event_ID");

                    b.HasOne("ElvaLor.Enterprise.Entities.Upload", null)
                        .WithMany()
                        .HasForeignKey("UploadId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.UploadEvents_dbo.Uploads_Upload_ID");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.ClientConnectionControlRule", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.Client", "Client")
                        .WithMany()
                        .HasForeignKey("ClientID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.Clients_ClientID");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("ElvaLor.Enterprise.Entities.OrgUnitConnectionControlRule", b =>
                {
                    b.HasOne("ElvaLor.Enterprise.Entities.OrganizationUnit", "OrgUnit")
                        .WithMany()
                        .HasForeignKey("OrgUnitID")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_dbo.NotificationRules_dbo.OrganizationUnits_OrgUnitID");

                    b.Navigation("OrgUnit");
                });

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
