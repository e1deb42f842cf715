/*
 * Caches events reporting at least one threat found and reports only virus-scan events.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class VirusScanThreatsFoundRule : EventRule
    {
        public override void Notify(Event evnt)
        {
            if (evnt == null) return;
            if (evnt.NumberOfThreatsFound > 0)
                AddToCache(evnt);
        }

        public override string BuildBody()
        {
            return BuildBody(EventType.VirusScanEvent);
        }
    }
}
