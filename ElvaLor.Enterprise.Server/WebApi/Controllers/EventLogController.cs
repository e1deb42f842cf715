/*
 * Receives Windows event log batches from agents and stores them, and serves filtered event
 * queries as tracked long operations. PostEvents finds the client by guid, converts each event and
 * saves them in batches of 100 through its own log context. FilterEvents registers the operation
 * id under the caller's session hash, works out which client ids the user may view, and queues the
 * query on the thread pool. The caller then polls GetTrackedOpState with the same session, and can
 * call AbortTrackedOp. The query methods call FinishRequest from a finally block and pass an empty
 * list when the query fails or finds no clients.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain.EventLog;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElvaLor.Enterprise.Server.Properties;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
	[Route("api/eventlog")]
	public class EventLogController: BaseController
	{
		/// <summary>
		/// Returns 404 for an unknown agent. Events whose ToDBEvent returns null are skipped.
		/// Returns 200 when every save succeeded and 500 otherwise, and batches saved before a
		/// failure stay stored.
		/// </summary>
		[HttpPost("{Guid}")]
		[CustomAuthorize(RolePermissions.ReceiveEventLogFromAgent)]
		public IActionResult PostEvents(Guid guid, [FromBody] JSONEventLog[] events)
		{
			// use this new function to fix EntityFramework fall on large amount of events (client can export up more than 10 000 events)
			bool SaveToDb(LogEntities savingContext)
			{
				// Any exception from SaveChanges becomes a false result so the loop can stop.
				try
				{
					savingContext.SaveChanges();
				}
				catch (System.Exception exc)
				{
					return false;
				}

				return true;
			}

			Client client = Context.FindClient(guid);
			if(null == client)
			{
				return GenerateAResponse(404, "AGENT_NOT_FOUND");
			}

			Logger.Trace("Receive new Windows EventLog events");
			bool res = true;
			using (var contextlogs = new LogEntities(false))
			{
				int addedCount = 0;
				// True while no added event is waiting to be saved. With 250 valid events, saves
				// run at 100 and 200, and the final save stores the last 50. With exactly 200, no
				// final save is needed. With an empty array nothing is saved and 200 is returned.
				bool reset = true;
				foreach (var ev in events)
				{
					var oneEvent = ev.ToDBEvent();
					if (null != oneEvent)
					{
						reset = false;
						oneEvent.ClientID = client.ID;
						contextlogs.EventLogs.Add(oneEvent);
						addedCount += 1;
						if ((0 == (addedCount % 100)))
						{
							res = SaveToDb(contextlogs);
							if (false == res)
							{
								break;
							}
							reset = true;
						}
					}
				}

				// The final save runs only when events are pending and no earlier batch failed.
				if ((false == reset) && res)
				{
					res = SaveToDb(contextlogs);
				}
			}

			return GenerateAResponse<int>(res ? 200 : 500);
		}

		[HttpPut("filter")]
		[CustomAuthorize(RolePermissions.ViewEventsData)]
		public IActionResult FilterEvents([FromBody] EventsRequest dto)
		{
			// The tracked operation is keyed by this session hash, so a request without one cannot
			// create or later read it.
			var security = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
			if (security == null)
			{
				return GenerateAResponse(403, "no session id");
			}
			if (string.IsNullOrEmpty(security.RequestSessionIdHash))
			{
				return GenerateAResponse(403, "empty session id");
			}

			// Registration comes before queueing so that a poll arriving early finds the
			// operation.
			LongOpTrackerOnServer.Instance.AddTrackedRequest(dto.LongOpID, security.RequestSessionIdHash);

			var accessHelper = new CascadeAccessHelper(Context);
			var userOUId = (int)HttpContext.Items[Resources.OrgUnitId];

			// Get list of clients, which this user can access
			IEnumerable<int> clients = Context.Clients.Include(c => c.OrganizationUnit).ToList()
								 .Where(p => accessHelper.CheckClientAccess(userOUId, p).CanView)
								 .Select(p => p.ID)
								 .ToList();

			// Both implementations run the same query. The response returns at once, and the
			// result is read later through TrackedOp.
			if (Configuration.Current.Database.SqlProvider == SqlProvider.MsSQL)
				ThreadPool.QueueUserWorkItem(_ => GetFilteredEventsImplMsSql(dto, clients));
			else
				ThreadPool.QueueUserWorkItem(_ => GetFilteredEventsImplNpgSql(dto, clients));

			return GenerateAResponse();
		}

		[HttpGet("TrackedOp/{id}")]
		[CustomAuthorize(RolePermissions.ManageReports)]
		public IActionResult GetTrackedOpState(Guid id)
		{
			var security = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
			if (security == null)
			{
				return GenerateAResponse(403, "no session id");
			}
			if (string.IsNullOrEmpty(security.RequestSessionIdHash))
			{
				return GenerateAResponse(403, "empty session id");
			}

			var state = LongOpTrackerOnServer.Instance.GetRequestState(id, security.RequestSessionIdHash);

			// Result is filled only when the state is Finished. Otherwise it is null and the
			// client keeps polling.
			var check = new TrackedRequestOnClient.CheckArgs
			{
				State = state,
				Result = state == TrackedRequestOnServer.TrackedRequestState.Finished
							 ? LongOpTrackerOnServer.Instance.GetRequestResult(id, security.RequestSessionIdHash)
							 : null
			};

			return GenerateAResponseWithType(200, null, check);
		}

		[HttpGet("AbortOp/{id}")]
		[CustomAuthorize(RolePermissions.ManageReports)]
		public IActionResult AbortTrackedOp(Guid id)
		{
			var security = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
			if (security == null)
			{
				return GenerateAResponse(403, "no session id");
			}
			if (string.IsNullOrEmpty(security.RequestSessionIdHash))
			{
				return GenerateAResponse(403, "empty session id");
			}

			LongOpTrackerOnServer.Instance.AbortRequest(id, security.RequestSessionIdHash);
			return GenerateAResponse();
		}

		private void GetFilteredEventsImplMsSql(EventsRequest dto, IEnumerable<int> allowedClients)
		{
			List<FullEventLog> events = null;

			try
			{
				// Only for allowed clients
				using var context = new LogEntities(false);
				// Ordering by ID makes paging stable. FromId is a row count to skip, not an event
				// ID: FromId 200 with Count 100 gives rows 201 to 300 among allowed clients.
				var dbEvents = context.EventLogs.Where(e => allowedClients.Contains(e.ClientID))
									  .OrderBy(e => e.ID).Skip(dto.FromId).Take(dto.Count)
									  .ToList();

				// Each event gets its client with org unit from this list. An event with no
				// matching client gets null, and an empty table leaves events null.
				var clients = context.Clients.Include(p => p.OrganizationUnit).ToList();
				// Use client information from DB - to build event
				if (clients.Any())
					events = dbEvents.Select(p => FullEventLog.FromEventLogAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID)))
									 .ToList();
			}
			catch (Exception exc)
			{
				Logger.Error($"Failed to get filtered events: {exc}");
			}
			finally
			{
				// Running in finally means pollers always see a finished operation, even after an
				// exception.
				if (events == null)
				{
					Logger.Warn("Returned value is <null> -- replace with empty list");
					events = new List<FullEventLog>();
				}
				LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, events);
			}
		}

		private void GetFilteredEventsImplNpgSql(EventsRequest dto, IEnumerable<int> allowedClients)
		{
			List<FullEventLog> events = null;

			try
			{
				// Only for allowed clients
				using var context = new LogEntities(false);
				// Same query and paging as the MsSQL path.
				var dbEvents = context.EventLogs.Where(e => allowedClients.Contains(e.ClientID))
									  .OrderBy(e => e.ID).Skip(dto.FromId).Take(dto.Count)
									  .ToList();
				var clients = context.Clients.Include(p => p.OrganizationUnit).ToList();
				// Use client information from DB - to build event
				if (clients.Any())
					events = dbEvents.Select(p => FullEventLog.FromEventLogAndClient(p, clients.SingleOrDefault(c => c.ID == p.ClientID)))
									 .ToList();
			}
			catch (Exception exc)
			{
				Logger.Error($"Failed to get filtered events: {exc}");
			}
			finally
			{
				// A failed query or an empty client table ends here as an empty result rather than
				// null.
				if (events == null)
				{
					Logger.Warn("Returned value is <null> -- replace with empty list");
					events = new List<FullEventLog>();
				}
				LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, events);
			}
		}
	}
}
