/*
 * A user name with its database key; the key stays out of XML, and Clone copies both into a new
 * instance.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities
{
    public class ScUser
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// A null or empty name omits the name attribute from the XML.
        /// </summary>
        public bool ShouldSerializeName() => !string.IsNullOrEmpty(Name);

        public ScUser Clone()
        {
            return new ScUser
            {
                Id = Id,
                Name = Name
            };
        }
    }
}
