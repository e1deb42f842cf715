/*
 * A named group whose active state is read from and written to its Ace list, which the constructor
 * starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace ElvaLor.Enterprise.Entities
{
    public class NamedGroup
    {
        public NamedGroup()
        {
            Aces = new List<Ace>();
        }

        [NotMapped]
        public int Id { get; set; }

        [NotMapped]
        public string Name { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        [NotMapped]
        public virtual List<Ace> Aces { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        [NotMapped]
        public bool IsActive
        {
            // Only the first Ace decides: a group with no Aces counts as active, otherwise it is
            // active when that Ace's ShouldSerializeDisabled returns false.
            get { return Aces.Count == 0 || !Aces.First().ShouldSerializeDisabled(); }
            set
            {
                foreach (var ace in Aces)
                {
                    // Sets Disabled on every Ace, 0 for active and 1 for inactive; on an empty
                    // list nothing changes and the group still reads as active.
                    ace.Disabled = value ? 0 : 1;
                }
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        [NotMapped]
        public bool IsBase
        {
            // Any nonzero Id, negative included, marks the group as base.
            get { if (this.Id == 0) return false; else return true; }
        }
    }
}
