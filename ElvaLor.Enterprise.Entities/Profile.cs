/*
 * Two lists of Checksum entries, one to add and one to remove, each serialized as an XML array of
 * Item elements and kept out of the database mapping.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class Profile
    {
        [NotMapped]
        [XmlArrayItem(ElementName = "Item")]
        public virtual List<Checksum> ToAdd { get; set; }

        [NotMapped]
        [XmlArrayItem(ElementName = "Item")]
        public virtual List<Checksum> ToRemove { get; set; }
    }
}
