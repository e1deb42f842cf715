/*
 * Marks each used client as active or inactive by comparing the time of its last activity with
 * twice its heartbeat interval. The heartbeat is read from the settings storage of the client's
 * organization unit, so a change made from the console takes effect on the next run. A StatusEvent
 * is added only when a client's status actually changes. All status updates and new events are
 * saved together by the single SaveChanges call in Do.
 */
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Properties;
using System;
using System.Linq;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Updates clients activity
    /// </summary>
    public class ClientsStatusUpdateJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Do()
        {
            Logger.Trace("Begin clients statuses updating job");
            using (var context = new LogEntities(false))
            {
                DoUpdate(context);
                // One SaveChanges call writes both the changed ClientInfo statuses and the added
                // status events.
                context.SaveChanges();
            }
            Logger.Trace("Clients statuses updating job completed");
        }

        private void DoUpdate(LogEntities context)
        {
            // Local time is used for the inactivity check against OccurrenceTime; UTC time stamps
            // the new events.
            DateTime localTime = DateTime.Now;
            var utcTime = DateTime.UtcNow;

            // Only clients already in the active or inactive state and marked as used are
            // considered. The includes load Client, OrganizationUnit and NewStorage in the same
            // query, because the loop reads the client ID and the unit's storage.
            var clientInfoList =
                context.ClientInfoes.Where(p => 
                    (p.StatusStringID == Resources.CLIENT_STATUS_INACTIVE || p.StatusStringID == Resources.CLIENT_STATUS_ACTVE) 
                    && p.Client.IsUsed == true)
                    .Include(ci => ci.Client)
                    .ThenInclude(c => c.OrganizationUnit)
                    .ThenInclude(o=>o.NewStorage)
                    .ToList();

            foreach (var clientInfo in clientInfoList)
            {
                // Clients heartbeat intervals might be changed from console,
                // and client status needs to be updated

                int? heartbeat =
                    clientInfo.Client.OrganizationUnit.NewStorage.GetStorage()
                        .GetSetting<int?>(Resources.Heartbeat, ClientType.Common);

                // Local function capturing clientInfo, context and utcTime. Adds an event only
                // when the status differs, then always assigns the status, so repeated runs with
                // no change add nothing.
                void UpdateClientInfo(string status, int eventId)
                {
                    if (clientInfo.StatusStringID != status
                       )
                    {
                        Event e = new Event
                        {
                            Disc = EventType.StatusEvent.ToString(),
                            ClientID = clientInfo.Client.ID,
                            OccurrenceTime = utcTime,
                            StartTime = utcTime,
                            EndTime = utcTime,
                            KeyLoggerTime = utcTime,
                            Importance = 1,
                            EventId = eventId,
                            StatusStringID = status,
                            TimeZoneFlag = System.Convert.ToInt32(TimeZoneInfo.Local.GetUtcOffset(utcTime).TotalMinutes)
                        };

                        context.Events.Add(e);
                    }

                    clientInfo.StatusStringID = status;
                }

                // Heartbeat is treated as seconds: with a heartbeat of 60, a client last seen 150
                // seconds ago exceeds 120 and becomes inactive with event id -1. A null heartbeat
                // makes the right side null, so the comparison is false and the client counts as
                // active. A null OccurrenceTime throws here, before anything is saved.
                if ((localTime - clientInfo.OccurrenceTime.Value).TotalSeconds >
                     (double?) (heartbeat*2))
                {
                    UpdateClientInfo(Resources.CLIENT_STATUS_INACTIVE, -1);
                }
                else
                {
                    UpdateClientInfo(Resources.CLIENT_STATUS_ACTVE, -2);
                }
            }
        }
    }
}
