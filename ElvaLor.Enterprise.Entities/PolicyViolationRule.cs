/*
 * Stores the chosen violation types as bits of SecurityEventsMask, caches events whose action maps
 * to one of them, and reports only policy-violation events.
 */
using System;
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities
{
    public class PolicyViolationRule : EventRule
    {
        public void SetViolationTypes(IEnumerable<ViolationTypes> violationTypes)
        {
            SecurityEventsMask = 0;
            foreach (var type in violationTypes)
                SecurityEventsMask |= (1L << (int) type);
        }

        public HashSet<ViolationTypes> GetViolationTypes()
        {
            var result = new HashSet<ViolationTypes>();
            var i = 0;

            if (!SecurityEventsMask.HasValue)
                return result;

            var sec = SecurityEventsMask.Value;
            // Decoding stops at the first value not defined in ViolationTypes, so bits above a gap
            // in the enum values are ignored.
            while (sec != 0 && Enum.IsDefined(typeof(ViolationTypes), i))
            {
                if ((sec & 0x01) != 0)
                    result.Add((ViolationTypes) i);

                sec >>= 1;
                ++i;
            }

            return result;
        }

        public override void Notify(Event evnt)
        {
            if (evnt == null) return;

            var typeId = NotificationHelper.GetTypeId(evnt.ActionStringID);

            if (GetViolationTypes().Contains(typeId))
                AddToCache(evnt);
        }

        public override string BuildBody()
        {
            return BuildBody(EventType.PolicyViolationEvent);
        }
    }
}
