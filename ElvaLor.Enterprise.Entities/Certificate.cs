/*
 * Holds certificate details as XML attributes: integer type and trust codes, plus subject, serial,
 * public key and expiry kept as strings, so nothing here parses or converts them. Id is left out
 * of the XML.
 */
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class Certificate
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("type")]
        public int Type { get; set; }

        [XmlAttribute("trust")]
        public int Trust { get; set; }

        [XmlAttribute("subject")]
        public string Subject { get; set; }

        [XmlAttribute("serial")]
        public string Serial { get; set; }

        [XmlAttribute("pubkey")]
        public string Pubkey { get; set; }

        [XmlAttribute("ExpirationDate")]
        public string ExpirationDate { get; set; }
    }
}
