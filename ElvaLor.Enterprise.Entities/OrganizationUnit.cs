/*
 * Organization unit with its clients, storage settings, parent and contiguous group.
 */
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities
{
    public class OrganizationUnit : System.ICloneable
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual ICollection<Client> Clients { get; set; }
        public virtual Storage Storage { get; set; }
        public virtual NewStorage NewStorage { get; set; }

        public virtual OrganizationUnit ParentOrganizationUnit { get; set; }
        public virtual ContiguousGroup ContiguousGroup { get; set; }

        public OrganizationUnit()
        {
            Clients = new List<Client>();
        }

        /// <summary>
        /// The copy keeps the name and shares the same storage and group objects, but leaves ID and
        /// parent at their defaults and has only the empty client list from the constructor.
        /// </summary>
        public object Clone()
        {
            return new OrganizationUnit()
            {
                Name = Name,
                Storage = Storage,
                NewStorage = NewStorage,
                ContiguousGroup = ContiguousGroup
            };
        }
    }
}
