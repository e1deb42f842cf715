/*
 * Group entity whose XML in Data is parsed again on every read of Name. Name comes from the first
 * named group of the parsed Storage, or is null when Data is null.
 */
using System.Linq;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class Group
    {
        public int Id { get; set; }

        public string Name
        {
            get
            {
                if (Data != null)
                {
                    var storage = Xml<Storage>.FromString(Data);
                    storage.SetLogicalConnections();
                    storage.CreateAceOrderInAcls();
                    return storage.NamedGroups.First().Name;
                }
                return null;
            }
        }

        [XmlIgnore]
        public string Data { get; set; }
    }
}
