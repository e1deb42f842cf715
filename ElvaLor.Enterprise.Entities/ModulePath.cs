/*
 * A single module path name with its database key, stored in the Path table; the key stays out of
 * XML, and Clone copies both values into a new instance.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    [Table("Path")]
    public class ModulePath
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public ModulePath Clone()
        {
            return new ModulePath
            {
                Id = Id,
                Name = Name,
            };
        }
    }
}
