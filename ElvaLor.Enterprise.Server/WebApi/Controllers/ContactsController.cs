using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Provides the ability to process requests for contacts
    /// </summary>
    [Route("api/contacts")]
    public class ContactsController : BaseController
    {
        private readonly Sha256Hasher _hasher = new Sha256Hasher();

        public ContactsController(ISecurityEventsAccumulator secAccumulator)
            : base(secAccumulator)
        {
        }

        /// <summary>
        /// Returns the fll list of contacts which is allowed for requester
        /// </summary>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        [HttpGet("")]
        [CustomAuthorize(RolePermissions.CanView)]
        public IActionResult GetContacts()
        {
            Logger.Trace("Geting all contacts ...");
            // CheckContactAccess is a plain C# method that EF Core cannot translate to SQL, so all
            // contacts are loaded with their unit and filtered in memory.
            var contacts = Context.Contacts.Include(p => p.OrganizationUnit).ToList();
            // This unboxing cast throws if the item is missing or not a boxed int.
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            // Only contacts the caller's unit may view are kept, so a caller with no rights gets
            // an empty list, not a 403.
            contacts = contacts.Where(p => helper.CheckContactAccess(orgUnitId, p).CanView).ToList();
            Logger.Trace("Return contacts count ={0}", contacts.Count());
            return GenerateAResponse(contacts);
        }

        /// <summary>
        /// Returns the contact with the given id if requester have rights to operate with it
        /// </summary>
        /// <param name="id">Contact identifier</param>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="400">Requested data is incorrect.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        /// <response code="404">Contact not found.</response>
        [HttpGet("{id:int}")]
        [CustomAuthorize(RolePermissions.CanView)]
        public IActionResult GetContactById(int id)
        {
            Logger.Trace("Id = {0}", id);
            var contact = Context.Contacts
                .Include(p => p.OrganizationUnit)
                .SingleOrDefault(p => p.ID == id);
            if (contact == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "CONTACT_NOT_FOUND");
            }
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            if (!helper.CheckContactAccess(orgUnitId, contact).CanView)
            {
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", contact);
            }

            return GenerateAResponse(contact);
        }

        /// <summary>
        /// Adds a new contact to the organization unit context
        /// </summary>
        /// <param name="contact">Contact</param>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="400">Requested data is incorrect.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        [HttpPost("")]
        [CustomAuthorize(RolePermissions.CanAdd)]
        public IActionResult PostNewContact([FromBody] Contact contact)
        {
            Logger.Trace("Create new contact: name = {0}", contact.Name);
            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            // A contact sent without a unit goes to the caller's own unit, and to the default unit
            // if that lookup fails. Single throws on zero or several matches, and both cases fall
            // back.
            if (contact.OrganizationUnit == null)
            {
                try
                {
                    contact.OrganizationUnit = Context.OrganizationUnits
                        .Include(p => p.NewStorage)
                        .Include(p => p.ParentOrganizationUnit)
                        .Single(p => p.ID == orgUnitId);
                }
                catch (Exception)
                {
                    contact.OrganizationUnit = Context.GetDefaultUnit();
                }
            }

            var helper = new CascadeAccessHelper(Context);
            // The check must run after the unit is resolved, because it is made against the
            // contact's target unit.
            if (!helper.CheckContactAccess(orgUnitId, contact).CanAdd)
            {
                Logger.Error("Contact with name {0} cannot be added to organization unit id={1}", contact.Name, contact.OrganizationUnit.ID);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", contact);
            }

            Context.Contacts.Add(contact);
            Context.SaveChanges();
            Logger.Trace("Contact added successfully");
            LogSecureEvent(contact, SecurityEventAction.AddContact, orgUnitId);
            
            return GenerateAResponse();
        }

        /// <summary>
        /// Edits the contact if requestor have rights to operate with it
        /// </summary>
        /// <param name="contact">Contact for edit</param>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="400">Requested data is incorrect.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        /// <response code="404">Contact not found.</response>
        [HttpPut("")]
        [CustomAuthorize(RolePermissions.CanModify)]
        public IActionResult PutContact([FromBody] Contact contact)
        {
            // A contact whose ID matches no row gets a 404, so this endpoint never creates
            // contacts.
            Logger.Trace("Updating contact id = {0}", contact.ID);
            var ct = Context.Contacts
                    .Include(p => p.OrganizationUnit)
                    .SingleOrDefault(p => p.ID == contact.ID);
            if(ct == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "CONTACT_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            if (!helper.CheckContactAccess(orgUnitId, ct).CanModify)
            {
                Logger.Error("Contact with name {0} cannot be modified by this user", ct.Name);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", contact);
            }

            // Only Name and Mail are copied from the request. The unit and other fields are
            // ignored, and units are changed through PutContactsOrgUnit.
            ct.Name = contact.Name;
            ct.Mail = contact.Mail;
            Context.SaveChanges();
            // The event is recorded under the contact's own unit, not the caller's.
            LogSecureEvent(ct, SecurityEventAction.ModifyContact, ct.OrganizationUnit.ID);
            Logger.Trace("Contact updated successfully");

            return GenerateAResponse();
        }

        /// <summary>
        /// Deletes the contact which have given id if requestor have rights to operate with it
        /// </summary>
        /// <param name="id">Contact identifier</param>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="400">Requested data is incorrect.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        /// <response code="404">Contact not found.</response>
        /// <response code="304">Contact hasn't been deleted. For example, the purpose of it is one after the other notice</response>
        [HttpDeleteAttribute("{id:int}")]
        [CustomAuthorize(RolePermissions.CanRemove)]
        public IActionResult DeleteContact(int id)
        {
            Logger.Trace("deleting contact id = {0}", id);
            // Notifications and their contacts are loaded for the last-contact check and for Clear
            // below. Clear only detaches notifications that are loaded.
            var contact = Context.Contacts
                    .Include(p => p.OrganizationUnit)
                    .Include(p => p.Notifications).ThenInclude(p1 => p1.Contacts)
                    .SingleOrDefault(p => p.ID == id);
            if(contact == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "CONTACT_NOT_FOUND");    
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            if (!helper.CheckContactAccess(orgUnitId, contact).CanRemove)
            {
                Logger.Error("Contact with name {0} cannot be removed by this user", contact.Name);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", contact);
            }

            // if this contact is the last one in the notification he can't be deleted
            if (contact.CanDelete() == false)
            {
                Logger.Info("Contact (id = {0} ) can't be deleted: some notifications use olny this contact", id);
                // 304 signals that the contact is still in use and was left in place.
                return GenerateAResponse(StatusCodes.Status304NotModified, "CONTACT_CAN_NOT_BE_DELETED");
            }

            // The event is recorded while the contact's name and unit are still loaded.
            LogSecureEvent(contact, SecurityEventAction.DeleteContact, contact.OrganizationUnit.ID);
            // The links to notifications are dropped so removing the contact does not leave join
            // rows referring to it.
            contact.Notifications.Clear();
            Context.Contacts.Remove(contact);
            Context.SaveChanges();
            Logger.Trace("Contact deleted successfully");

            return GenerateAResponse();
        }

        /// <summary>
        /// Transfers the contacts to the organization unit with the given identifier if requestor have rights to operate with it
        /// </summary>
        /// <param name="id">Destination organization unit identifier</param>
        /// <param name="idList">Contacts identifiers list</param>
        /// <response code="200">Function successfully executed.</response>
        /// <response code="400">Requested data is incorrect.</response>
        /// <response code="401">Authentication required.</response>
        /// <response code="403">Requester don't have rights to execute this function.</response>
        /// <response code="404">Organization unit or Contact not found.</response>
        [HttpPut("orgs/{id:int}")]
        [CustomAuthorize(RolePermissions.CanModify)]
        public IActionResult PutContactsOrgUnit(int id, [FromBody] int[] idList)
        {
            Logger.Trace("Org unit id = {0}", id);
            var orgUnit = Context.OrganizationUnits
                    .Include(p => p.NewStorage)
                    .SingleOrDefault(p => p.ID == id);
            if(orgUnit == null)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "ORGUNIT_NOT_FOUND");
            }

            var orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            var helper = new CascadeAccessHelper(Context);
            // The caller needs modify rights on the destination unit. Each contact is also checked
            // against its current unit below.
            if (!helper.CheckOrgUnitAccess(orgUnitId, orgUnit).CanModify)
            {
                Logger.Error("OrgUnit with name {0} cannot be accessed by this user", orgUnit.Name);
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED", orgUnit);
            }

            // Ids with no matching row are skipped, and duplicate ids match a single row. An empty
            // list matches nothing and gives a 404.
            var ct = Context.Contacts
                    .Where(p => idList.Contains(p.ID))
                    .Include(p => p.OrganizationUnit)
                    .ToList();
            if(ct.Any() == false)
            {
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");
            }
            // Contacts the caller may not modify are dropped. The request still succeeds with 200
            // if at least one contact can be moved, so callers cannot assume every id was moved.
            var contacts = ct.Where(p => helper.CheckContactAccess(orgUnitId, p).CanModify).ToList();
            if (contacts.Any() == false)
            {
                return GenerateAResponse(StatusCodes.Status403Forbidden, "ACCESS_DENIED");
            }

            // All moves are saved by the single SaveChanges after the loop.
            foreach(var contact in contacts)
            {
                contact.OrganizationUnit = orgUnit;
                // Each moved contact gets its own event, carrying the destination unit's id and
                // name.
                LogSecureEvent(contact, SecurityEventAction.TransferContact, orgUnit.ID, orgUnit.Name);
            }
            Context.SaveChanges();

            return GenerateAResponse();
        }

        /// <summary>
        /// orgUnitName is only passed for transfers and stays null for the other actions.
        /// </summary>
        private void LogSecureEvent(Contact contact, SecurityEventAction SecEvent, int orgUnitId, string orgUnitName = null)
        {
            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = orgUnitId,
                ContactName = contact.Name,
                Action = SecEvent,
                OrgUnitName = orgUnitName
            }, GetSecAccumData());
        }
    }
}
