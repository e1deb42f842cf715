/*
 * Role with its accounts and permissions. IsAdmin accepts either the new or the old admin role
 * name, while IsBuiltin matches the new admin and the observer role names.
 */
using System.Collections.Generic;
using _Resources = ElvaLor.Enterprise.Entities.Properties.Resources;

namespace ElvaLor.Enterprise.Entities
{
    public class Role
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Account> Accounts { get; set; }

        public virtual ICollection<Permission> Permissions { get; set; }

        public bool InternalRole { get; set; }

        public bool IsAdmin()
        {
            return Name == _Resources.NewAdminRoleName || Name == _Resources.OldAdminsRoleName;
        }

        public bool IsBuiltin()
        {
            return Name == _Resources.NewAdminRoleName || Name == _Resources.ObserverRoleName;
        }
    }
}
