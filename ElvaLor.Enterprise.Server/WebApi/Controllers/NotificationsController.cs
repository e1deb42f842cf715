/*
 * Exposes HTTP endpoints under api/notifications for notifications, the clients and org units they
 * target, per-session console notification headers, and SMTP server settings. Each endpoint is
 * gated by a permission attribute, and most of them read the caller's org unit id from
 * HttpContext.Items and ask CascadeAccessHelper whether that unit may view, modify or remove the
 * target. Notification reads go through GetNotificationsWithDependencies so that the rule, org
 * unit and contacts are loaded with each notification. An update deletes the old notification and
 * rule rows and inserts new ones. Create, update and delete each end by passing a security event
 * to the accumulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using Client = ElvaLor.Enterprise.Entities.Client;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using Resources = ElvaLor.Enterprise.Server.Localization.Resources;
using ResPath = ElvaLor.Enterprise.Server.Properties.Resources;
using ElvaLor.Enterprise.Server.SecurityEventsLog;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
	[Route("api/notifications")]
	public class NotificationsController : BaseController
	{
		/// <summary>
		/// The accumulator is handed to the base class, and LogSecureEvent later reaches it as
		/// secAccumulator.
		/// </summary>
		public NotificationsController(ISecurityEventsAccumulator secAccumulator)
			: base(secAccumulator)
		{
		}

		[HttpGet]
		[CustomAuthorize(RolePermissions.NotificationsView)]
		public IActionResult GetNotifications()
		{
			Logger.Trace("Geting notifications...");
			
			// Every notification is loaded into memory first, so the access check, an ordinary
			// method call, runs once per item.
			var notifications = GetNotificationsWithDependencies().ToList();
			// The cast requires the request item to hold a boxed int.
			var orgUnitId = (int)HttpContext.Items[ResPath.OrgUnitId];

			var ccHelper = new CascadeAccessHelper(this.Context);
			notifications = notifications.Where(p =>
				ccHelper.CheckNotificationAccess(orgUnitId, p).CanView).ToList();

			Logger.Trace("Return notifications count = {0}", notifications.Count);
			return GenerateAResponse(notifications);
		}

		[HttpGet("{id:int}")]
		[CustomAuthorize(RolePermissions.NotificationsView)]
		public IActionResult GetNotificationById(int id)
		{
			Logger.Trace("Id = {0}", id);

			var notification = GetNotificationsWithDependencies().SingleOrDefault(p => p.ID == id);

			// A missing notification returns 404 before any access check, so the helper is never
			// given null.
			if (notification == null)
			{
				return GenerateAResponse(404, "NOTIFICATION_NOT_FOUND");
			}

			// Cascade access check
			var orgUnitID = (int)HttpContext.Items[ResPath.OrgUnitId];
			if (!new CascadeAccessHelper(Context).CheckNotificationAccess(orgUnitID, notification).CanView)
			{
				return GenerateAResponse(403, "ACCESS_DENIED", notification);
			}

			return GenerateAResponse(notification);
		}

		[HttpGet("client/{id:int}")]
		[CustomAuthorize(RolePermissions.NotificationsView)]
		public IActionResult GetClientByID(int id)
		{
			Logger.Trace("Id = {0}", id);

			// The org unit is loaded with its storage and parent because the access check below is
			// made on the client's org unit, not on the client itself.
			var client = Context.Clients.Where(p => p.ID == id).Include(p => p.ClientInfo)
				.Include(p => p.OrganizationUnit).ThenInclude(p => p.NewStorage)
				.Include(p => p.OrganizationUnit).ThenInclude(p => p.ParentOrganizationUnit).FirstOrDefault();

			if (client == null)
			{
				return GenerateAResponse(404, "CLIENT_NOT_FOUND", client);
			}

			// Cascade access check
			var orgUnitID = (int)HttpContext.Items[ResPath.OrgUnitId];
			if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(orgUnitID, client.OrganizationUnit).CanView)
			{
				Logger.Error("Client with id {0} cannot be accessed by this user", id);
				return GenerateAResponse(403, "ACCESS_DENIED");
			}

			return GenerateAResponse(client);
		}

		[HttpGet("organizationunit/{id:int}")]
		[CustomAuthorize(RolePermissions.NotificationsView)]
		public IActionResult GetOrgUnitByID(int id)
		{
			Logger.Trace("Id = {0}", id);

			// Unused clients are fetched first so they can be stripped from the unit's list after
			// the access check. Except compares the entities from both queries, which are the same
			// tracked instances in this context. A unit with used client A and unused client B
			// returns Clients [A].
			var unusedClients = Context.Clients.Where(client => client.IsUsed == false).ToList();
			var curOrgUnit = Context.OrganizationUnits.Where(p => p.ID == id)
				.Include(p => p.NewStorage).Include(p => p.Clients).Include(p => p.ParentOrganizationUnit).SingleOrDefault();

			if (curOrgUnit == null)
			{
				return GenerateAResponse(404, "ORGUNIT_NOT_FOUND");
			}

			// Cascade access check
			var orgUnitID = (int)HttpContext.Items[ResPath.OrgUnitId];
			if (!new CascadeAccessHelper(Context).CheckOrgUnitAccess(orgUnitID, curOrgUnit).CanView)
			{
				Logger.Error("Org Unit with name {0} cannot be accessed by this user", curOrgUnit.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", curOrgUnit);
			}

			curOrgUnit.Clients = curOrgUnit.Clients.Except(unusedClients).ToList();
			// Storage is filled from NewStorage before the unit is serialized.
			curOrgUnit.Storage = curOrgUnit.NewStorage.GetStorage();
			return GenerateAResponse(curOrgUnit);
		}

		[HttpGet("headers/{Guid}")]
		[CustomAuthorize(RolePermissions.NotificationsView)]
		public IActionResult GetNotificationsHeaders(Guid guid)
		{
			// Console notifications work as a one-shot queue per session: they are returned once
			// and deleted in the same call, so a repeated request for the session gets the
			// not-found message.
			var session = Context.Sessions.Where(p => p.SessionId == guid).Include(p => p.ConsoleNotifications).FirstOrDefault();
			var notificationsHeaders = new List<ConsoleNotification>();
			
			if (session != null && session.ConsoleNotifications.Count > 0)
			{
				notificationsHeaders = session.ConsoleNotifications.ToList();
				
				// And removing notifications
				foreach (var item in notificationsHeaders)
				{
					Context.ConsoleNotifications.Remove(item);
				}

				// The copied list still holds the removed entities in memory, so they are
				// serialized after their rows are deleted.
				Context.SaveChanges();

				return GenerateAResponse(notificationsHeaders);
			}
			else
			{
				// An unknown session and a session with no pending headers give the same reply: an
				// empty list with this message.
				return GenerateAResponse("NOTIFICATIONS_HEADERS_NOT_FOUND", notificationsHeaders);
			}
		}

		[HttpGet("smtp")]
		[CustomAuthorize(RolePermissions.NotificationsSmtpDataView)]
		public IActionResult GetSmtpSettings()
		{
			Logger.Trace("Get smtp settings");
			// Returns every SMTP server row, with no filter by org unit.
			var smtparams = Context.SMTPServers.ToList();
			
			Logger.Trace("Return smtp settings count = {0}", smtparams.Count);
			return GenerateAResponse(smtparams);
		}

		[HttpGet("orgunits")]
		[CustomAuthorize(RolePermissions.NotificationsView, RolePermissions.AdministratorView)]
		public IActionResult GetUnits()
		{
			Logger.Trace("Return org units for notification");

			// Only those units that have access mode >= Modify are valid
			var ccHelper = new CascadeAccessHelper(this.Context);
			var orgUnitId = (int)HttpContext.Items[ResPath.OrgUnitId];
			
			// Preprocessing: download eagerly
			var unitList = Context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).ToList();

			// Only units the caller may modify are kept.
			var units = unitList.Where(p => ccHelper.CheckOrgUnitAccess(orgUnitId, p).CanModify).ToList();

			foreach (var item in units)
			{
				var id = item.ID;
				// One query per unit; it keeps used clients whose status is active or inactive.
				item.Clients = Context.Clients.Where(p => p.OrganizationUnit.ID == id && 
					p.IsUsed && 
					(p.ClientInfo.StatusStringID == "ENTERPRISE_STATUS_ACTIVE" || 
					p.ClientInfo.StatusStringID == "ENTERPRISE_STATUS_INACTIVE"))
					.ToList();
			}

			// Find org. units which contain at least one computer
			// and save them for further processing
			var notEmptyOrgs = units.Where(p => p.Clients.Any()).ToList();

			// removing filtered org units with clients and saving org. units without clients
			units = units.Where(p => !p.Clients.Any()).ToList();

			// and adding parent org. unit while path from them to the root won't be established
			// this is called "closing layer by layer" with "closing equals not empty org."
			var closing = true;
			// Each pass moves into notEmptyOrgs every remaining unit that is the parent of a unit
			// already there. For R → M → L with clients only in L: pass one adds M, pass two adds
			// R, pass three adds nothing and ends the loop. A unit without modify access is never
			// in units, so it breaks the chain and its ancestors are not added. Every pass that
			// sets closing removes at least one unit, so the loop ends.
			while (closing)
			{
				closing = false;

				// Collect new not empty units
				var addedOrgUnits = new List<OrganizationUnit>();
				foreach (var orgUnit in units)
				{
					// Parents are matched by ID, not by reference.
					if (notEmptyOrgs.Any(p => (p.ParentOrganizationUnit != null) && (p.ParentOrganizationUnit.ID == orgUnit.ID)))
					{
						addedOrgUnits.Add(orgUnit);
						closing = true;
					}
				}

				notEmptyOrgs.AddRange(addedOrgUnits);

				// Remove they from the units collection
				foreach (var item in addedOrgUnits)
				{
					units.Remove(item);
				}
			}

			// Now, proceed with not empty units
			foreach (var item in notEmptyOrgs)
			{
				Logger.Trace("Org unit {0}: clients count after filtering = {1}", item.Name, item.Clients.Count()); 
			}

			return GenerateAResponse(notEmptyOrgs);
		}

		[HttpPost]
		[CustomAuthorize(RolePermissions.NotificationsCreate)]
		public IActionResult PostNotification([FromBody] Entities.Notification notification)
		{
			Logger.Trace("Create new notification: name = {0} contacts count {1}", notification.Name, notification.Contacts.Count);
			var orgUnitId = (int)HttpContext.Items[ResPath.OrgUnitId];
			try
			{
				// Single throws when the caller's unit is missing, and any exception falls back to
				// the default unit.
				notification.OrganizationUnit = Context.OrganizationUnits.Include(p => p.NewStorage).Include(p => p.ParentOrganizationUnit).Single(p => p.ID == orgUnitId);
			}
			catch (Exception)
			{
				notification.OrganizationUnit = Context.GetDefaultUnit();
			}

			// Contacts from the body are swapped for database entities with the same IDs. IDs with
			// no row are dropped: [3, 9] with only 3 stored gives [3]. When none match, the result
			// is null and the request fails.
			notification.Contacts = GetContactsFromNotification(notification)?.ToList();
			if (notification.Contacts == null)
			{
				return ResponseANotFoundError(new[] { notification.ID }, "Contacts");
			}

			Context.Notifications.Add(notification);
			Context.SaveChanges();
			// The ID logged here is the one assigned by SaveChanges.
			Logger.Trace("notification (id = {0} created successfully", notification.ID);

			// Log secure event
			LogSecureEvent(notification, Entities.SecurityEventAction.AddNotification, orgUnitId);

			return GenerateAResponse();
		}

		[HttpPost("smtptest")]
		[CustomAuthorize(RolePermissions.NotificationsSmtpDataEdit, RolePermissions.NotificationsSend)]
		public IActionResult PostSmtpSendTestMail([FromBody] SMTPServer settings)
		{
			Logger.Trace("Send test mail. Smtp server ={0} port = {1}, user = {2}", settings.Server, settings.Port, settings.UserLogin);

			string result;
			// A null port is passed as 0.
			var mailSender = new MailSender(settings.Server, settings.Port ?? 0, settings.UserLogin, settings.UserPassword, settings.UseSSL, settings.Email);
			try
			{
				mailSender.SendMail(settings.Email, Resources.TestEmailSubject, settings.UserLogin, Resources.TestEmailBody);
				result = "Mail was sent successfully";
			}
			catch (System.Net.Mail.SmtpException ex)
			{
				// Only SmtpException is caught, and the inner exception's message is used when
				// there is one. Success and failure both return a normal response carrying the
				// text.
				result = $"Test mail failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}";
			}

			Logger.Trace(result);

			return GenerateAResponse(result);
		}

		[HttpPost("smtp")]
		[CustomAuthorize(RolePermissions.NotificationsSmtpDataEdit)]
		public IActionResult PostSmtpSettings([FromBody] SMTPServer settings)
		{
			Logger.Trace("Create new smtp settings server ={0} port = {1}, user = {2}", settings.Server, settings.Port, settings.UserLogin);
			Context.SMTPServers.Add(settings);
			Context.SaveChanges();

			Logger.Trace("new smtp settings added successfully");
			return GenerateAResponse();
		}

		[HttpPut]
		[CustomAuthorize(RolePermissions.NotificationsEdit)]
		public IActionResult PutNotification([FromBody] Entities.Notification notification)
		{
			Logger.Trace("Update notification id ={0} name ={1}", notification.ID, notification.Name);

			var existingNotification = GetNotificationsWithDependencies().SingleOrDefault(p => p.ID == notification.ID);

			if (existingNotification == null)
			{
				return GenerateAResponse(404, "NOTIFICATION_NOT_FOUND");
			}

			// Cascade access check
			var orgUnitID = (int)HttpContext.Items[ResPath.OrgUnitId];
			if (!new CascadeAccessHelper(Context).CheckNotificationAccess(orgUnitID, existingNotification).CanModify)
			{
				Logger.Error("Notification with name {0} cannot be modified by this user", existingNotification.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", existingNotification);
			}

			// Removals are only marked here. Nothing reaches the database until SaveChanges, so
			// the returns below write nothing.
			Context.NotificationRules.Remove(existingNotification.NotificationRule);
			Context.Notifications.Remove(existingNotification);

			// Getting contacts
			notification.Contacts = GetContactsFromNotification(notification)?.ToList();
			if (notification.Contacts == null)
			{
				return ResponseANotFoundError(new[] { notification.ID }, "Contacts");
			}

			// The org unit is reloaded by the ID sent in the body, and the loaded entity is
			// checked for modify access when it is found.
			notification.OrganizationUnit = Context.OrganizationUnits.Include(p => p.NewStorage).Include(p => p.ParentOrganizationUnit).SingleOrDefault(p => p.ID == notification.OrganizationUnit.ID);
			if (notification.OrganizationUnit != null && !new CascadeAccessHelper(Context).CheckOrgUnitAccess(orgUnitID, notification.OrganizationUnit).CanModify)
			{
				Logger.Error("Org Unit with name {0} cannot be accessed by this user", notification.OrganizationUnit.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", existingNotification);
			}

			// Assignment OrgUnitConnectionControlRule property for OrgUnitConnectionControlRule. 
			if (notification.NotificationRule is OrgUnitConnectionControlRule)
			{
				// The rule's OrgUnit navigation is filled from its OrgUnitID so that it points at
				// a tracked entity.
				var notificationOrgUnitID = ((OrgUnitConnectionControlRule)notification.NotificationRule).OrgUnitID;
				((OrgUnitConnectionControlRule)notification.NotificationRule).OrgUnit = Context.OrganizationUnits
					.Include(p => p.NewStorage).SingleOrDefault(p => p.ID == notificationOrgUnitID);
			}
			// Both IDs are reset to 0 so the edited notification and its rule are inserted as new
			// rows. Editing notification 12 deletes row 12 and creates a row with a newly
			// generated ID.
			notification.ID = notification.NotificationRule.ID = 0;
			Context.Notifications.Add(notification);
			// The delete and the insert are saved together in one call. The security event that
			// follows names the old notification.
			Context.SaveChanges();

			// Log secure event
			LogSecureEvent(existingNotification, Entities.SecurityEventAction.ChangeNotification, orgUnitID);

			return GenerateAResponse();
		}

		[HttpPut("smtp")]
		[CustomAuthorize(RolePermissions.NotificationsSmtpDataEdit)]
		public IActionResult PutSmtpSettings([FromBody] SMTPServer settings)
		{
			Logger.Trace("Update smtp server settings...");

			// Remove existing entity with the same id
			var originalSettings = Context.SMTPServers.SingleOrDefault(p => p.ID == settings.ID);
			if (originalSettings != null)
			{
				Logger.Trace("Remove existing settings: id = {0}", originalSettings.ID);
				Context.SMTPServers.Remove(originalSettings);
			}

			// Add new entity from model
			Context.SMTPServers.Add(settings);

			Context.SaveChanges();

			Logger.Trace("Smtp settings updated successfully");
			return GenerateAResponse();
		}

		[HttpDelete("{id:int}")]
		[CustomAuthorize(RolePermissions.NotificationsRemove)]
		public IActionResult DeleteNotification(int id)
		{
			Logger.Trace("deleting notification id = {0}", id);

			var notification = GetNotificationsWithDependencies().SingleOrDefault(p => p.ID == id);

			if (notification == null)
			{
				return GenerateAResponse(404, "NOTIFICATION_NOT_FOUND");
			}

			// Cascade access check
			var orgUnitID = (int)HttpContext.Items[ResPath.OrgUnitId];
			if (!new CascadeAccessHelper(Context).CheckNotificationAccess(orgUnitID, notification).CanRemove)
			{
				Logger.Error("Notification with name {0} cannot be removed by this user", notification.Name);
				return GenerateAResponse(403, "ACCESS_DENIED", notification);
			}

			// Contacts are cleared from the navigation, not removed from their set, so only the
			// notification's links to them change.
			notification.Contacts.Clear();
			Context.NotificationRules.Remove(notification.NotificationRule);
			Context.Notifications.Remove(notification);
			Context.SaveChanges();

			// Log secure event
			LogSecureEvent(notification, Entities.SecurityEventAction.RemoveNotification, orgUnitID);

			Logger.Trace("Notification (id ={0}) deleted successfully", id);
			return GenerateAResponse();
		}

		/// <summary>
		/// The event records the caller's org unit, not the notification's.
		/// </summary>
		private void LogSecureEvent(Entities.Notification notification, Entities.SecurityEventAction SecEvent, int orgUnitId)
		{
			var secureEvent = new SecurityEvent()
			{
				OrganizationUnitId = orgUnitId,
				NotificationName = notification.Name,
				Action = SecEvent
			};

			// Save to persistant layer
			secAccumulator.LogEvent(secureEvent, GetSecAccumData());
		}

		/// <summary>
		/// The query is returned unexecuted, so the callers' filters run in the database with the
		/// includes applied.
		/// </summary>
		private IQueryable<Entities.Notification> GetNotificationsWithDependencies()
		{
			// Configuration of notifications
			return Context.Notifications.Include(p => p.NotificationRule).Include(p => p.OrganizationUnit).Include(p => p.Contacts);
		}

		private IEnumerable<Contact> GetContactsFromNotification(Entities.Notification notification)
		{
			// Getting contacts
			var contactIds = from p in notification.Contacts
							 select p.ID;
			// contactIds is an in-memory sequence used inside the query's Contains filter. The
			// query is deferred: Any runs it once, and the caller's ToList runs it again.
			var contacts = from p in Context.Contacts.Include(p => p.OrganizationUnit)
						   where contactIds.Contains(p.ID)
						   select p;

			// Null stands for "no contact matched", which includes a body with an empty contact
			// list.
			if (!contacts.Any())
			{
				return null;
			}

			return contacts;
		}
	}
}
