/*
 * Base for rules that collect Event records. Subclasses filter events in Notify and call
 * AddToCache, and BuildBody(EventType) turns the cached events of one type into a report grouped
 * by client. ClearCache removes entries from the database through the supplied context.
 * CacheNotEmpty is sealed, so readiness depends only on the cache holding any entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    public class EventRule : NotificationRule
    {
        /// <summary>
        /// Limit on event lines per client; any further matching events add a single ellipsis line
        /// instead.
        /// </summary>
        private const int contOfEventsInBody = 5;
        private string _commonHeader;

        public virtual ICollection<EventRuleCache> EventRuleCaches { get; set; }

        public EventRule()
        {
            EventRuleCaches = new List<EventRuleCache>();
        }

        public override void ClearCache(LogEntities context)
        {
            foreach (var cache in EventRuleCaches.ToList())
                context.EventRuleCaches.Remove(cache);
        }

        public sealed override bool CacheNotEmpty()
        {
            return EventRuleCaches.Any();
        }

        public virtual void Notify(Event evnt)
        {
        }

        protected void AddToCache(Event evnt)
        {
            EventRuleCaches.Add(new EventRuleCache
            {
                Event = evnt,
                EventRule = this
            });
        }

        protected string BuildBody(EventType eventType)
        {
            var filteredEvents = EventRuleCaches
                .Select(p => p.Event)
                .Where(q => q.Disc == eventType.ToString())
                .ToList();

            var clients = filteredEvents.Select(p => p.Client).Distinct().Where(client => client.IsUsed);

            // The header count covers every filtered event, including those of unused clients and
            // those cut by the per-client limit, so it can exceed the number of lines listed.
            var result = _commonHeader = BuildCommonHeader(filteredEvents.Count()) + Environment.NewLine +
                                                        Environment.NewLine;

            foreach (var client in clients)
            {
                // Taking one more than the limit lets the loop tell whether more events exist:
                // with 7 events for a client, 5 lines print and then one ellipsis.
                var events = filteredEvents.Where(p => p.ClientID == client.ID).Take(contOfEventsInBody + 1);
                result += Localization.Resources.ClientName + ": " + client.Name + Environment.NewLine;
                result += "GUID: " + client.GUID.ToString() + Environment.NewLine;
                int j = 0;

                foreach (var @event in events)
                {
                    if (j >= contOfEventsInBody)
                    {
                        result += "..." + Environment.NewLine;
                        break;
                    }
                    else
                    {
                        result += NotificationHelper.GetDescriptionForReport(@event) + Environment.NewLine;
                        j++;
                    }
                }

                result += Environment.NewLine;
            }

            return result;
        }

        public override string GetCommonHeader()
        {
            if (_commonHeader == null)
                return String.Empty;
            return _commonHeader;
        }
    }
}
