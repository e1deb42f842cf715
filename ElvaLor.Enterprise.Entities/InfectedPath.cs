/*
 * One scanned path in an XML report, with its files held under a FileList element as File items.
 * ID and the owning Event are left out of the XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class InfectedPath
    {
        [XmlAttribute("Name")]
        public string Path { get; set; }

        [XmlArray("FileList"),
         XmlArrayItem("File")]
        public virtual List<InfectedFile> InfectedFiles { get; set; }

        [XmlIgnore]
        public int ID { get; set; }

        //Navigation property
        [XmlIgnore]
        public virtual Event Event { get; set; }
    }
}
