/*
 * Persisted link between one cached Event and the EventRule holding it.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class EventRuleCache
    {
        public int ID { get; set; }
        public virtual Event Event { get; set; }
        public virtual EventRule EventRule { get; set; }
    }
}
