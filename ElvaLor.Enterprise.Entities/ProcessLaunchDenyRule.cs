/*
 * Caches process-launch events whose decision is DENY and reports only process-launch events.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class ProcessLaunchDenyRule : EventRule
    {
        public override void Notify(Event evnt)
        {
            if (evnt == null)
                return;

            if (evnt.DecisionStringID == "DENY")
                AddToCache(evnt);
        }

        public override string BuildBody()
        {
            return BuildBody(EventType.ProcessLaunchEvent);
        }
    }
}
