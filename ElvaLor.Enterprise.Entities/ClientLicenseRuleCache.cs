/*
 * One persisted row linking a client to the license rule that flagged it.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class ClientLicenseRuleCache
    {
        public int ID { get; set; }
        public virtual Client Client { get; set; }
        public virtual ClientLicenseRule ClientLicenseRule { get; set; }
    }
}
