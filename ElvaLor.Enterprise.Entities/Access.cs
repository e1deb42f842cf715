/*
 * Holds an access record that XML serialization writes as "default" and "acl" attributes. A null
 * Acl goes out through AclValue as -1, and AclValueSpecified leaves the "acl" attribute out.
 * UidRelationship wraps a single "uid" attribute.
 */
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities 
{
    public class Access
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("default")]
        public int Default { get; set; }

        [XmlIgnore]
        public int? Acl { get; set; }

        [XmlAttribute("acl")]
        [NotMapped]
        public int AclValue
        {
            // A null Acl reads as -1, so the getter never throws. Setting any value, including -1,
            // stores it as non-null, so AclValueSpecified then turns true.
            get { return Acl == null ? -1 : (int)Acl; }
            set { Acl = value; }
        }

        [XmlIgnore]
        public bool AclValueSpecified
        {
            // XmlSerializer checks this {Name}Specified property to decide whether to write
            // AclValue, so a null Acl produces no "acl" attribute.
            get { return Acl != null; }
        }

        public Access Clone()
        {
            return new Access
            {
                Default = this.Default,
                Id = this.Id, 
                Acl = this.Acl
            };
        }
    }

    public class UidRelationship
    {
        [XmlAttribute("uid")]
        public int Uid { get; set; }
    }
}
