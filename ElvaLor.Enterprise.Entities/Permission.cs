/*
 * Grants one RolePermissions value to the role it belongs to.
 */
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class Permission
    {
        public int ID { get; set; }
        public RolePermissions Value { get; set; }

        public virtual Role Role { get; set; }
    }
}
