/*
 * Describes DLP observation targets and the settings that group them into file-system, registry
 * and HTTP lists, mapped both for XML and for a database. Each target keeps its data in nullable
 * stored properties that XML ignores. Not-mapped wrapper properties turn those values into plain
 * XML attributes, and the ShouldSerialize methods choose which attributes appear depending on
 * whether HttpTarget is set. The rights flags read and write single bits of RuleRights.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.Enterprise.Entities
{
    public class DLPObservationTarget
    {
        [XmlIgnore]
        public int Id { get; set; }
        [XmlIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Name is written as a path attribute for non-HTTP targets and as a name attribute for
        /// HTTP targets. Both wrappers read and write the same Name, so reading either attribute
        /// fills it.
        /// </summary>
        [XmlAttribute("path")]
        [NotMapped]
        public string PathWrapper
        {
            get => Name;
            set => Name = value;
        }
        public bool ShouldSerializePathWrapper() => HttpTarget == null;

        [XmlAttribute("name")]
        [NotMapped]
        public string NameWrapper
        {
            get => Name;
            set => Name = value;
        }
        public bool ShouldSerializeNameWrapper() => HttpTarget != null;
        
        [XmlIgnore]
        public int? RuleRights { get; set; }

        /// <summary>
        /// Writes RuleRights as a plain int, with null written as 0. Reading always stores a
        /// non-null value, which SetBit below needs before it will change anything.
        /// </summary>
        [XmlAttribute("rights")]
        [NotMapped]
        public int RuleRightsWrapper
        {
            get => RuleRights.GetValueOrDefault();
            set => RuleRights = value;
        }
        public bool ShouldSerializeRuleRightsWrapper() => HttpTarget == null;

        [XmlIgnore]
        public bool? IsBackup { get; set; }

        /// <summary>
        /// The stored nullable flag is written as 0 or 1. On read, any nonzero value counts as
        /// true, so a value of 2 also gives true.
        /// </summary>
        [XmlAttribute("saveBackup")]
        [NotMapped]
        public int IsBackupRightsWrapper
        {
            get => IsBackup.GetValueOrDefault() ? 1 : 0;
            set => IsBackup = (value != 0);
        }
        public bool ShouldSerializeIsBackupRightsWrapper() => HttpTarget == null;

        [XmlIgnore]
        public bool? IsVideo { get; set; }

        /// <summary>
        /// Unlike its sibling flags, this attribute has no ShouldSerialize method, so it is written
        /// for both HTTP and non-HTTP targets.
        /// </summary>
        [XmlAttribute("makeVideo")]
        [NotMapped]
        public int IsVideoWrapper
        {
            get => IsVideo.GetValueOrDefault() ? 1 : 0;
            set => IsVideo = (value != 0);
        }

        [XmlIgnore]
        public bool? IsDumpSend { get; set; }

        /// <summary>
        /// The send and receive dump attributes are written only for HTTP targets. This is the
        /// opposite of the path, rights and backup attributes.
        /// </summary>
        [XmlAttribute("dumpSend")]
        [NotMapped]
        public int IsDumpSendWrapper
        {
            get => IsDumpSend.GetValueOrDefault() ? 1 : 0;
            set => IsDumpSend = (value != 0);
        }
        public bool ShouldSerializeIsDumpSendWrapper() => HttpTarget != null;

        [XmlIgnore]
        public bool? IsDumpRecv { get; set; }

        [XmlAttribute("dumpRecv")]
        [NotMapped]
        public int IsDumpRecvWrapper
        {
            get => IsDumpRecv.GetValueOrDefault() ? 1 : 0;
            set => IsDumpRecv = (value != 0);
        }
        public bool ShouldSerializeIsDumpRecvWrapper() => HttpTarget != null;

        /// <summary>
        /// Bits 0 to 4 of RuleRights stand for read, create, delete, rename and change. For
        /// example, RuleRights 5 (binary 101) reports read and delete as enabled.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool? IsReadEnabled { get => IsBitSet(0); set => SetBit(0, value); }

        [XmlIgnore]
        [NotMapped]
        public bool? IsCreateEnabled { get => IsBitSet(1); set => SetBit(1, value); }

        [XmlIgnore]
        [NotMapped]
        public bool? IsDeleteEnabled { get => IsBitSet(2); set => SetBit(2, value); }

        [XmlIgnore]
        [NotMapped]
        public bool? IsRenameEnabled { get => IsBitSet(3); set => SetBit(3, value); }

        [XmlIgnore]
        [NotMapped]
        public bool? IsChangeEnabled { get => IsBitSet(4); set => SetBit(4, value); }

        private bool? IsBitSet(int pos)
        {
            return (RuleRights & (1 << pos)) != 0;
        }
        /// <summary>
        /// Leaves RuleRights untouched when it is null or when the given value is null, so
        /// assigning a flag on a target with no rights yet has no effect. Setting bit 1 on 5 gives
        /// 5 | 2 = 7, and clearing bit 0 on 7 gives 7 &amp; ~1 = 6.
        /// </summary>
        private void SetBit(int pos, bool? value) 
        {
            if(RuleRights == null || value == null) return;

            if ((bool)value) 
            {
                RuleRights |= (1 << pos);
            }
            else 
            {
                RuleRights &= ~(1 << pos);
            }
        }

        [XmlIgnore]
        public virtual DLPObservationSettings FileSystemTarget { get; set; }
        [XmlIgnore]
        public virtual DLPObservationSettings RegistryTarget { get; set; }
        /// <summary>
        /// Whether HttpTarget is null decides which set of attributes the ShouldSerialize methods
        /// above write for this target.
        /// </summary>
        [XmlIgnore]
        public virtual DLPObservationSettings HttpTarget { get; set; }
    }
    public class DLPObservationSettings
    {
        [XmlIgnore]
        public int Id { get; set; }

        /// <summary>
        /// Each list becomes a wrapper element (Files, Registry, LspKeys) holding one child element
        /// per target.
        /// </summary>
        [XmlArray("Files"), XmlArrayItem(ElementName = "File")]
        public virtual List<DLPObservationTarget> FileSystemTargets { get; set; }
        [XmlArray("Registry"), XmlArrayItem(ElementName = "Reg")]
        public virtual List<DLPObservationTarget> RegistryTargets { get; set; }
        [XmlArray("LspKeys"), XmlArrayItem(ElementName = "LspKey")]
        public virtual List<DLPObservationTarget> HTTPTargets { get; set; }

        public DLPObservationSettings() { }
        /// <summary>
        /// The init value is not read. Any call to this overload creates the three lists empty,
        /// while the parameterless constructor leaves them null.
        /// </summary>
        public DLPObservationSettings(bool init)
        {
            FileSystemTargets = new List<DLPObservationTarget>();
            RegistryTargets = new List<DLPObservationTarget>();
            HTTPTargets = new List<DLPObservationTarget>();
        }
    }
}
