/*
 * Fills a fresh database with a default organization unit backed by a default storage, and with
 * four role definitions and their permissions. Seed builds the storage from Server.Default.xml,
 * attaches it to a new unit and saves. SeedRoles finds or creates each role through SeedRole and
 * saves once at the end. SeedRole matches a role by either its old or its new name. It fills
 * permissions only on a role that has none, so rerunning SeedRoles leaves roles that already have
 * permissions as they are.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Entities.Properties;


namespace ElvaLor.Enterprise.Entities
{
    public class Seeder
    {
        /// <summary>
        /// Only the unit is added; the storage reaches the context through the unit's NewStorage
        /// reference. If CreateDefaultStorage returns null, the unit is added without storage.
        /// </summary>
        public void Seed(LogEntities context)
        {
            NewStorage defaultStorage = CreateDefaultStorage();
            OrganizationUnit defaultOrganizationUnit = CreateDefaultOrganizationUnit(defaultStorage);
            context.OrganizationUnits.Add(defaultOrganizationUnit);
            context.SaveChanges();
        }

        public void SeedRoles(LogEntities context)
        {

            // The admin role gets a single ActAllow permission instead of a list of specific
            // rights.
            Collection<Permission> adminsRights =
            new Collection<Permission>
            {
                new Permission
                    {
                        Value = RolePermissions.ActAllow
                    },
            };
            // A permission-less role still stored under the old admin name is renamed to the new
            // admin name here.
            SeedRole(Resources.OldAdminsRoleName, Resources.NewAdminRoleName, false, adminsRights, context);

            Collection<RolePermissions> listOperatorGranted =
                new Collection<RolePermissions>
                    {
                        RolePermissions.EditAll,
                        RolePermissions.ViewAll,
                        RolePermissions.EditAccounts,
                        RolePermissions.EditOrganizationUnits,
                        RolePermissions.EditRoles,
                        RolePermissions.EditSenders,
                        RolePermissions.EditSuspiciousActionRules,
                        RolePermissions.EditUpdatePackets,
                        RolePermissions.EditWindowsAccounts,
                        RolePermissions.EditClientLicenseRules,
                        RolePermissions.EditActions,
                        RolePermissions.EditObjects,

                        RolePermissions.ModifyPolicies,
                        RolePermissions.ModifyStorages,
                        RolePermissions.ModifyUpdates
                };
            // Looks up the role under either the operators or the observer name, but any role
            // created or filled here ends up with the observer name.
            SeedRole(Resources.OperatorsRoleName, Resources.ObserverRoleName, false, listOperatorGranted.Select(p => new Permission
                                                                                                                         {
                                                                                                                             Value = p
                                                                                                                         }), context);

            Collection<RolePermissions> listAgentAccountPermissions =
                new Collection<RolePermissions>
                    {
                        RolePermissions.EditStorages,
                        RolePermissions.ViewAll,
                        RolePermissions.EditEvents,
                        RolePermissions.EditWindowsAccounts
                    };
            // Agent roles pass the same name twice and are flagged internal.
            SeedRole(Resources.NewAgentAccount, Resources.NewAgentAccount, true, listAgentAccountPermissions.Select(
                p => new Permission
                         {
                             Value = p
                         }
                ), context);

            Collection<RolePermissions> listActiveAgentPermissions =
                new Collection<RolePermissions>
                    {
                        RolePermissions.ViewAll,
                        RolePermissions.EditLogEvents,
                        RolePermissions.ViewOrganizationUnits,
                        RolePermissions.EditSuspiciousActionRules,
                        RolePermissions.EditEvents,
                        RolePermissions.ViewSenderGroup,
                        RolePermissions.ViewSenders,
                        RolePermissions.EditWindowsAccounts,
                        RolePermissions.ViewStorages,
                        RolePermissions.ModifyPolicies,
                        RolePermissions.ViewEvents,
                        RolePermissions.ViewClients

                    };
            SeedRole(Resources.ActiveAgentAccount, Resources.ActiveAgentAccount, true, listActiveAgentPermissions.Select(
                p => new Permission
                {
                    Value = p
                }
                ), context);

            // One save after all four SeedRole calls, so added or updated roles are persisted
            // together.
            context.SaveChanges();
        }

        /// <summary>
        /// Deserializes Server.Default.xml into a Storage and returns null if no Storage results.
        /// It then adds one default licence setting per client type and wraps the result in a
        /// NewStorage.
        /// </summary>
        public static NewStorage CreateDefaultStorage()
        {
            var serializer = new XmlSerializer(typeof(Storage));
            Storage defaultStorage;
            using (var fsDefault = new StreamReader(ConfigurationHelper.GetFilePath("Server.Default.xml")))
            {
                defaultStorage = serializer.Deserialize(fsDefault) as Storage;
            }
            if (defaultStorage == null) return null;
            // Both run on the freshly deserialized object before any settings or names are added.
            defaultStorage.SetLogicalConnections();
            defaultStorage.CreateAceOrderInAcls();

            defaultStorage.AddSetting(Resources.SwLicense, Resources.DefaultLicenseKey, ClientType.SysWatch);
            defaultStorage.AddSetting(Resources.DlpLicense, Resources.DefaultDlpLicenseKey, ClientType.Dlp);
            defaultStorage.AddSetting(Resources.SysCmdLicense, Resources.DefaultSysCmdLicenseKey, ClientType.SysCmd);
            defaultStorage.Name = Resources.DefaultStorageName;
            defaultStorage.Description = Resources.DefaultStorageDescr;
            // Created uses local time from DateTime.Now.
            defaultStorage.Created = DateTime.Now;
            // Replaces any observation settings read from the file.
            defaultStorage.ObservationSettings = new DLPObservationSettings(true);

            return new NewStorage(defaultStorage);
        }

        private OrganizationUnit CreateDefaultOrganizationUnit(NewStorage defaultStorage)
        {
            return new OrganizationUnit { Name = Resources.DefaultOrgUnitName, NewStorage = defaultStorage};
        }

        /// <summary>
        /// SingleOrDefault throws if the old and new names both exist as separate roles.
        /// </summary>
        private static void SeedRole(string roleName, string newRoleName, bool internalRole, IEnumerable<Permission> grantedActions, LogEntities context)
        {
            Role fullRole = context.Roles.SingleOrDefault(p => p.Name == roleName || p.Name == newRoleName);
            if (fullRole == null)
            {
                fullRole = new Role { Name = newRoleName, InternalRole = internalRole };
                context.Roles.Add(fullRole);
            }
            // A found role with any permissions keeps them and keeps its current name. Otherwise
            // it receives grantedActions and takes newRoleName. Example: a role stored under the
            // old admin name with no permissions becomes the new admin name holding ActAllow.
            if (fullRole.Permissions == null || fullRole.Permissions.Any() == false)
            {
                // ToList runs the Select passed in from SeedRoles, creating the Permission objects
                // for this role.
                fullRole.Permissions = grantedActions.ToList();
                fullRole.Name = newRoleName;
            }
        }
    }
}
