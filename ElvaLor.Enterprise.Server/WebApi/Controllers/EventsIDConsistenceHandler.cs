using System.Collections.Generic;
using System.Linq;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Server.Localization;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Keeps the event ids of one client consistent. An agent numbers its events 1, 2, 3, ... and
    /// re-sends a packet when it did not get the answer, so a packet may repeat events that are
    /// already stored or hold the same id twice. Only the events that continue the client's
    /// sequence are kept; gaps in the sequence are logged but the events are kept.
    /// </summary>
    public class EventsIDConsistenceHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly long _lastEventId;

        /// <summary>
        /// The highest event id kept by the last <see cref="HandleEventsIDConsistence"/> call, or the
        /// last stored event id when nothing was kept. It is the client's new LastEventID.
        /// </summary>
        public long EventIdsMax { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventsIDConsistenceHandler"/> class.
        /// </summary>
        /// <param name="lastEventId">The highest event id already stored for the client; 0 when
        /// none is stored.</param>
        public EventsIDConsistenceHandler(long lastEventId)
        {
            _lastEventId = lastEventId;
            EventIdsMax = lastEventId;
        }

        /// <summary>
        /// Filters a packet of events of one client. Drops events with id 0, events whose id is not
        /// above the last stored id (repeats) and second and later events with the same id inside
        /// the packet. The kept events are returned in ascending id order.
        /// </summary>
        /// <example>
        /// With last stored id 5 the packet 4, 6, 6, 0, 9 gives 6, 9: 4 is a repeat, the second 6 a
        /// duplicate inside the packet, 0 has no id, and the gap 7..8 is logged.
        /// <see cref="EventIdsMax"/> becomes 9.
        /// </example>
        /// <param name="events">The events of the packet.</param>
        /// <param name="clientGuid">The client's GUID, for the log.</param>
        /// <returns>The events to store.</returns>
        public List<Event> HandleEventsIDConsistence(List<Event> events, string clientGuid)
        {
            var result = new List<Event>();
            EventIdsMax = _lastEventId;

            if (events == null || events.Count == 0)
            {
                return result;
            }

            var zeroIdCount = events.Count(e => e.EventId == 0);
            if (zeroIdCount > 0)
            {
                Logger.Warn("{0} Client '{1}': {2} event(s) without id dropped.",
                    Resources.WARNING_EVENT_ID_IS_ZERO, clientGuid, zeroIdCount);
            }

            var repeated = events
                .Where(e => e.EventId != 0 && e.EventId <= _lastEventId)
                .Select(e => e.EventId)
                .ToList();
            if (repeated.Any())
            {
                Logger.Warn("{0} Client '{1}': {2} event(s) with ids {3}..{4} not above the last stored id {5} dropped.",
                    Resources.WARNING_EVENT_ID_IS_DUPLICATE, clientGuid, repeated.Count, repeated.Min(), repeated.Max(), _lastEventId);
            }

            // A stable sort keeps the first of the events with the same id.
            var candidates = events
                .Where(e => e.EventId != 0 && e.EventId > _lastEventId)
                .OrderBy(e => e.EventId)
                .ToList();

            var ownDuplicates = new List<long>();
            long previousId = _lastEventId;
            foreach (var evt in candidates)
            {
                if (result.Count > 0 && evt.EventId == previousId)
                {
                    ownDuplicates.Add(evt.EventId);
                    continue;
                }

                // Without a stored id the start of the sequence is unknown, so the first event
                // cannot show a gap.
                var expectedId = previousId + 1;
                if (evt.EventId > expectedId && (previousId != 0 || result.Count > 0))
                {
                    Logger.Warn("{0} Client '{1}': expected event id {2}, received {3}; {4} event(s) missing.",
                        Resources.WARNING_EVENT_ID_GAP, clientGuid, expectedId, evt.EventId, evt.EventId - expectedId);
                }

                result.Add(evt);
                previousId = evt.EventId;
            }

            if (ownDuplicates.Any())
            {
                Logger.Warn("{0} Client '{1}': {2} duplicate event(s) dropped, ids {3}.",
                    Resources.WARNING_EVENTS_PACKET_HAS_OWN_DUPLICATES, clientGuid, ownDuplicates.Count,
                    string.Join(", ", ownDuplicates.Distinct()));
            }

            if (result.Count > 0)
            {
                EventIdsMax = result[result.Count - 1].EventId;
            }

            return result;
        }
    }
}
