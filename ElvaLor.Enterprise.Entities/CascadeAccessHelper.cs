/*
 * Decides what a caller, identified by its organization unit, may do with accounts, units, saved
 * images, clients, notifications, tasks, security events and contacts. The answer depends on where
 * the object's unit sits in the unit tree, which is walked upward through ParentOrganizationUnit.
 * A caller reaches its own unit and everything below it, and some checks grant view-only rights
 * when the object sits above the caller. The unit list is loaded once in the constructor and is
 * used only to look up a unit by id. Lookup failures surface as InvalidOperationException, which
 * each public check turns into no access; AccessRights carries the resulting four flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace ElvaLor.Enterprise.Entities
{
    public class CascadeAccessHelper
    {
        private readonly LogEntities _context;
        /// <summary>
        /// Snapshot of every unit with its parent loaded, taken when the helper is built. A unit
        /// added later is not found by id, and the lookup then throws.
        /// </summary>
        private List<OrganizationUnit> _orgUnits;

        public CascadeAccessHelper(LogEntities context)
        {
            _context = context;
            UpdateTree();
        }

        private void UpdateTree()
        {
            _orgUnits = _context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).ToList();
        }

        private bool IsInParentChain(int ouForCheckId, int parentId)
        {
            // Single throws InvalidOperationException when the id is missing from the snapshot or
            // matches more than one unit.
            return IsInParentChain(_orgUnits.Single(p => p.ID == ouForCheckId), parentId);
        }

        /// <summary>
        /// True only when parentId is a strict ancestor of the unit. With Root(1) over A(2) over
        /// B(3), checking B against 1 climbs from B to A to Root and returns true. Checking B
        /// against 3 returns false, because the unit itself is not counted. A null unit, or a unit
        /// with no parent, gives false.
        /// </summary>
        private bool IsInParentChain(OrganizationUnit ouForCheck, int parentId)
        {
            var parentOu = ouForCheck?.ParentOrganizationUnit;
            return parentOu != null && (parentOu.ID == parentId || IsInParentChain(parentOu, parentId));
        }

	    /// <summary>
	    /// Same as IsInParentChain, but also true when the unit itself has the given id.
	    /// </summary>
	    private bool IsOrInParentChain(OrganizationUnit ouForCheck, int parentId)
	    {
		  return ouForCheck != null && (ouForCheck.ID == parentId || IsInParentChain(ouForCheck, parentId));
	    }

	    /// <summary>
	    /// Shared rule for accounts, saved images, clients and notifications. Objects in the
	    /// caller's unit or below get full access; any other object gets none, including one with
	    /// no unit.
	    /// </summary>
	    private CascadeAccessHelper.AccessRights CheckAccess(OrganizationUnit ouForCheck, int callerUnitId) 
	    {
           if (!IsOrInParentChain(ouForCheck, callerUnitId))
           {
              return CascadeAccessHelper.AccessRights.NoAccess();
           }

           return CascadeAccessHelper.AccessRights.FullAccess();
        }
        
        /// <summary>
        /// Set of four permissions. The setters are private, so the flags are set only through the
        /// factory methods below, and a plain new instance has all four false.
        /// </summary>
        public class AccessRights
        {
            public bool CanView { get; private set; }
            public bool CanModify { get; private set; }
            public bool CanRemove { get; private set; }
            public bool CanAdd { get; private set; }

            /// <summary>
            /// Both properties are false for ViewOnly and FullAccessNoRemove.
            /// </summary>
            public bool IsFullAccess => CanView && CanModify && CanRemove && CanAdd;
            public bool IsNoAccess => !CanView && !CanModify && !CanRemove && !CanAdd;

            public static AccessRights NoAccess()
            {
                return new AccessRights()
                {
                    CanView = false,
                    CanModify = false,
                    CanRemove = false,
                    CanAdd = false
                };
            }

            public static AccessRights ViewOnly()
            {
                return new AccessRights()
                {
                    CanView = true,
                    CanModify = false,
                    CanRemove = false,
                    CanAdd = false
                };
            }

            /// <summary>
            /// Everything except removal; CheckOrgUnitAccess grants this for the caller's own unit.
            /// </summary>
            public static AccessRights FullAccessNoRemove()
            {
                return new AccessRights()
                {
                    CanView = true,
                    CanModify = true,
                    CanRemove = false,
                    CanAdd = true
                };
            }

            public static AccessRights FullAccess()
            {
                return new AccessRights()
                {
                    CanView = true,
                    CanModify = true,
                    CanRemove = true,
                    CanAdd = true
                };
            }
        }

        public AccessRights CheckAccountAccess(int callerOrgUnitId, Account account)
        {
            try
            {
                return CheckAccess(account.OrganizationUnit, callerOrgUnitId);
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

         public AccessRights CheckOrgUnitAccess(int callerOrgUnitId, OrganizationUnit orgUnit)
        {
            try
            {
                if (orgUnit == null) 
                    return AccessRights.NoAccess();
               
                // A caller may edit and add under its own unit but may not remove it. Only units
                // strictly below the caller can be removed.
                if (callerOrgUnitId == orgUnit.ID)
                    return AccessRights.FullAccessNoRemove();

                return IsInParentChain(orgUnit, callerOrgUnitId) ? AccessRights.FullAccess() : AccessRights.NoAccess();
                
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

        public AccessRights CheckSavedImageAccess(int callerOrgUnitId, SavedImage savedImage)
        {
            try
            {
                return CheckAccess(savedImage.OrganizationUnit, callerOrgUnitId);
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

        public AccessRights CheckClientAccess(int callerOrgUnitId, Client client)
        {
            if (client == null)
                return AccessRights.ViewOnly();

            try
            {
                return CheckAccess(client.OrganizationUnit, callerOrgUnitId);
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

        public AccessRights CheckNotificationAccess(int callerOrgUnitId, Notification notification)
        {
            try
            {
                return CheckAccess(notification.OrganizationUnit, callerOrgUnitId);
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

        public AccessRights CheckTaskAccess(int callerOrgUnitId, Domain.ClientTask task)
        {
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete
                var orgUnit = task.OrganizationUnit;
                if (orgUnit == null)
                    return AccessRights.NoAccess();
                
                // A task in the caller's unit or below gets full rights.
                if (orgUnit.ID == callerOrgUnitId || IsInParentChain(orgUnit, callerOrgUnitId))
                    return AccessRights.FullAccess();

                // The task sits in a unit above the caller. It is reloaded with its client tasks,
                // their clients and the clients' units, so the client check has the units it
                // needs; if the reload finds nothing, the passed task is used as is. Example:
                // caller B(3) sits under A(2) under Root(1), and the task is in Root. If any of
                // the task's clients is in B or below, CheckClientAccess gives full rights,
                // CanView is true, and the task becomes view-only.
                if (IsInParentChain(callerOrgUnitId, orgUnit.ID))
                {
                    var conditionalTask = _context.Tasks
                        .Include(ct => ct.OrganizationUnit)
                        .Include(ct => ct.ClientTasks)
                        .ThenInclude(cti => cti.ClientInfo)
                        .ThenInclude(
                            ci => ci.Client)
                        .ThenInclude(c => c.OrganizationUnit)
                        .Where(ct => ct.ID == task.ID);

                    var tasks = (conditionalTask
                        .SingleOrDefault() ?? task).ClientTasks.ToList();
                    if (tasks.Any(p => CheckClientAccess(callerOrgUnitId, p.ClientInfo.Client).CanView))
                    {
                        return AccessRights.ViewOnly();
                    }
                }

                return AccessRights.NoAccess();
#pragma warning restore CS0618 // Type or member is obsolete
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }

        public AccessRights CheckSecEventAccess(int callerOrgUnitId, SecurityEvent secureEvent)
        {
                try
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    var orgUnit = secureEvent.OrganizationUnit;
                    if (orgUnit == null)
                        return AccessRights.FullAccess();

                    // Events in the caller's unit or below get full rights before the action is
                    // consulted.
                    if (orgUnit.ID == callerOrgUnitId || IsInParentChain(orgUnit, callerOrgUnitId))
                        return AccessRights.FullAccess();
#pragma warning restore CS0618 // Type or member is obsolete

		// This applies to events from units outside the caller's subtree. Session, client, unit,
		// notification, account, certificate and unit-settings actions are hidden. Contact and
		// task actions give full rights only when the event's unit is above the caller. Every
		// other action, listed or not, gives full rights.
		switch (secureEvent.Action)
                    {
                        case SecurityEventAction.SessionStart:
                        case SecurityEventAction.SessionEnd:
                        case SecurityEventAction.ApproveClient:
                        case SecurityEventAction.RejectClient:
                        case SecurityEventAction.DeleteClient:
                        case SecurityEventAction.CreateNewOrgUnit:
                        case SecurityEventAction.DeleteOrgUnit:
                        case SecurityEventAction.MoveClientToOtherOrgUnit:
                        case SecurityEventAction.ChangeSettingsForOrgUnit:

                        case SecurityEventAction.CreateNotification:
                        case SecurityEventAction.ChangeNotification:
                        case SecurityEventAction.DeleteNotification:

                        case SecurityEventAction.CreateAccount:
                        case SecurityEventAction.ChangeAccount:
                        case SecurityEventAction.DeleteAccount:

                        case SecurityEventAction.UpdateCertificate:
                        case SecurityEventAction.NewCertificateAssigned:

                        case SecurityEventAction.AssignOrgUnitSettings:
                            return AccessRights.NoAccess();

                        case SecurityEventAction.CreateContact:
                        case SecurityEventAction.ChangeContact:
                        case SecurityEventAction.DeleteContact:

                        case SecurityEventAction.CreateTask:
                        case SecurityEventAction.CancelTask:
                            return IsInParentChain(callerOrgUnitId, orgUnit.ID) ? AccessRights.FullAccess() : AccessRights.NoAccess();

                        case SecurityEventAction.DeleteRolePermissionSecEvnt:
                        default:
                            return AccessRights.FullAccess();
                    }
                }
                catch (InvalidOperationException)
                {
                    return AccessRights.NoAccess();
                }
        }

        public AccessRights CheckContactAccess(int callerOrgUnitId, Contact contact)
        {
            try
            {
                var orgUnit = contact.OrganizationUnit;
                if (orgUnit == null)
                    return AccessRights.NoAccess();

                // Contacts get full rights in the caller's unit or below and view-only rights when
                // held by a unit above the caller. Contacts in other branches, or with no unit,
                // get none.
                if (orgUnit.ID == callerOrgUnitId || IsInParentChain(orgUnit, callerOrgUnitId))
                    return AccessRights.FullAccess();

                return IsInParentChain(callerOrgUnitId, orgUnit.ID) ? AccessRights.ViewOnly() : AccessRights.NoAccess();
            }
            catch (InvalidOperationException)
            {
                return AccessRights.NoAccess();
            }
        }
    }
}
