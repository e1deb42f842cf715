/*
 * Caches events whose binary path ends with ProcessName, compared ignoring case under the current
 * culture, and reports only process-launch events.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class ProcessLaunchNameRule : EventRule
    {
        public string ProcessName { get; set; }

        public override void Notify(Event evnt)
        {
            if (evnt == null)
                return;

            if (evnt.BinaryPath.EndsWith(ProcessName, true, null))
                AddToCache(evnt);
        }

        public override string BuildBody()
        {
            return BuildBody(EventType.ProcessLaunchEvent);
        }
    }
}
