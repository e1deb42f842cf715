/*
 * Caches an event when its file-system, registry, network or application control field reports the
 * inactive state, and builds its report only from activity-control events.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class ActivityControlOffRule : EventRule
    {
        public override void Notify(Event evnt)
        {
            if (evnt == null)
                return;

            if (evnt.FSControl == "CTRL_ACTIVITY_INACTIVE" ||
                evnt.RegistryControl == "CTRL_ACTIVITY_INACTIVE" ||
                evnt.NetworkControl == "CTRL_ACTIVITY_INACTIVE" ||
                evnt.AppControl == "CTRL_ACTIVITY_INACTIVE")
                AddToCache(evnt);
        }

        public override string BuildBody()
        {
            return BuildBody(EventType.ActivityControlEvent);
        }
    }
}
