/*
 * Collects SecurityEvent records whose action is among those selected in SecurityEventsMask, and
 * formats them into a report with an ID, time and description per event. SetActions encodes
 * actions as bits, GetActions decodes them, Notify caches matching events, and BuildBody filters
 * the cache again with the current mask and keeps the header for GetCommonHeader. ClearCache
 * removes entries through the supplied context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    public class SecurityEventRule : NotificationRule
    {
        private string _commonHeader;

        public virtual ICollection<SecurityEventRuleCache> SecurityEventRuleCaches { get; set; } =
            new List<SecurityEventRuleCache>();

        public SecurityEventRule()
        {
            // Starting at 0 means no action matches until SetActions is called.
            SecurityEventsMask = 0;
        }

        public void SetActions(IEnumerable<SecurityEventAction> actions)
        {
            SecurityEventsMask = 0;
            foreach (var action in actions)
                SecurityEventsMask |= (1L << (int)action);
        }

        public HashSet<SecurityEventAction> GetActions()
        {
            var result = new HashSet<SecurityEventAction>();
            var i = 0;

            if (!SecurityEventsMask.HasValue)
                return result;

            // Casting to ulong makes the right shift fill with zeros, so a mask with bit 63 set
            // still reaches zero and ends the loop.
            var sec = (ulong)SecurityEventsMask.Value;
            while (sec != 0 && Enum.IsDefined(typeof(SecurityEventAction), i))
            {
                    if ((sec & 0x01) != 0)
                        result.Add((SecurityEventAction)i);

                    sec >>= 1;
                    ++i;
            }

            return result;
        }

        public SecurityEventRule(IEnumerable<SecurityEventAction> actions) : this()
        {
            SetActions(actions);
        }

        public override void ClearCache(LogEntities context)
        {
            foreach (var cache in SecurityEventRuleCaches.ToList())
                context.SecurityEventRuleCaches.Remove(cache);
        }

        public sealed override bool CacheNotEmpty()
        {
            return SecurityEventRuleCaches.Any();
        }

        protected void AddToCache(SecurityEvent evnt)
        {
            SecurityEventRuleCaches.Add(new SecurityEventRuleCache
            {
                Event = evnt,
                EventRule = this
            });
        }

        public void Notify(SecurityEvent evnt)
        {
            if (evnt == null) return;

            // Matching decodes the mask afresh on each call.
            if (GetActions().Contains(evnt.Action))
                AddToCache(evnt);
        }

        public override string GetCommonHeader()
        {
            if (_commonHeader == null)
                return String.Empty;
            return _commonHeader;
        }

        public override string BuildBody()
        {
            var actions = GetActions();

            // Actions removed from the mask since caching are filtered out here, yet their entries
            // stay in the cache until ClearCache.
            var events = SecurityEventRuleCaches
                .Select(p => p.Event).ToList()
                .Where(p => actions.Contains(p.Action)).ToList();

            var result = _commonHeader = BuildCommonHeader(events.Count()) + Environment.NewLine + Environment.NewLine;
            foreach (var @event in events)
            {
                // Times print as year-month-day with a 24-hour clock, adding the offset through K
                // only when the wrapper marks one as specified.
                var occurrenceTime = string.Format(@event.OccurrenceTimeWrapper.IsOffsetSpecified ? "{0:yyyy-MM-dd HH:mm:ssK}" : "{0:yyyy-MM-dd HH:mm:ss}", @event.OccurrenceTimeWrapper.Time);
                result += string.Format(Localization.Resources.SecurityEventNotifyFormat, @event.ID, occurrenceTime, NotificationHelper.GetDescriptionForReport(@event)) + Environment.NewLine;
            }

            return result;
        }
    }
}
