/*
 * Serves the api/orgunit endpoints that list, create, update, move and delete organization units,
 * manage contiguous groups of units, and produce TOTP codes from a unit's storage settings. Each
 * action reads the caller's own unit id from HttpContext.Items under Resources.OrgUnitId and asks
 * CascadeAccessHelper.CheckOrgUnitAccess whether that caller may view, add, modify or remove the
 * target unit. Database work goes through the EF Core Context, and each writing action commits
 * with one SaveChanges at its end. Security events are either sent through secAccumulator or added
 * as SecurityEvent rows to Context and saved with the other changes. Units keep their storage in
 * NewStorage, while read actions fill Storage from NewStorage.GetStorage() for the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.ClassesExtensions;
using ElvaLor.Enterprise.Cryptography.TOTP;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/orgunit")]
    public class OrganizationUnitsController : BaseController
    {
        /// <summary>
        /// Hashes session ids for the SessionClosed events below, so each event stores
        /// SessionIDHash rather than the session id itself.
        /// </summary>
        private readonly Sha256Hasher _hasher = new Sha256Hasher();

        /// <summary>
        /// The accumulator is handed to the base class, and the secAccumulator calls below log
        /// through it.
        /// </summary>
        public OrganizationUnitsController(ISecurityEventsAccumulator secAccumulator)
            : base(secAccumulator)
        {
        }

        /// <summary>
        /// Returns every unit the caller may view, with parent and contiguous group loaded, and
        /// filters in memory because the access helper runs per entity after ToList.
        /// </summary>
        [HttpGet]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnits()
        {
            Logger.Trace("Geting all organization units...");
            var orgUnits = Context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).Include(q => q.ContiguousGroup).ToList();
            // The logged count covers all units, taken before the access filter below removes any.
            Logger.Trace($"Return organization units count = {orgUnits.Count()}");

            // This unboxing cast throws if the item is missing or is not a boxed int, so the
            // request pipeline must have stored the caller's unit id first.
            var orgUnitId = ((int)HttpContext.Items[Resources.OrgUnitId]);
            var helper = new CascadeAccessHelper(Context);

            // A unit stays in the result only when CanView is true for the caller's unit; for
            // example, with units 1, 2 and 3 where only 1 and 3 pass, the response holds two
            // units.
            orgUnits = orgUnits.Where(p => helper.CheckOrgUnitAccess(orgUnitId, p).CanView).ToList();
            return GenerateAResponse(orgUnits);
        }

        /// <summary>
        /// Creates a unit under a parent and logs OrgUnit_Created; the request body must carry
        /// Storage with at least an Id, because that Id is read for the log and for the lookup.
        /// </summary>
        [HttpPost]
        [CustomAuthorize(RolePermissions.ActionsRecordAdd)]
        public IActionResult PostNewOrgUnit([FromBody] OrganizationUnit orgUnit)
        {
            // Names must be unique across all units, and a clash is answered with status 304 and
            // ORGUNIT_ALREADY_EXIST before anything else is checked.
            if (Context.OrganizationUnits.Any(p => p.Name == orgUnit.Name))
            {
                return GenerateAResponse(304, "ORGUNIT_ALREADY_EXIST");
            }
            Logger.Trace("Create new organization unit: name = {0}, settings id = {1}", orgUnit.Name, orgUnit.Storage.Id);

            // The storage sent by the client only identifies a row by Id; the tracked
            // ActualStorages entity is what gets attached.
            var storage = Context.ActualStorages.SingleOrDefault(p => p.Id == orgUnit.Storage.Id);
            if (storage == null)
            {
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            }
            // The found storage goes into NewStorage and Storage is cleared, so the new unit is
            // saved with the tracked storage entity.
            orgUnit.NewStorage = storage;
            orgUnit.Storage = null;

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];

            // Without a parent in the body, the caller's own unit becomes the parent. Single
            // throws when no row or more than one row has that id, and the catch then falls back
            // to the default unit; for example, caller unit 7 with no stored row gives the default
            // unit as parent.
            if (orgUnit.ParentOrganizationUnit == null)
            {
                try
                {
                    orgUnit.ParentOrganizationUnit = Context.OrganizationUnits.Include(p => p.NewStorage).Include(p =>p.ParentOrganizationUnit).Single(p => p.ID == orgUnitId);
                }
                catch(Exception)
                {
                    orgUnit.ParentOrganizationUnit = Context.GetDefaultUnit();
                }
            }

            var helper = new CascadeAccessHelper(Context);
            // The check runs after the parent is set, so the unit passed to CanAdd already carries
            // its final parent.
            if (! helper.CheckOrgUnitAccess(orgUnitId, orgUnit).CanAdd)
            {
                Logger.Error("Org Unit with name {0} cannot be added to otgUintId={1}", orgUnit.Name, orgUnitId);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            // The unit is added and saved before the event is logged, so the event is sent only
            // after SaveChanges returns without an exception.
            Context.OrganizationUnits.Add(orgUnit);
            Context.SaveChanges();
            Logger.Trace("Organization unit added scucessfully");

            // The event's OrganizationUnitId is the caller's unit id, not the id of the new unit;
            // the new unit appears only by name.
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnitId,
                OrgUnitName = orgUnit.Name,
                Action = SecurityEventAction.OrgUnit_Created
            }, GetSecAccumData());

            return GenerateAResponse();
        }

        /// <summary>
        /// Updates the name and storage of an existing unit. Only Name and the storage picked by
        /// Storage.Id are taken from the body; other fields on it are not applied.
        /// </summary>
        [HttpPut]
        [CustomAuthorize(RolePermissions.ActionsRecordChange)]
        public IActionResult PutOrgUnit([FromBody] OrganizationUnit orgUnit)
        {
            Logger.Trace("Update org unit: name = {0}, settings id = {1}", orgUnit.Name, orgUnit.Storage.Id);
            // The stored unit is loaded with NewStorage so its current storage id can be compared
            // further down.
            var orgUnitFromDb = Context.OrganizationUnits.Include(p => p.NewStorage).Include(p => p.ParentOrganizationUnit).SingleOrDefault(p => p.ID == orgUnit.ID);
            if (orgUnitFromDb == null)
            {
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            // Another unit with the same name blocks the rename, while keeping the unit's own name
            // passes because its own ID is excluded.
            if (Context.OrganizationUnits.Any(p => p.Name == orgUnit.Name && p.ID != orgUnit.ID))
            {
                return GenerateAResponse(304, "ORGUNIT_ALREADY_EXIST");
            }
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            // Access is checked on the stored unit, not on the body, so a caller cannot widen
            // rights by sending a different parent.
            if (!helper.CheckOrgUnitAccess(orgUnitId, orgUnitFromDb).CanModify)
            {
                Logger.Error("OrgUnit with name {0} cannot be modified by this user", orgUnitFromDb.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnitFromDb);
            }

            var storage = Context.ActualStorages.SingleOrDefault(p => p.Id == orgUnit.Storage.Id);
            if (storage == null)
            {
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            }

            // Only a real storage change triggers the client reset and the settings-changed event;
            // saving with the same storage skips both.
            if (orgUnitFromDb.NewStorage.Id != storage.Id)
            {
                // Clients are loaded in full and filtered in memory, which lets the filter call
                // IsWorkingClient. Kept are used working clients whose ClientInfo has Server
                // storage and that belong to this unit.
                var clients = Context.Clients.Include(p => p.ClientInfo)
                    .Include(p => p.OrganizationUnit)
                    .ToList()
                    .Where(p => p.IsWorkingClient() && p.ClientInfo.StorageType == StorageType.Server
                        && p.OrganizationUnit.ID == orgUnit.ID && p.IsUsed);
                foreach (var client in clients)
                {
                    // ApplyState is stored as the text name of ApplyStates.None; these entities
                    // are tracked, so the reset is written by the SaveChanges below.
                    client.ClientInfo.ApplyState = ApplyStates.None.ToString();
                }
                // The event is logged before the rename below, so it carries the unit's old name,
                // and it is sent before SaveChanges runs.
                LogSecurityEvent(orgUnitFromDb, storage, orgUnit.ID);
            }

            orgUnitFromDb.Name = orgUnit.Name;
            orgUnitFromDb.NewStorage = storage;
            orgUnitFromDb.Storage = null;
            // One SaveChanges writes the new name, the new storage and any client ApplyState
            // resets together.
            Context.SaveChanges();
            return GenerateAResponse();
        }

        /// <summary>
        /// Lists contiguous groups for display and tells the client which of them it may edit.
        /// </summary>
        [HttpGet("getcontiguous")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetContiguousGroups()
        {
            Logger.Trace("Getting contiguous groups...");
            // Groups are loaded with AsNoTracking and nothing is saved here, so clearing Units and
            // setting UserEditable below only shape the response.
            var contiguous = Context.ContiguousGroups.AsNoTracking().Include(p => p.Units).ToList();
            Logger.Trace("Total groups:{0}", contiguous.Count());

            var units = Context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).ToList();
            var helper = new CascadeAccessHelper(Context);
            var callerId = ((int)HttpContext.Items[Resources.OrgUnitId]);

            foreach (var group in contiguous)
            {
                // A group is editable only when every member unit found in the unit list passes
                // CanView. For example, a group of units 3 and 5 where the caller can view 3 but
                // not 5 has its Units cleared and UserEditable set to false. A group with no units
                // has nothing to fail and comes out editable.
                if (units.Where(p => group.Units.Any(q => q.ID == p.ID)).ToList().Any(u => !helper.CheckOrgUnitAccess(callerId, u).CanView))
                {
                    group.Units.Clear();
                    group.UserEditable = false;
                }
                else
                {
                    group.UserEditable = true;
                }
            }
            return GenerateAResponse(contiguous);
        }

        /// <summary>
        /// Syncs the stored groups with the full list sent by the client: entries with ID 0 are
        /// created, known IDs are updated, and manageable groups missing from the list are deleted.
        /// </summary>
        [HttpPut("putcontiguous")]
        [CustomAuthorize(RolePermissions.ActionsRecordChange)]
        public IActionResult PutContiguousGroups([FromBody] ContiguousGroup[] newGroups)
        {
            Logger.Trace("Putting contiguous groups...");
            // Groups are tracked here, with units and their parents, because the access helper
            // checks each unit and the changes below are saved.
            var contiguous = Context.ContiguousGroups.Include(p => p.Units).ThenInclude(u => u.ParentOrganizationUnit).ToList();
            Logger.Trace("Total groups:{0}", contiguous.Count);
            var callerId = ((int)HttpContext.Items[Resources.OrgUnitId]);
            var helper = new CascadeAccessHelper(Context);
            // change list of groups to list of groups that user has permission to view
            contiguous = contiguous.Where(p => p.Units.All(u => helper.CheckOrgUnitAccess(callerId, u).CanView)).ToList();
            // A group with no units passes the All test above, so empty groups always count as
            // manageable.
            Logger.Trace("Groups, user can manage:{0}", contiguous.Count);

            // Units are loaded tracked with their current group so membership can be reassigned on
            // these entities directly.
            var units = Context.OrganizationUnits.Include(p => p.ContiguousGroup).ToList();
            foreach (var group in newGroups)
            {
                // ID 0 marks a group that does not exist yet.
                if(group.ID == 0)
                {
                    // users can add group only with accessable orgunits
                    if(units.Where(p => group.Units.Any(u => u.ID == p.ID)).ToList().Any(u => !helper.CheckOrgUnitAccess(callerId, u).CanView))
                    {
                        Logger.Error("User trying to add group {0} with unaccessable orgunits", group.Name);
                        // A rejected group is skipped and only logged; the request still ends with
                        // a success response.
                        continue;
                    }
                    // The request's unit objects are swapped for the tracked units loaded above,
                    // matched by ID, so the new group links to existing rows; IDs with no stored
                    // unit are dropped.
                    var groupUnits = group.Units;
                    group.Units = new List<OrganizationUnit>();
                    foreach(var groupUnit in units.Where(p => groupUnits.Any(u => u.ID == p.ID)))
                    {
                        group.Units.Add(groupUnit);
                        // Both ends of the link are set, the group's Units list and each unit's
                        // ContiguousGroup, so the tracked graph agrees before saving.
                        groupUnit.ContiguousGroup = group;
                    }
                    // Only the group is added here; it is written by the single SaveChanges at the
                    // end.
                    Context.ContiguousGroups.Add(group);
                }
                else
                {
                    // user can modify only accessable groups
                    var contigFromDb = contiguous.SingleOrDefault(p => p.ID == group.ID);
                    // The lookup runs over the access-filtered list, so an unknown ID and a group
                    // the caller cannot fully view both end up here.
                    if ( contigFromDb == null)
                    {
                        Logger.Error("User trying to modify invalid or unaccessable cgroup: id={0}, name={1}", group.ID, group.Name);
                        continue;
                    }
                    // users can put only accessable orgunits into group
                    if (units.Where(p => group.Units.Any(u => u.ID == p.ID)).ToList().Any(u => !helper.CheckOrgUnitAccess(callerId, u).CanView))
                    {
                        Logger.Error("User trying to modify group {0} with unaccessable orgunits", group.Name);
                        continue;
                    }
                    // Membership is rebuilt from scratch from the request, using the same ID
                    // matching as for new groups.
                    contigFromDb.Name = group.Name;
                    contigFromDb.Units = new List<OrganizationUnit>();
                    foreach(var groupUnit in units.Where(p => group.Units.Any(u => u.ID == p.ID)))
                    {
                        contigFromDb.Units.Add(groupUnit);
                        groupUnit.ContiguousGroup = contigFromDb;
                    }
                }
            }

            // Groups the caller may manage that are absent from the request are deleted; for
            // example, manageable groups 1, 2 and 4 and a request with 1, 4 and a new group 0
            // delete group 2. Groups hidden by the access filter are never deleted here.
            var deletedByUser = contiguous.Where(p => newGroups.All(q => q.ID != p.ID)).ToList();
            // avoid exception when group deleted by user and group principal OU stored in Included entity of OrgUnit
            foreach (var orgUnit in units.Where(q => deletedByUser.Any(p => q.ContiguousGroup != null && p.ID == q.ContiguousGroup.ID)))
            {
                orgUnit.ContiguousGroup = null;
            }

            // Creations, edits, unlinking and deletions all go to the database in this one
            // SaveChanges.
            Context.ContiguousGroups.RemoveRange(deletedByUser);
            Context.SaveChanges();
            return GenerateAResponse();
        }

        /// <summary>
        /// Returns the viewable units with storage, used clients and parent loaded, with Storage
        /// filled in for each.
        /// </summary>
        [HttpGet("extended")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitsWithDependencies()
        {
            Logger.Trace("Geting all organization units with dependencies...");
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            // The filter runs in memory after ToList and builds a new CascadeAccessHelper for each
            // unit.
            var orgUnits = Context.OrganizationUnits.Include(p => p.NewStorage).Include(p => p.Clients).Include(p => p.ParentOrganizationUnit)
                .ToList().Where(p => new CascadeAccessHelper(Context).CheckOrgUnitAccess(orgUnitId, p).CanView)
                .ToList();
            // All clients marked as not used are loaded once and then removed from each unit's
            // client list below.
            var unusedClients = Context.Clients.Where(client => !client.IsUsed).ToList();
            foreach (var orgUnit in orgUnits)
            {
                orgUnit.Clients = orgUnit.Clients.Except(unusedClients).ToList();
                // Storage is filled from NewStorage for the response only; this action does not
                // call SaveChanges.
                orgUnit.Storage = orgUnit.NewStorage.GetStorage();
            }

            Logger.Trace($"Return clients count ={orgUnits.Count()}");
            return GenerateAResponse(orgUnits);
        }

        /// <summary>
        /// Returns the default unit, but only when the caller may view it.
        /// </summary>
        [HttpGet("default")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetDefaultOrgUnit()
        {
            Logger.Trace("Getting default org unit...");
            var orgUnit = Context.GetDefaultUnit();
            var callerId = (int)HttpContext.Items[Resources.OrgUnitId];
            if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(callerId, orgUnit).CanView)
            {
                Logger.Error("Org Unit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }
            return GenerateAResponse(orgUnit);
        }

        /// <summary>
        /// Loads one unit by numeric id, hides clients that are not in use and fills Storage before
        /// returning it.
        /// </summary>
        [HttpGet("{id:int}")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitById(int id)
        {
            Logger.Trace("Id = {0}", id);
            var orgUnit = Context.OrganizationUnits.Where(p => p.ID == id).Include(p => p.NewStorage).Include(p => p.Clients)
                .Include(p => p.ParentOrganizationUnit).SingleOrDefault();
            if (orgUnit == null)
            {
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            var callerId = (int)HttpContext.Items[Resources.OrgUnitId];
            // A unit that exists but cannot be viewed returns 403, so the caller can tell it apart
            // from the 404 above.
            if(!new CascadeAccessHelper(Context).CheckOrgUnitAccess(callerId, orgUnit).CanView)
            {
                Logger.Error("Org Unit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            orgUnit.Clients = orgUnit.Clients.Where(client => client.IsUsed).ToList();
            orgUnit.Storage = orgUnit.NewStorage.GetStorage();
            return GenerateAResponse(orgUnit);
        }

        /// <summary>
        /// A segment like "12" fits both this template and {id:int}; ASP.NET Core routing ranks the
        /// constrained template first, so numeric names are looked up as ids.
        /// </summary>
        [HttpGet("{name}")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitByName(string name)
        {
            Logger.TraceEnter();
            Logger.Trace("Get OU '" + name + "'");

            // SingleOrDefault throws if more than one unit has this name; the create and update
            // actions turn away duplicate names.
            var orgUnit = Context.OrganizationUnits.Where(ou => ou.Name == name).
                Include(ou => ou.NewStorage).Include(ou => ou.Clients)
                .Include(ou => ou.ParentOrganizationUnit).SingleOrDefault();
            if (orgUnit == null)
            {
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            var callerId = (int)HttpContext.Items[Resources.OrgUnitId];
            if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(callerId, orgUnit).CanView)
            {
                Logger.Error("Org Unit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            orgUnit.Clients = orgUnit.Clients.Where(client => client.IsUsed).ToList();
            orgUnit.Storage = orgUnit.NewStorage.GetStorage();
            return GenerateAResponse(orgUnit);
        }

        /// <summary>
        /// Moves the units listed in idList under the unit given by id, closes every session of
        /// accounts in each moved unit and logs the move.
        /// </summary>
        [HttpPut("orgs/{id:int}")]
        [CustomAuthorize(RolePermissions.ActionsRecordChange)]
        public IActionResult PutOrgUnitsOrgUnit(int id, [FromBody] int[] idList)
        {
            Logger.Trace("Org unit id = {0}", id);
            var orgUnit = Context.OrganizationUnits
                .Include(p => p.NewStorage)
                .SingleOrDefault(p => p.ID == id);
            if (orgUnit == null)
            {
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            // The caller needs CanModify on the target unit before any unit may be moved under it.
            if (!helper.CheckOrgUnitAccess(orgUnitId, orgUnit).CanModify)
            {
                Logger.Error("OrgUnit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            // Ids with no stored unit are ignored; only when none of them match does the action
            // return 404.
            var transportedFromDb = Context.OrganizationUnits.Where(p => idList.Contains(p.ID)).Include(p => p.ParentOrganizationUnit).ToList();
            if(!transportedFromDb.Any())
            {
                return GenerateAResponse(404, "AGENT_NOT_FOUND");
            }

            // Units the caller may not modify are dropped without notice; 403 comes back only when
            // none are left.
            transportedFromDb =  transportedFromDb.Where(p => helper.CheckOrgUnitAccess(orgUnitId, p).CanModify).ToList();
            if (!transportedFromDb.Any())
            {
                return GenerateAResponse(403, "ACCESS_DENIED");
            }

            foreach (var unit in transportedFromDb)
            {
                // Blocks moving the target under itself or under a unit on the target's parent
                // chain; for example, with A over B over C, moving A under C finds A in C's chain
                // and returns 400. Returning here skips SaveChanges, so parent changes already
                // made for earlier units in the list are not written.
                if (orgUnit.ID == unit.ID || new OrgUnitWrapper(orgUnit, Context).IsInParentChain(unit))
                {
                    return GenerateAResponse(400, "CYCLIC_MOVING");
                }
                
                unit.ParentOrganizationUnit = orgUnit;

                // Every session of every account in the moved unit is marked for removal, and a
                // SessionClosed row is added to Context for each one, to be saved with the move.
                foreach (var account in Context.Accounts.Where(p => p.OrganizationUnit.ID == unit.ID).Include(p => p.Sessions).Include(p => p.OrganizationUnit).ToList())
                {
                    // Remove only marks the session as deleted; the rows go away at the
                    // SaveChanges below.
                    foreach (var session in Context.Sessions.Where(p => p.SessionAccount.ID == account.ID))
                    {
                        Context.Sessions.Remove(session);
                        int? orgUnitIdSession = null;
                        // Any exception while reading the session account's unit id leaves it
                        // null, so the event is still added without an organization unit id.
                        try
                        {
                            orgUnitIdSession = session.SessionAccount.OrganizationUnit.ID;
                        }
                        catch
                        {
                        }
                        Context.SecurityEvents.Add(new SecurityEvent
                        {
                            OrganizationUnitId = orgUnitIdSession,
                            Action = SecurityEventAction.SessionClosed,
                            SessionIDHash = _hasher.Hash(session.SessionId),
                            EventAccountName = account.Name
                        });
                    }
                }
                // The move event is sent right away through secAccumulator, before SaveChanges
                // runs.
                LogSecureEventForMoving(unit, SecurityEventAction.OrgUnitMovedTo, orgUnit.Name);
            }
            Context.SaveChanges();
            return GenerateAResponse();
        }

        /// <summary>
        /// Deletes a unit after moving everything that points at it (clients, accounts, contacts,
        /// notifications, tasks, security events and child units) to its parent, or to the default
        /// unit when it has none.
        /// </summary>
        [HttpDelete("{id:int}")]
        [CustomAuthorize(RolePermissions.ActionsRecordRemove)]
        public IActionResult DeleteOrgUnit(int id)
        {
            var orgUnit = Context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).Include(p => p.Clients).SingleOrDefault(p => p.ID == id);
            if (orgUnit == null)
            {
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            // Check rights
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            // Removal needs CanRemove for the caller's unit on the unit being deleted.
            if (!helper.CheckOrgUnitAccess(orgUnitId, orgUnit).CanRemove)
            {
                Logger.Error("OrgUnit with name {0} cannot be deleted by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            // Get Parent
            var parentOrgUnit = orgUnit.ParentOrganizationUnit ?? Context.GetDefaultUnit();

            // Replace parent for clients
            foreach (var client in orgUnit.Clients)
            {
                // Clients come from the Include above, so each one is re-pointed on a tracked
                // entity.
                Logger.Trace("move client with name={0} to organization unit with name {1}", client.Name, parentOrgUnit.Name);
                client.OrganizationUnit = parentOrgUnit;
            }

            //Replace parent for accounts
            var wrapper = new OrgUnitWrapper(orgUnit, Context);
            // Accounts of the deleted unit move to the parent, and each account's sessions are
            // removed, with a SessionClosed row added for each session as in the move action.
            foreach (var account in Context.Accounts.Include(p => p.OrganizationUnit).Where(u => u.OrganizationUnit.ID == orgUnit.ID).ToList())
            {
                Logger.Trace("move account with name={0} to organization unit with name {1}", account.Name, parentOrgUnit.Name);
                account.OrganizationUnit = parentOrgUnit;
                var sessions = Context.Sessions.Where(p => p.SessionAccount.ID == account.ID);
                foreach (var session in sessions) {
                    Context.Sessions.Remove(session);
                    int? orgUnitIdSession = null;
                    try
                    {
                        // The same guarded read as in the move action: any exception leaves the
                        // event's unit id null.
                        orgUnitIdSession = session.SessionAccount.OrganizationUnit.ID;
                    }
                    catch
                    {
                    }
                    Context.SecurityEvents.Add(new SecurityEvent
                    {
                        OrganizationUnitId = orgUnitIdSession,
                        Action = SecurityEventAction.SessionClosed,
                        SessionIDHash = _hasher.Hash(session.SessionId),
                        EventAccountName = account.Name
                    });
                }
            }

            //Rplace parent for contacts
            foreach (var contact in wrapper.GetContacts())
            {
                Logger.Trace("move contact with name={0} to organization unit with name {1}", contact.Name, parentOrgUnit.Name);
                contact.OrganizationUnit = parentOrgUnit;
            }

            //Replace parent for notifications
            foreach (var notification in wrapper.GetNotifications())
            {
                Logger.Trace("move notification with name={0} to organization unit with name {1}", notification.Name, parentOrgUnit.Name);
                notification.OrganizationUnit = parentOrgUnit;
            }

            //Replace parent for client tasks
            foreach (var task in wrapper.GetTasks())
            {
                Logger.Trace("move task with id={0} to organization unit with name {1}", task.ID, parentOrgUnit.Name);
                task.OrganizationUnit = parentOrgUnit;
            }

            //Replace parent for security events
            foreach (var securityEvent in wrapper.GetSecurityEvents())
            {
                Logger.Trace("move security event with id={0} to organization unit with name {1}", securityEvent.ID, parentOrgUnit.Name);
                // Security events hold the unit as a plain OrganizationUnitId value, so the
                // parent's ID is assigned instead of an entity.
                securityEvent.OrganizationUnitId = parentOrgUnit.ID;
            }

            // Replace parent for children
            foreach (var child in wrapper.GetChildren())
            {
                Logger.Trace("move orgUnit with name={0} to organization unit with name {1}", child.Name, parentOrgUnit.Name);
                // Children are re-parented last among the re-pointing steps; all of them run
                // before Remove, so no dependent row still refers to the unit when SaveChanges
                // deletes it.
                child.ParentOrganizationUnit = parentOrgUnit;
            }

            Context.OrganizationUnits.Remove(orgUnit);
            Context.SaveChanges();

            // Logged after SaveChanges, with the caller's unit id and the removed unit's name
            // taken from the in-memory entity.
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnitId,
                OrgUnitName = orgUnit.Name,
                Action = SecurityEventAction.OrgUnit_Removed
            }, GetSecAccumData());

            return GenerateAResponse();
        }

        /// <summary>
        /// Produces a TOTP from the unit's key, with id, timeInterval and forKbd read from the
        /// query string. Unlike GenerateUnlockCode, this action does not check the TOTPEnable
        /// setting.
        /// </summary>
        [HttpGet("totp")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitTotp(int id, int timeInterval, int forKbd)
        {
            Logger.Trace("Id = {0}", id);
            Logger.Trace("Duration = {0}", timeInterval);
            Logger.Trace("ForKbd = {0}", forKbd);

            var orgUnit = Context.OrganizationUnits.Where(p => p.ID == id)
                .Include(p => p.NewStorage).SingleOrDefault();
            if (orgUnit == null)
            {
                Logger.Error("Org Unit with id {0} not found", id);
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            var callerId = (int)HttpContext.Items[Resources.OrgUnitId];
            if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(callerId, orgUnit).CanView)
            {
                Logger.Error("Org Unit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            // The key is the TOTPKey setting for working clients in the unit's storage; a null or
            // empty value returns 403 WRONG_KEY.
            string key = orgUnit.NewStorage.GetStorage().GetSetting<string>(Entities.Properties.Resources.TOTPKey, ClientType.WorkingClient);
            if (string.IsNullOrEmpty(key))
            {
                Logger.Error("Wrong key for generate passwords in Org Unit with name {0}", orgUnit.Name);
                return GenerateAResponse(403, "WRONG_KEY", orgUnit);
            }

            try
            {
                // A nonzero forKbd selects KbdTOTPGenerator and zero selects NewTOTPGenerator;
                // both receive the same key and timeInterval.
                var totp = (forKbd != 0 ? new KbdTOTPGenerator() : new NewTOTPGenerator()).GenerateTOTP(key, timeInterval);
                return GenerateAResponse(totp);
            }
            catch (Exception)
            {
                Logger.Error("Failed to generate password for Org Unit with name {0}", orgUnit.Name);
                return GenerateAResponse(403, "PWDGEN_ERROR", orgUnit);
            }
        }

        /// <summary>
        /// Shared by both unlockCode routes: checks view access, requires TOTPEnable set to 1 for
        /// working clients, reads the key and generates the code with NewTOTPGenerator only.
        /// </summary>
        private IActionResult GenerateUnlockCode(OrganizationUnit orgUnit, int timeInterval)
        {
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(orgUnitId, orgUnit).CanView)
            {
                Logger.Error("Org Unit '" + orgUnit.Name + "' cannot be accessed by this user");
                return GenerateAResponse(403, "ACCESS_DENIED", orgUnit);
            }

            var storage = orgUnit.NewStorage.GetStorage();
            // A storage that lacks the setting, or holds any value other than 1, gets 403
            // WRONG_ORGUNIT before the key is read.
            if (!storage.SettingPresentAndHasValue(Entities.Properties.Resources.TOTPEnable, ClientType.WorkingClient, (int?)1))
            {
                Logger.Error("TOTP generation is switched off in Org Unit '" + orgUnit.Name + "'");
                return GenerateAResponse(403, "WRONG_ORGUNIT", orgUnit);
            }

            string key = storage.GetSetting<string>(Entities.Properties.Resources.TOTPKey, ClientType.WorkingClient);
            if (string.IsNullOrEmpty(key))
            {
                Logger.Error("Wrong key for generate passwords in Org Unit '" + orgUnit.Name + "'");
                return GenerateAResponse(403, "WRONG_KEY", orgUnit);
            }

            try
            {
                var totp = new NewTOTPGenerator().GenerateTOTP(key, timeInterval);
                return GenerateAResponse(totp);
            }
            catch (Exception)
            {
                Logger.Error("Failed to generate password for Org Unit with name {0}", orgUnit.Name);
                return GenerateAResponse(403, "PWDGEN_ERROR", orgUnit);
            }
        }

        /// <summary>
        /// Looks up the unit by numeric id, then leaves every check and the generation to
        /// GenerateUnlockCode.
        /// </summary>
        [HttpGet("{id:int}/unlockCode/{timeInterval:int}")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitTotp(int id, int timeInterval)
        {
            Logger.Trace($"Id = {id}");
            Logger.Trace($"Duration = {timeInterval}");

            var orgUnit = Context.OrganizationUnits.Where(p => p.ID == id).Include(p => p.NewStorage).SingleOrDefault();
            if (orgUnit == null)
            {
                Logger.Error($"Org Unit with id {id} not found");
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            return GenerateUnlockCode(orgUnit, timeInterval);
        }

        /// <summary>
        /// Looks up the unit by name; numeric segments are matched by the {id:int} route above
        /// first.
        /// </summary>
        [HttpGet("{name}/unlockCode/{timeInterval:int}")]
        [CustomAuthorize(RolePermissions.ActionsRecordView)]
        public IActionResult GetOrgUnitTotp(string name, int timeInterval)
        {
            Logger.Trace("Name = " + name);
            Logger.Trace($"Duration = {timeInterval}");

            var orgUnit = Context.OrganizationUnits.Where(p => p.Name == name).Include(p => p.NewStorage).SingleOrDefault();
            if (orgUnit == null)
            {
                Logger.Error("Org Unit '" + name + "' not found");
                return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
            }

            return GenerateUnlockCode(orgUnit, timeInterval);
        }

        /// <summary>
        /// Records a storage change on a unit with the new storage's name and creation time;
        /// orgUnitId is put in OrganizationUnitId as given, and the update action passes the edited
        /// unit's ID.
        /// </summary>
        private void LogSecurityEvent(OrganizationUnit orgUnit, NewStorage storage, int orgUnitId)
        {
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnitId,
                Action = SecurityEventAction.OrgUnit_SettingsChanged,
                SettingsName = storage.Name,
                SettingsCreationTime = storage.Created,
                OrgUnitName = orgUnit.Name
            }, GetSecAccumData());
        }

        /// <summary>
        /// The event's OrgUnitName joins the moved unit's name and the target's name with "-&gt;";
        /// for example, "Sales" moved under "Europe" gives "Sales-&gt;Europe", and a null target
        /// name gives "Sales-&gt;".
        /// </summary>
        private void LogSecureEventForMoving(OrganizationUnit orgUnit, SecurityEventAction securityEventAction, string orgUnitName = null)
        {
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnit.ID,
                Action = securityEventAction,
                OrgUnitName = orgUnit.Name + "->" + orgUnitName
            }, GetSecAccumData());
        }
    }
}
