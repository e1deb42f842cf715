/*
 * Takes event batches posted by a client, refreshes status fields on its client record from them,
 * and stores the events in batches of 100 through fresh LogEntities contexts, linking matching
 * uploads as it goes. Event queries run as long operations. The PUT endpoints register a tracked
 * request under the caller's session hash, collect the IDs of clients the caller may view, and
 * queue the read on the thread pool. The worker hands its list to LongOpTrackerOnServer, and
 * callers read state and result from trackedop/{id} or pass the ID to AbortRequest through
 * abortop/{id}. Two more endpoints return per-event details after a view check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain.EventLog;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/events")]
    public class EventsController : BaseController
    {
        /// <summary>
        /// Returns 404 for an unknown GUID. Otherwise it stores only the events that pass the ID
        /// handler and then records the highest accepted ID on the client, so the next batch is
        /// checked against it.
        /// </summary>
        [HttpPost("{Guid}")]
        [CustomAuthorize(RolePermissions.BackupAccess)]
        public IActionResult PostEvents(Guid guid, [FromBody] JSONEvent[] events)
        {
            Client client = Context.FindClient(guid);

            if (client == null)
            {
                return GenerateAResponse(404, @"AGENT_NOT_FOUND");
            }

            Logger.Trace("Receive new events");

            var isOldAgent = client.ClientInfo.ProductVersion.CompareTo((ProductVersion)@"6.0.0.0") < 0;

            // Conversions that yield null are dropped, so dbEvents can be shorter than the posted
            // array.
            var dbEvents = events.Select(evt => evt.ToDBEvent()).Where(eventToDb => eventToDb != null).ToList();

            // Checking if client is agent
            if (client.ClientInfo.Type == ClientType.Agent)
            {
                // Protection, scan and profile states, local settings management and AV bases
                // version are taken from agents only, while the update state is taken for every
                // client type. These in-memory client changes are written by the
                // Context.SaveChanges calls inside the branch that stores filtered events.
                UpdateExStatus(client, dbEvents, ExStatusType.Protection);
                UpdateExStatus(client, dbEvents, ExStatusType.Scan);
                UpdateExStatus(client, dbEvents, ExStatusType.Profile);

                UpdateLocalSettingsManagementState(client, dbEvents);
                UpdateAVBasesVersion(client, dbEvents);
            }

            UpdateExStatus(client, dbEvents, ExStatusType.Update);

            long lastEventId = client.LastEventID;

            // A stored LastEventID of 0 means no trusted value, so the highest EventId already
            // stored for this client is used instead. The {0L} seed keeps Max from throwing when
            // the client has no stored events and makes the result 0.
            if (lastEventId == 0)
            {
                lastEventId = new[] {0L}.Concat(Context.Events.Where(e => e.ClientID == client.ID).Select(e => e.EventId)).Max();
            }

            // The handler is seeded with the last known ID and returns the events to store. Its
            // EventIdsMax becomes the client's new LastEventID once every batch has been saved.
            var idConsistenceHandler = new EventsIDConsistenceHandler(lastEventId);
            var filteredEvents = idConsistenceHandler.HandleEventsIDConsistence(dbEvents, client.GUID.ToString());

            if (filteredEvents.Any())
            {
                // LastEventID is cleared and saved before any event is written. If a batch then
                // fails and the method returns 503, the client keeps 0, and the next post
                // recomputes the starting ID from the rows that did get stored.
                client.LastEventID = 0;
                Context.SaveChanges();

                // i counts events across batches. A new context is opened when i is 0, 100, 200
                // and so on, and saved when i reaches a multiple of 100 or the last event. With
                // 250 events, contexts open at 0, 100 and 200 and saves happen after 100, 200 and
                // 250.
                int i = 0;
                LogEntities savingContext = null;

                // Captures savingContext, so the upload is attached to the current batch's
                // context. Only IsRelated is flagged as modified, so the save writes that single
                // column for the upload along with the new event.
                void AddUploadToEvent(Event @event, Entities.Upload upload)
                {
                    if (upload != null)
                    {
                        if (@event.Uploads == null)
                        {
                            @event.Uploads = new Collection<Entities.Upload>();
                        }

                        upload.IsRelated = true;
                        savingContext.Entry(upload).Property(u => u.IsRelated).IsModified = true;

                        @event.Uploads.Add(upload);
                    }
                }

                foreach (var evt in filteredEvents)
                {
                    evt.ClientID = client.ID;
                    
                    if (isOldAgent)
                    {
                        evt.TimeZoneFlag = default;
                    }
                    
                    if (i % 100 == 0)
                    {
                        savingContext = new LogEntities(false);
                    }

                    // A shadow copy links to a not-yet-related upload from this client with the
                    // same backup file name. More than one match makes SingleOrDefault throw
                    // outside the try below, so the exception leaves the action.
                    if (evt.IsShadowCopy)
                    {
                        var upload = savingContext?.Uploads.SingleOrDefault(u =>
                            u.IsRelated == false && u.UserGUID == guid && u.BackupFileName == evt.BackupFileName);
                        AddUploadToEvent(evt, upload);
                    }

                    // A video matches on client GUID and screen GUID only, whether or not the
                    // upload is already related.
                    if (evt.IsVideo)
                    {
                        var upload = savingContext?.Uploads.SingleOrDefault(u => u.UserGUID == guid && u.ScreenGUID == evt.ScreenGuid);
                        AddUploadToEvent(evt, upload);
                    }

                    savingContext?.Events.Add(evt);

                    NotificationHelper.CreateNotificationIfNecessary(savingContext, evt);

                    i++;

                    // The save covers every event added to this context since it was opened, along
                    // with anything the notification helper added to it.
                    if (i % 100 == 0 || i == filteredEvents.Count)
                    {
                        try
                        {
                            savingContext?.SaveChanges();
                        }
                        catch (DbException dbe)
                        {
                            Logger.Error(dbe, $@"Error on saving {savingContext?.Events.Count()} event(s) from client '{client.GUID:D}'");
                            return GenerateAResponse(503, $@"SQL server returns an error: {dbe.Message}");
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, $@"Error on saving {savingContext?.Events.Count()} event(s) from client '{client.GUID:D}'");
                            return GenerateAResponse(503, $@"Error occurred: {e.Message}");
                        }
                    }
                }

                // A failure here is only logged and the response is still 200. The client then
                // keeps LastEventID 0 until a later post succeeds.
                try
                {
                    client.LastEventID = idConsistenceHandler.EventIdsMax;
                    Context.SaveChanges();
                }
                catch (Exception e)
                {
                    Logger.Warn(e, $@"Error occured on updating client's LastEventID for client '{client.GUID:D}'");
                }
            }

            return GenerateAResponse(HttpStatusCode.OK);
        }

        /// <summary>
        /// Returns 403 when the request carries no security data or an empty session hash.
        /// Otherwise it registers the operation under LongOpID and that hash, so only the same
        /// session can read or abort it, and returns at once while the read runs on the thread
        /// pool.
        /// </summary>
        [HttpPut("filteredevents")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult PutFilteredEvents([FromBody] EventsRequest dto)
        {
            var requestData = (SecurityEventsLog.AccumulatorData)HttpContext.Items[Resources.SecurityData];
            if (requestData == null)
            {
                return GenerateAResponse(403, "no session id");
            }

            if (string.IsNullOrEmpty(requestData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            LongOpTrackerOnServer.Instance.AddTrackedRequest(dto.LongOpID, requestData.RequestSessionIdHash);

            // Only LongOpID, FromId and Count are copied, so the worker holds its own request
            // object rather than the bound body.
            var dtoFiltered = new EventsRequest() {LongOpID = dto.LongOpID, FromId = dto.FromId, Count = dto.Count};

            var helper = new CascadeAccessHelper(Context);
            var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
            // All clients are loaded with their organization units first, and the access check
            // then runs in memory per client. Only the IDs of clients the caller's org unit can
            // view go to the worker.
            var clients = Context.Clients
                .Include(p => p.OrganizationUnit).ToList()
                .Where(p => helper.CheckClientAccess(orgUnitId, p).CanView)
                .Select(p => p.ID)
                .ToList();

            // The worker body is chosen by the configured SQL provider.
            ThreadPool.QueueUserWorkItem(Configuration.Current.Database.SqlProvider == SqlProvider.MsSql ? 
                new WaitCallback(_ => GetFilteredEventsImplMsSql(dtoFiltered, clients)) : 
                new WaitCallback(_ => GetFilteredEventsImplNpgSql(dtoFiltered, clients)));
            
            return GenerateAResponse();
        }

        /// <summary>
        /// Runs on a thread-pool thread after the request has returned, so it opens and disposes
        /// its own context. FromId is a row offset, not an event ID. With FromId 200 and Count 100
        /// it returns rows 201–300, by ascending ID, among the allowed clients' events.
        /// </summary>
        private void GetFilteredEventsImplMsSql(EventsRequest dto, IEnumerable<int> allowedClients)
        {
            List<FullEvent> result = null;
            try
            {
                using var context = new LogEntities(false);
                var events = context.Events
                    .Where(e => allowedClients.Contains(e.ClientID))
                    .OrderBy(e => e.ID)
                    .Skip(dto.FromId)
                    .Take(dto.Count)
                    .ToList();
                var clients = context.Clients.Include(p => p.OrganizationUnit).ToList();
                // With no clients in the table, result stays null and is replaced by an empty list
                // in finally.
                if (clients.Any())
                {
                    // Each event gets its client from the loaded list. An event whose ClientID has
                    // no row gets a null client.
                    result = events.Select(p => FullEvent.FromEventAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID))).ToList();
                }
            }
            catch (Exception e)
            {
                Logger.Error($@"Failed to get filtered events: {e}");
            }
            finally
            {
                // The tracker is always finished, even after an exception. A caller then sees an
                // empty list instead of a request that never completes.
                if (result == null)
                {
                    Logger.Warn("Returned value is <null> -- replace with empty list");
                    result = new List<FullEvent>();
                }
                else if (result.Any())
                {
                    ProcessChangingSettingsEvents(result);
                }

                LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, result);
            }
        }

        /// <summary>
        /// Reads the same page, with the same null handling and tracker completion, for the other
        /// SQL provider.
        /// </summary>
        private void GetFilteredEventsImplNpgSql(EventsRequest dto, IEnumerable<int> allowedClients)
        {
            List<FullEvent> result = null;
            try
            {
                using var context = new LogEntities(false);
                var events = context.Events
                    .Where(e => allowedClients.Contains(e.ClientID))
                    .OrderBy(e => e.ID)
                    .Skip(dto.FromId)
                    .Take(dto.Count)
                    .ToList();
                var clients = context.Clients.Include(p => p.OrganizationUnit).ToList();
                if (clients.Any())
                {
                    result = events.Select(p => FullEvent.FromEventAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID))).ToList();
                }
            }
            catch (Exception e)
            {
                Logger.Error($@"Failed to get filtered events: {e}");
            }
            finally
            {
                if (result == null)
                {
                    Logger.Warn("Returned value is <null> -- replace with empty list");
                    result = new List<FullEvent>();
                }
                else if (result.Any())
                {
                    ProcessChangingSettingsEvents(result);
                }

                LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, result);
            }
        }

        /// <summary>
        /// Same session checks and tracking as filteredevents. The body is cloned for the worker,
        /// and the org unit is read here and passed along because the worker needs it for
        /// security-event checks.
        /// </summary>
        [HttpPut("integratedevents")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult PutIntegratedEvents([FromBody] IntegratedEventsRequest dto)
        {
            var requestData = (SecurityEventsLog.AccumulatorData) HttpContext.Items[Resources.SecurityData];
            if (requestData == null)
            {
                return GenerateAResponse(403, "no session id");
            }

            if (string.IsNullOrEmpty(requestData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            LongOpTrackerOnServer.Instance.AddTrackedRequest(dto.LongOpID, requestData.RequestSessionIdHash);

            var helper = new CascadeAccessHelper(Context);
            var orgUnitId = (int) HttpContext.Items[Resources.OrgUnitId];
            var clients = Context.Clients
                .Include(p => p.OrganizationUnit).ToList()
                .Where(p => helper.CheckClientAccess(orgUnitId, p).CanView)
                .Select(p => p.ID)
                .ToList();

            var dtoIntegrated = (IntegratedEventsRequest) dto.Clone();
            ThreadPool.QueueUserWorkItem(_ => GetIntegratedEventsImpl(dtoIntegrated, clients, orgUnitId));

            return GenerateAResponse();
        }

        /// <summary>
        /// Reads the chosen tables as filteredevents, eventlog and secevent read them, each with
        /// FromId and Count, and finishes the operation with one list of their items.
        /// </summary>
        private void GetIntegratedEventsImpl(IntegratedEventsRequest dto, IEnumerable<int> allowedClients, int orgUnitId)
        {
            // Items from each selected table are appended in turn: events, then security events,
            // then event logs. FromId and Count apply to each table separately, so FromId 0 and
            // Count 50 with all three tables can return up to 150 items.
            var result = new List<object>();
            try
            {
                using var context = new LogEntities(false);
                var clients = context.Clients.Include(p => p.OrganizationUnit).ToList();
                if (dto.EventsTable)
                {
                    var events = context.Events.Where(e => allowedClients.Contains(e.ClientID)).OrderBy(e => e.ID).Skip(dto.FromId).Take(dto.Count).ToList()
                        .Select(p => FullEvent.FromEventAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID))).ToList();
                    ProcessChangingSettingsEvents(events);
                    result.AddRange(events);
                }

                if (dto.SecurityEventsTable)
                {
                    var helper = new CascadeAccessHelper(context);
                    // All security events are loaded and access-checked in memory before paging,
                    // so Skip and Take count only the rows this org unit can view.
                    result.AddRange(context.SecurityEvents.Include(se => se.OrganizationUnit).OrderBy(se => se.ID).ToList()
                        .Where(se => helper.CheckSecEventAccess(orgUnitId, se).CanView).Skip(dto.FromId).Take(dto.Count));
                }

                if (dto.EventLogsTable)
                {
                    result.AddRange(context.EventLogs.Where(e => allowedClients.Contains(e.ClientID)).OrderBy(e => e.ID).Skip(dto.FromId).Take(dto.Count).ToList()
                        .Select(p => FullEventLog.FromEventLogAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID))));
                }
            }
            catch (Exception e)
            {
                Logger.Error($@"Failed to get integrated events: {e}");
                // Any failure discards tables already read, so the caller gets an empty list
                // rather than a partial one.
                result.Clear();
            }
            finally
            {
                LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, result);
            }
        }

        /// <summary>
        /// The tracker is asked with both the operation ID and the session hash. The result is
        /// fetched only when the state is Executed, and before that Result is null.
        /// </summary>
        [HttpGet("trackedop/{id}")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult GetTrackedOpState([FromRoute] Guid id)
        {
            var requestData = (SecurityEventsLog.AccumulatorData) HttpContext.Items[Resources.SecurityData];
            if (requestData == null)
            {
                return GenerateAResponse(403, "no session id");
            }

            if (string.IsNullOrEmpty(requestData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            var currentState = LongOpTrackerOnServer.Instance.GetRequestState(id, requestData.RequestSessionIdHash);
            var args = new TrackedRequestOnClient.CheckArgs()
            {
                State = currentState,
                Result = currentState == TrackedRequestOnServer.TrackedRequestState.Executed ? 
                    LongOpTrackerOnServer.Instance.GetRequestResult(id, requestData.RequestSessionIdHash) : 
                    null,
            };

            return GenerateAResponseWithType(200, null, args);
        }

        [HttpGet("abortop/{id}")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult AbortTrackedOp(Guid id)
        {
            var requestData = (SecurityEventsLog.AccumulatorData) HttpContext.Items[Resources.SecurityData];
            if (requestData == null)
            {
                return GenerateAResponse(403, "no session id");
            }

            if (string.IsNullOrEmpty(requestData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            LongOpTrackerOnServer.Instance.AbortRequest(id, requestData.RequestSessionIdHash);

            return GenerateAResponse();
        }

        /// <summary>
        /// Method to get infected files with paths with desctiption of virus
        /// </summary>
        /// <param name="eventId">id of event from events table</param>
        [HttpGet("infected/{eventId:int}")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult GetInfectedFiles(int eventId)
        {
            Logger.Trace($"Get infected files for event id = {eventId}");

            // A missing event passes this check, and the detail query below then returns nothing.
            if (!CanViewEvent(eventId))
            {
                return GenerateAResponse(403, "access denied");
            }

            // The query is not materialized here. Any runs its own database query only to log a
            // warning, and an empty result still returns normally.
            var infFilesList = Context.InfectedFiles.Include(p => p.InfectedPath).Where(p => p.InfectedPath.Event.ID == eventId);

            if (!infFilesList.Any())
            {
                Logger.Warn(@"No infected path for event with id = {0}", eventId);
            }

            return GenerateAResponse(infFilesList);
        }

        /// <summary>
        /// Method to get extension info for settins event
        /// </summary>
        /// <param name="eventId">id of event from events table</param>
        [HttpGet("settingseventexinfoes/{eventId:int}")]
        [CustomAuthorize(RolePermissions.GetRemoteScreen)]
        public IActionResult GetSettingsEventExInfoes(int eventId)
        {
            Logger.Trace($"Get extension info for settings event with id = {eventId}");

            if (!CanViewEvent(eventId))
            {
                return GenerateAResponse(403, "access denied");
            }

            // Same pattern as the infected-files query: an empty set only logs a warning.
            var settingsEventExtendedInfoList = Context.SettingsEventsInfoes.Where(p => p.Event.ID == eventId);

            if (!settingsEventExtendedInfoList.Any())
            {
                Logger.Warn(@"No extension info for settings event with id = {0}", eventId);
            }

            return GenerateAResponse(settingsEventExtendedInfoList);
        }

        /// <summary>
        /// Returns true when no event has this ID, and false when the event's client row is missing
        /// or the caller's org unit cannot view that client.
        /// </summary>
        private bool CanViewEvent(int eventId)
        {
            // Projecting to int? makes FirstOrDefault yield null for a missing event,
            // distinguishing it from a real ClientID of 0.
            var clientId = Context.Events.Where(e => e.ID == eventId).Select(e => (int?) e.ClientID).FirstOrDefault();
            if (clientId == null)
            {
                return true;
            }

            var client = Context.Clients.Include(p => p.OrganizationUnit).SingleOrDefault(p => p.ID == clientId.Value);
            return client != null &&
                   new CascadeAccessHelper(Context).CheckClientAccess((int) HttpContext.Items[Resources.OrgUnitId], client).CanView;
        }

        /// <summary>
        /// Sets PrintDesc on each ChangingSettingsEvent to the value of its "SettingsName" settings
        /// entry, leaving the event unchanged when no such entry exists. A context is opened only
        /// if at least one such event is present, and reads are untracked because nothing is saved.
        /// </summary>
        private void ProcessChangingSettingsEvents(IEnumerable<FullEvent> events)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug($@"New setting's name in set with {events.Count()} event(s) searching...");

                foreach (var evt in events)
                {
                    Logger.Debug($@"{evt.ID:D3} '{evt.EventType}'");
                }
            }

            LogEntities savingContext = null;
            foreach (var item in events.Where(p => p.EventType == @"ChangingSettingsEvent"))
            {
                if (savingContext == null)
                {
                    savingContext = new LogEntities(false);
                }

                Logger.Debug($@"Searching setting's name for event #{item.ID}");

                var res = savingContext.SettingsEventsInfoes.AsNoTracking().Include(p => p.Event)
                    .SingleOrDefault(p => p.Event.ID == item.ID && p.SettingName == @"SettingsName");
                if (res != null)
                {
                    Logger.Debug(@"New setting's name is '" + res.SettingValue + "'");
                    item.PrintDesc = res.SettingValue;
                }
            }

            savingContext?.Dispose();
        }

        /// <summary>
        /// Uses the update event with the highest EventId whose status is install success or
        /// check-not-found. It writes "PrintDesc: Message", or "unknown: Message" when PrintDesc is
        /// null, and leaves the version unchanged when there is no such event or its Message is
        /// null.
        /// </summary>
        private void UpdateAVBasesVersion(Client client, IEnumerable<Event> clientEvents)
        {
            var updateEvent = clientEvents
                .Where(p => p.Disc == "UpdateEvent" && p.ActionStringID == "UPDATE_MESSAGE" && (
                                p.ActionStatusStringID == "STATUS_INSTALL_SUCCESS" ||
                                p.ActionStatusStringID == "STATUS_CHECK_NOT_FOUND"))
                .OrderByDescending(p => p.EventId).FirstOrDefault();

            if (updateEvent?.Message != null)
            {
                client.AVBasesVersion = (updateEvent.PrintDesc ?? "unknown") + ": " + updateEvent.Message;
            }
        }

        /// <summary>
        /// The newest ChangingSettingsEvent that carries the DisableLocalSettingsManagement setting
        /// decides. A value of "1" disables local management, any other value enables it, and with
        /// no such setting the flag is left as it was.
        /// </summary>
        private void UpdateLocalSettingsManagementState(Client client, IEnumerable<Event> clientEvents)
        {
            foreach (var evt in clientEvents.Where(p => p.Disc == "ChangingSettingsEvent").OrderByDescending(p => p.EventId))
            {
                var localManagementState = evt.SettingsInfoList?.
                    SingleOrDefault(p => p.SettingName == "DisableLocalSettingsManagement");
                if (localManagementState != null)
                {
                    client.IsLocalManagementDisabled = localManagementState.SettingValue == "1";
                    break;
                }
            }
        }

        /// <summary>
        /// Updates only a status entry the client already has for this type, and never creates one.
        /// Two entries of the same type make SingleOrDefault throw.
        /// </summary>
        private void UpdateExStatus(Client client, IEnumerable<Event> clientEvents, ExStatusType type)
        {
            var status = client.ClientInfo.ExInfoStatuses
                .SingleOrDefault(p => p.Type == type);

            if (status != null)
            {
                ExStatusState newState;
                switch (type)
                {
                    case ExStatusType.Protection:
                        // The in-memory events are wrapped with AsQueryable, so the helper's query
                        // runs over this batch alone, not over stored events.
                        newState = ExtendedInfoStatus.GetProtectionFromLastEvent(clientEvents.AsQueryable());
                        break;
                    case ExStatusType.Scan:
                        newState = ExtendedInfoStatus.GetScanFromLastEvent(clientEvents.AsQueryable());
                        break;
                    case ExStatusType.Profile:
                        newState = ExtendedInfoStatus.GetProfileFromLastEvent(clientEvents.AsQueryable());
                        break;
                    case ExStatusType.Update:
                        newState = ExtendedInfoStatus.GetUpdateFromLastEvent(clientEvents.AsQueryable());
                        break;
                    default:
                        newState = ExStatusState.Unknown;
                        break;
                }

                // Unknown means the batch said nothing about this status, so the previous state is
                // kept.
                if (newState != ExStatusState.Unknown)
                {
                    status.State = newState;
                }
            }
        }
    }
}
