/*
 * Collects security events in memory and later writes them to the log database, notifying rules as
 * it does so. LogEvent copies request details from AccumulatorData onto the event and enqueues it.
 * Store drains the shared queue into a LogEntities context, passes each event to every
 * SecurityEventRule, and saves once at the end. Because the queue is a ConcurrentQueue, enqueuing
 * and draining may overlap.
 */
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Server;
using System;
using System.Collections.Concurrent;
using NLog;
using System.Linq;
using System.Threading;

namespace ElvaLor.Enterprise.Server.SecurityEventsLog
{
    public class AccumulatorData
    {
        public RemoteAddress RequestRemoteAddress { get; set; }
        public string RequestUri { get; set; }
        public string RequestAccountName { get; set; }
        public string RequestSessionIdHash { get; set; }
    }

    public class SecurityEventsAccumulator : ISecurityEventsAccumulator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ConcurrentQueue<SecurityEvent> _events = new ConcurrentQueue<SecurityEvent>();

        public void LogEvent(SecurityEvent @event, AccumulatorData data)
        {
            // An event passed with null data is neither filled in nor queued, so it is silently
            // dropped.
            if (data != null)
            {
                // RequestRemoteAddress is dereferenced without a check, so data with a null
                // address throws here.
                @event.RequestIP = data.RequestRemoteAddress.Ip;
                @event.RequestPort = data.RequestRemoteAddress.Port;
                @event.RequestUri = data.RequestUri;
                @event.EventAccountName = data.RequestAccountName;
                @event.SessionIDHash = data.RequestSessionIdHash;

                _events.Enqueue(@event);
            }
        }

        public void Store()
        {
            try
            {
                using (var logEntities = new LogEntities(false))
                {
                    while (!_events.IsEmpty)
                    {
                        if (!_events.TryDequeue(out var securityEvent))
                            Thread.Sleep(0);
                        else
                        {
                            logEntities.SecurityEvents.Add(securityEvent);
                            // The rules are queried again for every dequeued event, not once per
                            // Store call.
                            var rules = logEntities.NotificationRules.OfType<SecurityEventRule>().ToList();
                            foreach (var rule in rules)
                                rule.Notify(securityEvent);
                        }
                    }

                    // A single SaveChanges covers every drained event; if it throws, the error is
                    // logged and those events are not put back in the queue.
                    logEntities.SaveChanges();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to log security events");
            }
        }
    }
}
