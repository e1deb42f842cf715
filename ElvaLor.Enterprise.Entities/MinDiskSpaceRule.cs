/*
 * Rule that always reports itself ready and builds the base class's empty body.
 */
namespace ElvaLor.Enterprise.Entities
{
    public class MinDiskSpaceRule : NotificationRule
    {
        public sealed override bool CacheNotEmpty()
        {
            return true;
        }

        public override string BuildBody()
        {
            return base.BuildBody();
        }
    }
}
