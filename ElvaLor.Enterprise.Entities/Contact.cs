/*
 * Describes a notification recipient belonging to an organization unit.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    public class Contact
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Mail { get; set; }
        public virtual ICollection<Notification> Notifications { get; set; }
        public virtual OrganizationUnit OrganizationUnit { get; set; }

        /// <summary>
        /// True only if every notification that lists this contact still has another contact. With
        /// no notifications, All returns true.
        /// </summary>
        public bool CanDelete()
        {
            return Notifications.All(p => p.Contacts.Count > 1);
        }
    }
}
