/*
 * Serves security event lists as tracked long operations. A PUT registers an operation id against
 * the caller's session hash and queues a background query. The client then polls the state
 * endpoint until it reports Completed and carries the result, or asks to abort the operation. Each
 * endpoint first reads the security data placed in HttpContext.Items and answers 403 when it or
 * its session hash is absent. The background workers page events after a per-event access check
 * and pass their list, or null on failure, to the tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using static ElvaLor.Enterprise.Framework.Server.Configuration;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using ElvaLor.Enterprise.Server.SecurityEventsLog;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/secevent")]
    public class SecurityEventsController : BaseController
    {
        [HttpPut("filteredevents")]
        [CustomAuthorize(RolePermissions.SecurityObjectEvents)]
        public IActionResult PutFilteredEvents([FromBody] EventsRequest dto)
        {
            AccumulatorData requestAccumulatorData = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
            if( requestAccumulatorData == null )
            {
                return GenerateAResponse(403, "no session id");
            }
            if(string.IsNullOrEmpty(requestAccumulatorData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            // The id is registered before the work is queued, so the worker's FinishRequest finds
            // it. It is bound to this session hash, and the poll and abort endpoints look it up
            // with the same hash.
            LongOpTrackerOnServer.Instance.AddTrackedRequest(dto.LongOpID, requestAccumulatorData.RequestSessionIdHash);

            // Only these three fields are copied for the worker, so the queued work does not hold
            // the request body object.
            var filteredDto = new EventsRequest
            {
                LongOpID = dto.LongOpID,
                FromId = dto.FromId,
                Count = dto.Count
            };
            // Read here on the request thread so the worker captures a plain int instead of
            // touching HttpContext after the response is sent.
            int orgUnitId = (int)HttpContext.Items[Resources.OrgUnitId];
            if(Configuration.Current.Database.SqlProvider == SqlProvider.MsSql)
            {
                // The work is not awaited; its outcome reaches the client only through the
                // tracker.
                ThreadPool.QueueUserWorkItem(
                        _=>GetFilteredEventsImplMsSQL(filteredDto, orgUnitId));
            }
            else
            {
                ThreadPool.QueueUserWorkItem(
                        _=>GetFilteredEventsImplNpgSQL(filteredDto, orgUnitId));
            }

            // This success response only confirms the operation was queued, not that the query
            // ran.
            return GenerateAResponse();
        }

        void GetFilteredEventsImplMsSQL(EventsRequest dto, int orgUnitId)
        {
            List<SecurityEvent> res = null;
            try
            {
                // ToList loads every event ordered by ID into memory before the access check,
                // because CheckSecEventAccess is an ordinary method applied per event. Skip and
                // Take then page over the visible events only, so FromId is an offset, not an
                // event ID. For example, FromId 20 and Count 10 return the 21st to 30th visible
                // events in ID order.
                using var context = new LogEntities(false);
                var helper = new CascadeAccessHelper(context);
                res = context.SecurityEvents
                    .Include(se => se.OrganizationUnit)
                    .OrderBy(se => se.ID)
                    .ToList()
                    .Where( se => helper.CheckSecEventAccess(orgUnitId, se).CanView)
                    .Skip(dto.FromId)
                    .Take(dto.Count)
                    .ToList();
            }
            catch (Exception e)
            {
                Logger.Error( $"Failed to get filtered events: {e}" );
            }
            finally
            {
                // Runs on success and on failure, so the tracker is always told the operation
                // ended; res stays null if the query threw.
                LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, res);
            }
        }

        void GetFilteredEventsImplNpgSQL(EventsRequest dto, int orgUnitId)
        {
            List<SecurityEvent> res = null;
            try
            {
                // Same query and paging as the MsSql path.
                using var context = new LogEntities(false);
                var helper = new CascadeAccessHelper(context);
                res = context.SecurityEvents
                    .Include(se => se.OrganizationUnit)
                    .OrderBy(se => se.ID)
                    .ToList()
                    .Where( se => helper.CheckSecEventAccess(orgUnitId, se).CanView)
                    .Skip(dto.FromId)
                    .Take(dto.Count)
                    .ToList();
            }
            catch (Exception e)
            {
                Logger.Error( $"Failed to get filtered events: {e}" );
            }
            finally
            {
                // Reports the result, or null after an exception, so polling clients see the
                // operation end.
                LongOpTrackerOnServer.Instance.FinishRequest(dto.LongOpID, res);
            }
        }

        [HttpGet("abortop/{id}")]
        [CustomAuthorize(RolePermissions.SecurityObjectEvents)]
        public IActionResult AbortTrackedOp(Guid id)
        {
            AccumulatorData requestAccumulatorData = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
            if( requestAccumulatorData == null )
            {
                return GenerateAResponse(403, "no session id");
            }
            if(string.IsNullOrEmpty(requestAccumulatorData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }
            // The abort is keyed by both the operation id and the caller's session hash.
            LongOpTrackerOnServer.Instance.AbortRequest(id, requestAccumulatorData.RequestSessionIdHash);
            return GenerateAResponse();
        }

        [HttpGet( "trackedop/{id}" )]
        [CustomAuthorize(RolePermissions.SecurityObjectEvents)]
        public IActionResult GetTrackedOpState(Guid id)
        {
            AccumulatorData requestAccumulatorData = (AccumulatorData)HttpContext.Items[Resources.SecurityData];
            if( requestAccumulatorData == null )
            {
                return GenerateAResponse(403, "no session id");
            }
            if(string.IsNullOrEmpty(requestAccumulatorData.RequestSessionIdHash))
            {
                return GenerateAResponse(403, "empty session id");
            }

            TrackedRequestOnServer.TrackedRequestState reqState = LongOpTrackerOnServer.Instance.GetRequestState(id, requestAccumulatorData.RequestSessionIdHash);
            // The result is fetched only when the state is Completed; for any other state it is
            // null, and the reply is still 200.
            TrackedRequestOnClient.CheckArgs cmplArgs = new TrackedRequestOnClient.CheckArgs{
                State = reqState,
                Result = (reqState == TrackedRequestOnServer.TrackedRequestState.Completed) 
                    ? LongOpTrackerOnServer.Instance.GetRequestResult(id, requestAccumulatorData.RequestSessionIdHash) 
                    : null
            };

            return GenerateAResponseWithType<TrackedRequestOnClient.CheckArgs>(200, null, cmplArgs);
        }

    }
}
