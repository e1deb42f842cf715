/*
 * Groups a module's path entries with the required and percent settings, each path written as a
 * Path element; Clone makes a deep copy, cloning each ModulePath into a new list, so ModulePaths
 * must be non-null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class Paths
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("required")]
        public int Required { get; set; }

        [XmlAttribute("percent")]
        public int Percent { get; set; }

        [XmlElement("Path")]
        public virtual List<ModulePath> ModulePaths { get; set; }

        public Paths Clone()
        {
            return new Paths
            {
                Id = Id,
                Required = Required,
                Percent = Percent,
                ModulePaths = ModulePaths.Select(p => p.Clone()).ToList()
            };
        }
    }
}
