/*
 * A named macro and its values: Name is written as an attribute, and each entry becomes a Value
 * element inside Values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class Macros
    {
        [XmlIgnore]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlArray("Values"), XmlArrayItem(ElementName = "Value")]
        public virtual List<Value> Values { get; set; }
    }
}
