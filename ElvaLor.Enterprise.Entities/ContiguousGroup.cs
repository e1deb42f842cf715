/*
 * Named group of organization units, with a UserEditable flag that is never persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElvaLor.Enterprise.Entities
{
    public class ContiguousGroup : ICloneable
    {
        public int ID { get; set; }
        public string Name { get; set; }

        [NotMapped]
        public bool UserEditable { get; set; }

        public virtual ICollection<OrganizationUnit> Units { get; set; }

        public ContiguousGroup()
        {
            Units = new List<OrganizationUnit>();
        }

        /// <summary>
        /// Copies only Name, so the clone has a default ID, an empty Units list from the
        /// constructor, and UserEditable false.
        /// </summary>
        public object Clone()
        {
            return new ContiguousGroup{Name = Name};
        }
    }
}
