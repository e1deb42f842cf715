/*
 * Holds a name and value pair written as XML attributes, with Id kept out of the XML. Clone copies
 * all three properties, so the copy keeps the same Id.
 */
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities 
{
    public class Attribute
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        public Attribute Clone()
        {
            return new Attribute
            {
                Id = this.Id, 
                Name = this.Name, 
                Value = this.Value
            };
        }
    }
}
