/*
 * Carries a named hash and its group id as XML attributes, kept out of the database mapping; Clone
 * builds a new instance with the same three values, and Assign overwrites this one's values from
 * another.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class Checksum
    {
        [NotMapped]
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [NotMapped]
        [XmlAttribute("GroupId")]
        public int GroupId { get; set; }

        [NotMapped]
        [XmlAttribute("Hash")]
        public string Hash { get; set; }

        public Checksum Clone()
        {
            return new Checksum
            {
                Name = Name,
                Hash = Hash,
                GroupId = GroupId
            };
        }
        public void Assign(Checksum checksum)
        {
            Name = checksum.Name;
            Hash = checksum.Hash;
            GroupId = checksum.GroupId;
        }
    }
}
