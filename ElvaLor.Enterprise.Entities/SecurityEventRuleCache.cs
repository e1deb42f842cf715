/*
 * Persisted link between one cached SecurityEvent and its SecurityEventRule.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class SecurityEventRuleCache
    {
        public int ID { get; set; }
        public virtual SecurityEvent Event { get; set; }
        public virtual SecurityEventRule EventRule { get; set; }
    }
}
